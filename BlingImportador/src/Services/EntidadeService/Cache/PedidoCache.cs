/*
 * Points the shared JSON cache at one company's orders. Records go to pedidos.json in the
 * directory that the base class derives from the digits of the CNPJ stored here.
 */
using BlingImportador.DTOs.Pedido;
using BlingImportador.Models;

namespace BlingImportador.Services.EntidadeService.Cache;

public class PedidoCache : Cache<Pedido, PedidoCompletoItemResponse> {
    /// <summary>
    /// Cnpj da empresa onde o usuário será armazenado em cache
    /// </summary>
    private readonly string _cnpjEmpresa;

    /// <summary>
    /// Obtem o cnpj da empresa onde o usuário será armazenado em cache
    /// </summary>
    public override string CnpjEmpresa => _cnpjEmpresa;

    /// <summary>
    /// Obtem o nome do arquivo de cache
    /// </summary>
    public override string FileName => "pedidos.json";

    /// <summary>
    /// Constrói uma nova instância de <see cref="PedidoCache"/> 
    /// </summary>
    /// <param name="cnpjEmpresa">Cnpj da empresa onde os pedidos estão sendo baixados</param>
    /// <exception cref="ArgumentException">Ocorrerá quando o parametro <see cref="cnpjEmpresa"/> for nulo ou vazio</exception>
    public PedidoCache(string cnpjEmpresa) {
        // Refuses a null, empty or whitespace CNPJ at once, so no cache object exists without a
        // usable company key.
        if (string.IsNullOrWhiteSpace(cnpjEmpresa)) {
            throw new ArgumentException("CNPJ da empresa não pode ser nulo ou vazio", nameof(cnpjEmpresa));
        }

        _cnpjEmpresa = cnpjEmpresa;
    }
}
