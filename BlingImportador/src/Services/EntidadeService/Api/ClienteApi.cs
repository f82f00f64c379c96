/*
 * Gives the shared API base class the customer endpoint. Page URLs under contatos are filtered by
 * last-change date, and single-record URLs are built by id. The key, base URL and optional date
 * window are fixed in the constructor and read on every URL build.
 */
using System.Net.Http.Json;
using System.Text.Json;
using BlingImportador.DTOs;
using BlingImportador.DTOs.Vendedor;
using BlingImportador.DTOs.Cliente;
using BlingImportador.Helpers;
using Salescope.Helpers;

namespace BlingImportador.Services.EntidadeService.Api;

/// <summary>
/// Obtem os clientes da API do bling
/// </summary>
public class ClienteApi : Api<ClienteResumidoItemResponse, ClienteCompletoItemResponse> {
    private readonly string _urlBase;
    private readonly string _apiKey;
    private readonly DateTime? _dataInicial;
    private readonly DateTime? _dataFinal;

    /// <summary>
    /// GetAllUrl replaces the page placeholder. The date filter is appended after it with '&amp;',
    /// which relies on this query string already starting with '?'.
    /// </summary>
    private const string URL_CLIENTE =
        "contatos?pagina=[pagina]";

    /// <summary>
    /// Obtem a chave de segurança que é passada no header da requisição
    /// </summary>
    public override string ApiKey => _apiKey;

    /// <summary>
    /// Descrição da entidade no singular
    /// </summary>
    public override string DescricaoEntidadeSingular => "Cliente";

    /// <summary>
    /// Descrição da entidade no plural
    /// </summary>
    public override string DescricaoEntidadePlural => "Clientes";

    /// <summary>
    /// A entidade é do gênero masculino
    /// </summary>
    public override bool GeneroMasculino => true;

    /// <summary>
    /// Constrói uma nova instância de <see cref="ClienteApi"/>
    /// </summary>
    /// <param name="apiKey">CHave para principal</param>
    /// <param name="urlBase">Url base para acesso ao bling</param>
    /// <param name="dataInicial">Data da primeira importação</param>
    /// <param name="dataFinal">Data da última importação</param>
    public ClienteApi(string apiKey, string urlBase, DateTime? dataInicial, DateTime? dataFinal) {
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
        // Returns a path relative to the base address that Get passes, without _urlBase in front
        // of it. An integral id such as 12345 formats as 12345.
        return $"contatos/{id}";
    }

    /// <summary>
    /// Obtem a url para obtenção dos itens paginados
    /// </summary>
    /// <param name="pagina">Página a ser consultada</param>
    public override string GetAllUrl(int pagina) {
        var url = _urlBase + URL_CLIENTE;
        url = url.Replace("[pagina]", pagina.ToString());
        // Without a start date, the filter opens at DateTime.MinValue.
        var inicio = _dataInicial ?? DateTime.MinValue;
        // The end date sent is the day after Fim: a Fim on day D, at any time of day, sends D+1.
        // Without an end date DateTime.MaxValue is sent, and a Fim equal to DateTime.MaxValue
        // makes AddDays throw ArgumentOutOfRangeException.
        var fim = _dataFinal?.AddDays(1) ?? DateTime.MaxValue;
        // Only the date part is written, so any time of day in either bound is dropped.
        url += $"&dataAlteracaoInicial={inicio:yyyy-MM-dd}&dataAlteracaoFinal={fim:yyyy-MM-dd}";

        return url;
    }
}
