/*
 * Points the shared JSON cache at one company's products. Records go to produtos.json inside the
 * directory that the base class builds from the digits of this CNPJ.
 */
using BlingImportador.DTOs.Produto;
using BlingImportador.Models;

namespace BlingImportador.Services.EntidadeService.Cache;

public class ProdutoCache : Cache<Produto, ProdutoCompletoItemResponse> {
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
    public override string FileName => "produtos.json";

    /// <summary>
    /// Constrói uma nova instância de <see cref="ProdutoCache"/> 
    /// </summary>
    /// <param name="cnpjEmpresa">Cnpj da empresa onde os produtos estão sendo baixados</param>
    /// <exception cref="ArgumentException">Ocorrerá quando o parametro <see cref="cnpjEmpresa"/> for nulo ou vazio</exception>
    public ProdutoCache(string cnpjEmpresa) {
        // Throws for a null, empty or whitespace CNPJ, so the failure appears at construction and
        // not at the first file access.
        if (string.IsNullOrWhiteSpace(cnpjEmpresa)) {
            throw new ArgumentException("CNPJ da empresa não pode ser nulo ou vazio", nameof(cnpjEmpresa));
        }

        _cnpjEmpresa = cnpjEmpresa;
    }
}
