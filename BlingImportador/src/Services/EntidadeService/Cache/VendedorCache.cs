/*
 * Points the shared JSON cache at one company's sellers. Records go to vendedores.json in the
 * directory that the base class derives from the digits of the CNPJ kept here.
 */
using BlingImportador.DTOs.Vendedor;
using BlingImportador.Models;

namespace BlingImportador.Services.EntidadeService.Cache;

public class VendedorCache : Cache<Vendedor, VendedorCompletoItemResponse> {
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
    public override string FileName => "vendedores.json";

    /// <summary>
    /// Constrói uma nova instância de <see cref="VendedorCache"/> 
    /// </summary>
    /// <param name="cnpjEmpresa">Cnpj da empresa onde os vendedores estão sendo baixados</param>
    /// <exception cref="ArgumentException">Ocorrerá quando o parametro <see cref="cnpjEmpresa"/> for nulo ou vazio</exception>
    public VendedorCache(string cnpjEmpresa) {
        // A null, empty or whitespace CNPJ is rejected here, before GetCachePath could ever build
        // a path from it.
        if (string.IsNullOrWhiteSpace(cnpjEmpresa)) {
            throw new ArgumentException("CNPJ da empresa não pode ser nulo ou vazio", nameof(cnpjEmpresa));
        }

        _cnpjEmpresa = cnpjEmpresa;
    }
}
