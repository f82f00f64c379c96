/*
 * Gives the shared API base class the seller endpoint. Page URLs under vendedores are filtered by
 * change date with a midnight time on each bound, and single-seller URLs are built by id. The key,
 * base URL and optional window are set by the constructor and read at each URL build.
 */
using System.Net.Http.Json;
using System.Text.Json;
using BlingImportador.DTOs;
using BlingImportador.DTOs.Vendedor;
using BlingImportador.Helpers;
using Salescope.Helpers;

namespace BlingImportador.Services.EntidadeService.Api;

/// <summary>
/// Obtem os vendedores da API do bling
/// </summary>
public class VendedorApi : Api<VendedorResumidoItemResponse, VendedorCompletoItemResponse> {
    private readonly string _urlBase;
    private readonly string _apiKey;
    private readonly DateTime? _dataInicial;
    private readonly DateTime? _dataFinal;

    /// <summary>
    /// GetAllUrl replaces the page placeholder, and the date filter follows with '&amp;' because
    /// the '?' is already here.
    /// </summary>
    private const string URL_VENDEDOR =
        "vendedores?pagina=[pagina]";

    /// <summary>
    /// Obtem a chave de segurança que é passada no header da requisição
    /// </summary>
    public override string ApiKey => _apiKey;

    /// <summary>
    /// Descrição da entidade no singular
    /// </summary>
    public override string DescricaoEntidadeSingular => "Vendedor";

    /// <summary>
    /// Descrição da entidade no plural
    /// </summary>
    public override string DescricaoEntidadePlural => "Vendedores";

    /// <summary>
    /// A entidade é do gênero masculino
    /// </summary>
    public override bool GeneroMasculino => true;

    /// <summary>
    /// Constrói uma nova instância de <see cref="VendedorApi"/>
    /// </summary>
    /// <param name="apiKey">CHave para principal</param>
    /// <param name="urlBase">Url base para acesso ao bling</param>
    /// <param name="dataInicial">Data da primeira importação</param>
    /// <param name="dataFinal">Data da última importação</param>
    public VendedorApi(string apiKey, string urlBase, DateTime? dataInicial, DateTime? dataFinal) {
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
        // Relative path that Get combines with the base address it passes, without _urlBase. An
        // integral id such as 12345 gives vendedores/12345.
        return $"vendedores/{id}";
    }

    /// <summary>
    /// Obtem a url para obtenção dos itens paginados
    /// </summary>
    /// <param name="pagina">Página a ser consultada</param>
    public override string GetAllUrl(int pagina) {
        var url = _urlBase + URL_VENDEDOR;
        url = url.Replace("[pagina]", pagina.ToString());
        // A missing start date sets the lower bound to DateTime.MinValue.
        var inicio = _dataInicial ?? DateTime.MinValue;
        // The upper bound is Fim plus one day, so a Fim on day D at any hour sends D+1. A null Fim
        // sends DateTime.MaxValue, and Fim equal to DateTime.MaxValue makes AddDays throw.
        var fim = _dataFinal?.AddDays(1) ?? DateTime.MaxValue;
        // Unlike the other entities, each date is followed by a literal space and 00:00:00. The
        // text is appended as is, with no URL escaping in this method.
        url +=
            $"&dataAlteracaoInicial={inicio:yyyy-MM-dd} 00:00:00" +
            $"&dataAlteracaoFinal={fim:yyyy-MM-dd} 00:00:00";

        return url;
    }
}
