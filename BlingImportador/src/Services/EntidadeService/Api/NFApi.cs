/*
 * Gives the shared API base class the invoice endpoint. Page URLs under nfe are filtered by issue
 * date rather than change date, and single-invoice URLs are built by id. The key, base URL and
 * optional window are set once in the constructor and used on every URL build.
 */
using System.Net.Http.Json;
using System.Text.Json;
using BlingImportador.DTOs;
using BlingImportador.DTOs.Vendedor;
using BlingImportador.DTOs.NF;
using BlingImportador.Helpers;
using Salescope.Helpers;

namespace BlingImportador.Services.EntidadeService.Api;

/// <summary>
/// Obtem os nfes da API do bling
/// </summary>
public class NFApi : Api<NFResumidoItemResponse, NFCompletoItemResponse> {
    
    
    private readonly string _urlBase;
    private readonly string _apiKey;
    private readonly DateTime? _dataInicial;
    private readonly DateTime? _dataFinal;

    /// <summary>
    /// The page placeholder is swapped in GetAllUrl, and the issue-date filter follows with '&amp;'
    /// because this string already opens the query with '?'.
    /// </summary>
    private const string URL_NF =
        "nfe?pagina=[pagina]";

    /// <summary>
    /// Obtem a chave de segurança que é passada no header da requisição
    /// </summary>
    public override string ApiKey => _apiKey;

    /// <summary>
    /// Descrição da entidade no singular
    /// </summary>
    public override string DescricaoEntidadeSingular => "Nota fiscal";

    /// <summary>
    /// Descrição da entidade no plural
    /// </summary>
    public override string DescricaoEntidadePlural => "Notas fiscais";

    /// <summary>
    /// A entidade é do gênero masculino
    /// </summary>
    public override bool GeneroMasculino => false;

    /// <summary>
    /// Constrói uma nova instância de <see cref="NFApi"/>
    /// </summary>
    /// <param name="apiKey">CHave para principal</param>
    /// <param name="urlBase">Url base para acesso ao bling</param>
    /// <param name="dataInicial">Data da primeira importação</param>
    /// <param name="dataFinal">Data da última importação</param>
    public NFApi(string apiKey, string urlBase, DateTime? dataInicial, DateTime? dataFinal) {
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
        // Relative path that Get resolves against the base address it passes, with no _urlBase
        // prefix. An integral id like 12345 prints as 12345.
        return $"nfe/{id}";
    }

    /// <summary>
    /// Obtem a url para obtenção dos itens paginados
    /// </summary>
    /// <param name="pagina">Página a ser consultada</param>
    public override string GetAllUrl(int pagina) {
        var url = _urlBase + URL_NF;
        url = url.Replace("[pagina]", pagina.ToString());
        // A missing start date widens the window back to DateTime.MinValue.
        var inicio = _dataInicial ?? DateTime.MinValue;
        // Sends the day after Fim as the end, so a Fim on day D sends D+1 whatever its time. A
        // null Fim sends DateTime.MaxValue, and a Fim that already equals DateTime.MaxValue makes
        // AddDays throw.
        var fim = _dataFinal?.AddDays(1) ?? DateTime.MaxValue;
        // The yyyy-MM-dd format keeps only the date, discarding the time of day of both bounds.
        url += $"&dataEmissaoInicial={inicio:yyyy-MM-dd}&dataEmissaoFinal={fim:yyyy-MM-dd}";

        return url;
    }
}
