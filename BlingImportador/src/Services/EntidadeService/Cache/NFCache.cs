/*
 * Points the shared JSON cache at one company's invoices. Records go to nf.json in the company
 * directory that the base class names after the digits of this CNPJ.
 */
using BlingImportador.DTOs.NF;
using BlingImportador.Models;

namespace BlingImportador.Services.EntidadeService.Cache;

public class NFCache : Cache<NF, NFCompletoItemResponse> {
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
    public override string FileName => "nf.json";

    /// <summary>
    /// Constrói uma nova instância de <see cref="NFCache"/> 
    /// </summary>
    /// <param name="cnpjEmpresa">Cnpj da empresa onde os nfes estão sendo baixados</param>
    /// <exception cref="ArgumentException">Ocorrerá quando o parametro <see cref="cnpjEmpresa"/> for nulo ou vazio</exception>
    public NFCache(string cnpjEmpresa) {
        // A null, empty or whitespace CNPJ fails at construction, before any path is built from
        // it.
        if (string.IsNullOrWhiteSpace(cnpjEmpresa)) {
            throw new ArgumentException("CNPJ da empresa não pode ser nulo ou vazio", nameof(cnpjEmpresa));
        }

        _cnpjEmpresa = cnpjEmpresa;
    }
}
