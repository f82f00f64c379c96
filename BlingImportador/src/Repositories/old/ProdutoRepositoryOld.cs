/*
 * Reads product codes for either active or inactive products by requesting consecutive pages until
 * one comes back without a product list. A single HttpClient serves every page and is disposed in
 * finally, whether the method returns or rethrows after logging.
 */
using BlingImportador.DTOs.old;
using BlingImportador.Models;
using Serilog;
using System.Collections.Concurrent;
using System.Json;
using System.Net;
using System.Text.Json;

namespace BlingImportador.Repositories.old;

/// <summary>
/// Esta classe foi descontinuada, utilize a ProdutoRepository
/// </summary>
[Obsolete("This class is obsolete, use ProdutoRepository instead.")]
public class ProdutoRepositoryOld
{
    private string _urlBase;
    private string _apiKey;
    private const string URL_PRODUTO_ATIVO = "produtos/page=[page]/json?apikey=[apikey]&filters=situacao[A]";
    private const string URL_PRODUTO_INATIVO = "produtos/page=[page]/json?apikey=[apikey]&filters=situacao[I]";

    /// <summary>
    /// The key comes first here, while the other repositories take the base URL first; swapping the
    /// two strings still compiles.
    /// </summary>
    public ProdutoRepositoryOld(string apiKey, string urlBase)
    {
        _apiKey = apiKey;
        _urlBase = urlBase;
    }

    public List<Produto> GetAll(eStatusProduto statusProduto)
    {
        var listaRetorno = new ConcurrentBag<Produto>();
        var pagina = 1;
        var client = new HttpClient();

        try
        {
            Log.Debug($"[Listar produtos]: Iniciando...", statusProduto);

            HttpResponseMessage response;
            string jsonString;

            do
            {
                // Any status other than Ativo selects the inactive filter.
                var urlAuxiliar = statusProduto == eStatusProduto.Ativo
                    ? URL_PRODUTO_ATIVO
                    : URL_PRODUTO_INATIVO;

                var url = (_urlBase + urlAuxiliar).Replace("[apikey]", _apiKey).Replace("[page]", pagina.ToString());

                response = client.GetAsync(url).Result;
                jsonString = response.Content.ReadAsStringAsync().Result;

                if (response.StatusCode == HttpStatusCode.OK
                    && JsonValue.Parse(jsonString)["retorno"].ContainsKey("produtos"))
                {
                    var produtos = JsonValue.Parse(jsonString)["retorno"]["produtos"];

                    // Only each product's code is kept.
                    foreach (var p in (JsonArray)produtos)
                    {
                        var produto = p["produto"];

                        var novoProduto = new Produto()
                        {                                
                            Codigo = produto["codigo"]
                        };

                        listaRetorno.Add(novoProduto);
                    }
                }

                pagina++;

            } while (response.StatusCode == HttpStatusCode.OK
                && JsonValue.Parse(jsonString)["retorno"].ContainsKey("produtos"));

            // ConcurrentBag gives no ordering guarantee, so the list need not follow page order.
            var retorno = listaRetorno.ToList();

            Log.Debug($"[Listar produtos]: {retorno.Count} produtos encontrados");

            return retorno;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "[Listar produtos]: Erro");
            throw;
        }
        finally
        {
            client?.Dispose();
        }
    }


}
