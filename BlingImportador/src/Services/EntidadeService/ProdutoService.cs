/*
 * Wires the product entity into the shared import service. ProdutoApi downloads pages and single
 * records, DtoProdutoConverter turns full DTOs into Produto models, and ProdutoCache stores them
 * per company. The options captured by the constructor feed the API key, base URL and date window
 * to each API that GetApi builds. The cache comes from the CNPJ given to GetStorage instead.
 */
using Bling.Core.Models;
using BlingImportador.DTOs.Produto;
using BlingImportador.Helpers;
using BlingImportador.Mappers;
using BlingImportador.Models;
using BlingImportador.Services.EntidadeService.Api;
using BlingImportador.Services.EntidadeService.Cache;

namespace BlingImportador.Services.EntidadeService;

/// <summary>
/// Inicio and Fim are non-nullable here, so ProdutoApi always receives both values and never falls
/// back to its MinValue/MaxValue defaults. A default struct passes DateTime.MinValue for both.
/// </summary>
public struct GetAllProdutosOptions {
    /// <summary>
    /// Obtem ou define a chave de segurança que é passada no header da requisição
    /// </summary>
    public string ApiKey { get; set; }

    /// <summary>
    /// Obtem ou define o endereço da Url de onde os produtos serão obtidos
    /// </summary>
    public string UrlBase { get; set; }

    /// <summary>
    /// Obtem ou define o arquivo json onde os produtos serão armazenados
    /// </summary>
    public ProdutoCache? ProdutoCache { get; set; }

    /// <summary>
    /// Obtem ou define a data de início da importação
    /// </summary>
    public DateTime Inicio { get; set; }

    /// <summary>
    /// Obtem a data de fim da importação
    /// </summary>
    public DateTime Fim { get; set; }
}

/// <summary>
/// Obtem os produtos
/// </summary>
public class ProdutoService : EntidadeService<Produto, ProdutoResumidoItemResponse, ProdutoCompletoItemResponse> {
    /// <summary>
    /// Obtem a descrição da entidade no singular
    /// </summary>
    public override string NomeEntidadeSingular => "Produto";

    /// <summary>
    /// Obtém a descrição da entidade no plural
    /// </summary>
    public override string NomeEntidadePlural => "Produtos";
    
    /// <summary>
    /// Indica se a entidade é do gênero masculino
    /// </summary>
    public override bool GeneroMasculino => true;

    /// <summary>
    /// Obtem um mapper que converte um DTO em uma entidade model
    /// </summary>
    public override IDTOToModelConverter<ProdutoCompletoItemResponse, Produto> Mapper { get; } = null!;

    /// <summary>
    /// Opções para importação dos produtos
    /// </summary>
    private GetAllProdutosOptions _options;

    /// <summary>
    /// Constrói uma nova instância de <see cref="ProdutoService"/>
    /// </summary>
    /// <param name="options">Opções de obtenção dos produtos</param>
    public ProdutoService(GetAllProdutosOptions options) {
        // The options are a struct, so this copies them, and later changes to the caller's options
        // are not seen by the service.
        _options = options;
        // Replaces the null! initializer. Mapper is get-only, so the constructor is the only place
        // it can be set.
        Mapper = new DtoProdutoConverter();
    }

    /// <summary>
    /// Obtem a API que importará os produtos
    /// </summary>
    protected override Api<ProdutoResumidoItemResponse, ProdutoCompletoItemResponse> GetApi() {
        // Built anew on every call from the stored options. ProdutoApi widens Fim by one day when
        // it forms the page URLs.
        return new ProdutoApi(_options.ApiKey, _options.UrlBase, _options.Inicio, _options.Fim);
    }

    /// <summary>
    /// Obtém a base de dados onde os produtos são armazenados
    /// </summary>
    protected override Cache<Produto, ProdutoCompletoItemResponse> GetStorage(string cnpjEmpresa) {
        // Uses cnpjEmpresa, not the optional ProdutoCache in the options. ProdutoCache throws
        // ArgumentException on a blank CNPJ.
        return new ProdutoCache(cnpjEmpresa);
    }
}
