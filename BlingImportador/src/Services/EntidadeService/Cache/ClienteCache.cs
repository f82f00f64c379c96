/*
 * Points the shared JSON cache at one company's customers. Records go to clientes.json inside the
 * directory that the base class derives from the digits of the CNPJ given here.
 */
using BlingImportador.DTOs.Cliente;
using BlingImportador.Models;

namespace BlingImportador.Services.EntidadeService.Cache;

public class ClienteCache : Cache<Cliente, ClienteCompletoItemResponse> {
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
    public override string FileName => "clientes.json";

    /// <summary>
    /// Constrói uma nova instância de <see cref="ClienteCache"/> 
    /// </summary>
    /// <param name="cnpjEmpresa">Cnpj da empresa onde os clientes estão sendo baixados</param>
    /// <exception cref="ArgumentException">Ocorrerá quando o parametro <see cref="cnpjEmpresa"/> for nulo ou vazio</exception>
    public ClienteCache(string cnpjEmpresa) {
        // Rejects a null, empty or whitespace CNPJ when the object is built, so the error surfaces
        // here and not on the first read or write.
        if (string.IsNullOrWhiteSpace(cnpjEmpresa)) {
            throw new ArgumentException("CNPJ da empresa não pode ser nulo ou vazio", nameof(cnpjEmpresa));
        }

        _cnpjEmpresa = cnpjEmpresa;
    }
}
