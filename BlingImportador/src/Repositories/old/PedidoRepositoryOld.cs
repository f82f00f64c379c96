/*
 * Loads sales orders issued between a start date and today in two phases. GetAll first calls
 * GetTotalPaginasPedidos, which binary-searches page numbers for the last page that still returns
 * orders. It then requests pages 1 through that number in turn, giving each up to five attempts.
 * GetUrl builds every request for both phases, so page counting and reading use the same filter.
 * The collected responses are converted with Pedido.GetFromPedidoResponse.
 */
using BlingImportador.DTOs.old;
using BlingImportador.Helpers;
using BlingImportador.Models;
using Serilog;
using System.Collections.Concurrent;
using System.Json;
using System.Net;
using System.Text.Json;

namespace BlingImportador.Repositories.old;

[Obsolete]
public class PedidoRepositoryOld
{
    private readonly string _urlBase;
    private readonly string _apiKey;

    public PedidoRepositoryOld(string urlBase, string apiKey)
    {
        _urlBase = urlBase;
        _apiKey = apiKey;
    }

    public List<Pedido> GetAll(DateTime dataInicial, int[] situacoesPedidos)
    {
        Log.Debug($"[Listar pedidos]: Iniciando...",dataInicial, situacoesPedidos);

        int totalPages = GetTotalPaginasPedidos(dataInicial, situacoesPedidos);

        // ConcurrentBag does not keep insertion order, so the returned list need not follow page
        // order.
        var listaRetorno = new ConcurrentBag<PedidoResponseOld>();

        var paginas = Enumerable.Range(1, totalPages);

        foreach (var i in paginas)
        {
            Log.Debug($"[Listar pedidos]: Página {i} de {totalPages}");
            
            var sucesso = false;
            var tentativas = 0;
            
            // The attempt counter is raised before each try. After a fifth failed attempt,
            // tentativas becomes 6 and the loop ends with sucesso still false. Only a non-OK
            // status or a missing order list leads to another attempt; an exception from the
            // request or from parsing leaves the method at once.
            while (!sucesso && ++tentativas <= 5)
            {
                var cancellationTokenSource = new CancellationTokenSource();

                using (var client = new HttpClient())
                {
                    // montando url da requisição
                    var url = GetUrl(i, situacoesPedidos, dataInicial, DateTime.Today);

                    // requisição na api do bling
                    var response = client.GetAsync(url, cancellationTokenSource.Token);

                    var jsonString = response.Result.Content.ReadAsStringAsync().Result;

                    // se o retorno da requisição na API for OK (sem erros) e tiver pedidos
                    // então desserializa a lista no objeto ApiResponseOld
                    // senão o loop volta e consulta novamente
                    if (response.Result.StatusCode == HttpStatusCode.OK &&
                        JsonValue.Parse(jsonString)["retorno"].ContainsKey("pedidos"))
                    {
                        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                        var apiResponse = JsonSerializer.Deserialize<ApiResponseOld>(jsonString, options);
                        
                        // A null deserialization throws straight away instead of retrying.
                        if (apiResponse == null)
                        {
                            throw new Exception("Sem retorno");
                        }

                        foreach (var item in apiResponse.Retorno.Pedidos)
                        {
                            listaRetorno.Add(item.Pedido);
                        }

                        // se chegou aqui, retorno da API é OK e saí do while
                        sucesso = true;
                    }
                }
            }

            if (!sucesso)
            {
                throw new Exception("Não foi possível acessar a API de pedidos da Bling. Por favor, tente executar a importação novamente.");
            }
        }

        return listaRetorno.Select(Pedido.GetFromPedidoResponse).ToList();
    }

    /// <summary>
    /// Status 9 always comes first in the filter: situacoesPedidos [6, 15] gives 9,6,15, and an
    /// empty array gives just 9. The words dataInicial and dataFinal inside the template are
    /// themselves the tokens that are replaced by the formatted dates.
    /// </summary>
    private string GetUrl(int page, int[] situacoesPedidos, DateTime dataInicial, DateTime dataFinal)
    {
        // situacao 9 sempre entra como padrão
        var sPedidos = "9" + (situacoesPedidos.Length == 0
            ? ""
            : ","+ string.Join(",", situacoesPedidos));

        return (_urlBase + "pedidos/page=[page]/json?filters=idSituacao[{situacao}];dataEmissao[dataInicial TO dataFinal]&apikey=[apikey]")
            .Replace("[page]", page.ToString())
            .Replace("{situacao}", sPedidos)
            .Replace("[apikey]", _apiKey)
            .Replace("dataInicial", dataInicial.ConverteParaParametro())
            .Replace("dataFinal", dataFinal.ConverteParaParametro());
    }

    private int GetTotalPaginasPedidos(DateTime dataInicial, int[] situacoesPedidos)
    {
        try
        {
            Log.Debug($"[Retorna total de páginas]: Iniciando...", dataInicial, situacoesPedidos);

            // BINARY SEARCH algorithm: https://www.geeksforgeeks.org/binary-search/
            int start = 0;
            int end = 10000;
            // The division is on integers, so m is end minus half the span rounded down, the upper
            // middle. The first probe is page 5000, and with start 4 and end 5 the probe is 5. This
            // ensures progress, because a hit sets start to m rather than m + 1.
            int m = end - (end - start) / 2;

            var tentativas = 0;

            // A page reporting erros lies past the last page, so end drops below it, and a page
            // with orders becomes the new lower bound. A non-OK status changes neither bound, so
            // the same page is requested again, up to five times in a row. If no page has orders,
            // the search ends at 0 and GetAll fetches nothing.
            while (start != end)
            {
                var limitesAnteriores = (start, end);
                using var client = new HttpClient();
                var url = GetUrl(m, situacoesPedidos, dataInicial, DateTime.Today);
                var response = client.GetAsync(url);
                var jsonString = response.Result.Content.ReadAsStringAsync().Result;

                if (response.Result.StatusCode == HttpStatusCode.OK)
                {
                    if (JsonValue.Parse(jsonString)["retorno"].ContainsKey("erros"))
                    {
                        end = m - 1;
                    }
                    else if (JsonValue.Parse(jsonString)["retorno"].ContainsKey("pedidos"))
                    {
                        start = m;
                    }

                    m = end - (end - start) / 2;
                }
                tentativas = (start, end) == limitesAnteriores ? tentativas + 1 : 0;
                if (tentativas >= 5)
                    throw new Exception("Não foi possível acessar a API de pedidos da Bling. Por favor, tente executar a importação novamente.");
            }

            Log.Debug($"[Retorna total de páginas]: {m} páginas encontradas");

            // ultima página com sucesso
            return m;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "[Retorna total de páginas]: Erro");
            throw;
        }
    }
}
