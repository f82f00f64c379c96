/*
 * Gives the shared API base class the product endpoint. Page URLs under produtos carry a fixed
 * criterio parameter and a change-date filter, and single-product URLs are built by id. The key,
 * base URL and optional window are stored by the constructor and used on every URL build.
 */
using System.Net.Http.Json;
using System.Text.Json;
using BlingImportador.DTOs;
using BlingImportador.DTOs.Vendedor;
using BlingImportador.DTOs.Produto;
using BlingImportador.Helpers;
using Salescope.Helpers;

namespace BlingImportador.Services.EntidadeService.Api;

/// <summary>
/// Obtem os produtos da API do bling
/// </summary>
public class ProdutoApi : Api<ProdutoResumidoItemResponse, ProdutoCompletoItemResponse> {
    private readonly string _urlBase;
    private readonly string _apiKey;
    private readonly DateTime? _dataInicial;
    private readonly DateTime? _dataFinal;

    /// <summary>
    /// Sent unchanged on every page apart from the page number. The date filter is appended after
    /// it with '&amp;'.
    /// </summary>
    private const string URL_PRODUTO =
        "produtos?pagina=[pagina]&criterio=5";

    /// <summary>
    /// Obtem a chave de segurança que é passada no header da requisição
    /// </summary>
    public override string ApiKey => _apiKey;

    /// <summary>
    /// Descrição da entidade no singular
    /// </summary>
    public override string DescricaoEntidadeSingular => "Produto";

    /// <summary>
    /// Descrição da entidade no plural
    /// </summary>
    public override string DescricaoEntidadePlural => "Produtos";

    /// <summary>
    /// A entidade é do gênero masculino
    /// </summary>
    public override bool GeneroMasculino => true;

    /// <summary>
    /// Constrói uma nova instância de <see cref="ProdutoApi"/>
    /// </summary>
    /// <param name="apiKey">CHave para principal</param>
    /// <param name="urlBase">Url base para acesso ao bling</param>
    /// <param name="dataInicial">Data da primeira importação</param>
    /// <param name="dataFinal">Data da última importação</param>
    public ProdutoApi(string apiKey, string urlBase, DateTime? dataInicial, DateTime? dataFinal ) {
        _apiKey = apiKey;
        _urlBase = urlBase;
        _dataInicial = dataInicial;
        _dataFinal = dataFinal;
    }

    /// <summary>
    /// Obtem a url para obtenção de um item
    /// </summary>
    /// <param name="id">Id do item no bling</param>
    public override string GetOneUrl(double id) {
        // A path relative to the base address passed by Get, not prefixed with _urlBase. An
        // integral id like 12345 yields produtos/12345.
        return $"produtos/{id}";
    }

    /// <summary>
    /// Obtem a url para obtenção dos itens paginados
    /// </summary>
    /// <param name="pagina">Página a ser consultada</param>
    public override string GetAllUrl(int pagina) {
        var url = _urlBase + URL_PRODUTO;
        url = url.Replace("[pagina]", pagina.ToString());
        // If no start date was given, DateTime.MinValue opens the window.
        var inicio = _dataInicial ?? DateTime.MinValue;
        // Sends the day after Fim as the upper bound, so a Fim on day D at any time sends D+1. A
        // null Fim sends DateTime.MaxValue, and Fim equal to DateTime.MaxValue makes AddDays
        // throw.
        var fim = _dataFinal?.AddDays(1) ?? DateTime.MaxValue;
        // Only dates are formatted here, so the time of day in each bound is lost.
        url += $"&dataAlteracaoInicial={inicio:yyyy-MM-dd}&dataAlteracaoFinal={fim:yyyy-MM-dd}";

        return url;
    }
}
