/*
 * Gives the shared API base class the sales-order endpoint. Page URLs under pedidos/vendas are
 * filtered by change date, and single-order URLs are built by id. The key, base URL and optional
 * date window are captured by the constructor and read each time a URL is built.
 */
using System.Net.Http.Json;
using System.Text.Json;
using BlingImportador.DTOs;
using BlingImportador.DTOs.Vendedor;
using BlingImportador.DTOs.Pedido;
using BlingImportador.Helpers;
using Bling.Core.Models;
using BlingImportador.Models;
using Salescope.Helpers;

namespace BlingImportador.Services.EntidadeService.Api;

/// <summary>
/// Obtem os pedidos da API do bling
/// </summary>
public class PedidoApi : Api<PedidoResumidoItemResponse, PedidoCompletoItemResponse> {
    private readonly string _urlBase;
    private readonly string _apiKey;
    private readonly DateTime? _dataInicial;
    private readonly DateTime? _dataFinal;

    /// <summary>
    /// GetAllUrl fills in the page number. The date filter is then appended with '&amp;', which
    /// works because this template already holds the '?'.
    /// </summary>
    private const string URL_PEDIDO =
        "pedidos/vendas?pagina=[pagina]";

    /// <summary>
    /// Obtem a chave de segurança que é passada no header da requisição
    /// </summary>
    public override string ApiKey => _apiKey;

    /// <summary>
    /// Descrição da entidade no singular
    /// </summary>
    public override string DescricaoEntidadeSingular => "Pedido";

    /// <summary>
    /// Descrição da entidade no plural
    /// </summary>
    public override string DescricaoEntidadePlural => "Pedidos";

    /// <summary>
    /// A entidade é do gênero masculino
    /// </summary>
    public override bool GeneroMasculino => true;


    /// <summary>
    /// Constrói uma nova instância de <see cref="PedidoApi"/>
    /// </summary>
    /// <param name="apiKey">CHave para principal</param>
    /// <param name="urlBase">Url base para acesso ao bling</param>
    /// <param name="dataInicial">Data da primeira importação</param>
    /// <param name="dataFinal">Data da última importação</param>
    public PedidoApi(string apiKey, string urlBase, DateTime? dataInicial, DateTime? dataFinal ) {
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
        // Returned without _urlBase, so it is resolved against the base address that Get supplies.
        // An integral id such as 12345 becomes pedidos/vendas/12345.
        return $"pedidos/vendas/{id}";
    }

    /// <summary>
    /// Obtem a url para obtenção dos itens paginados
    /// </summary>
    /// <param name="pagina">Página a ser consultada</param>
    public override string GetAllUrl(int pagina) {
        var url = _urlBase + URL_PEDIDO;
        url = url.Replace("[pagina]", pagina.ToString());
        // When no start date was given, the window starts at DateTime.MinValue.
        var inicio = _dataInicial ?? DateTime.MinValue;
        // The end bound is Fim plus one day, so a Fim on day D at any hour sends D+1. A null Fim
        // sends DateTime.MaxValue, while a Fim of DateTime.MaxValue itself makes AddDays throw.
        var fim = _dataFinal?.AddDays(1) ?? DateTime.MaxValue;
        // Both bounds are written as dates only, so their times of day are not sent.
        url += $"&dataAlteracaoInicial={inicio:yyyy-MM-dd}&dataAlteracaoFinal={fim:yyyy-MM-dd}";

        return url;
    }
}
