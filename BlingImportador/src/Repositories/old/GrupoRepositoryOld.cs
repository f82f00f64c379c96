/*
 * Fetches every product group from the API in a single request and streams them out as
 * GrupoProdutoOld objects. GetAll is an iterator, so the request only runs once the caller starts
 * enumerating. Any error from it appears at that point, after being logged and rethrown, not when
 * GetAll is called. A non-OK reply, or one without a group list, gives an empty sequence.
 */
using BlingImportador.Models;
using Serilog;
using System.Json;
using System.Net;

namespace BlingImportador.Repositories.old;

[Obsolete]
public class GrupoRepositoryOld
{
    private string _urlBase;
    private string _apiKey;
    private const string URL_GRUPOPRODUTO = "gruposprodutos/json?apikey=[apikey]";

    public GrupoRepositoryOld(string urlBase, string apiKey)
    {
        _urlBase = urlBase;
        _apiKey = apiKey;
    }

    public IEnumerable<GrupoProdutoOld> GetAll()
    {
        JsonArray list;
        try
        {
            Log.Debug("[Listar grupos de produtos]: Iniciando...");

            using var client = new HttpClient();
            var url = (_urlBase + URL_GRUPOPRODUTO).Replace("[apikey]", _apiKey);
            var response = client.GetAsync(url);

            var jsonString = response.Result.Content.ReadAsStringAsync().Result;

            if (response.Result.StatusCode != HttpStatusCode.OK)
                yield break;

            if (!JsonValue.Parse(jsonString)["retorno"].ContainsKey("gruposprodutos")) yield break;

            list = (JsonArray)JsonValue.Parse(jsonString)["retorno"]["gruposprodutos"];

            Log.Debug($"[Listar grupos de produtos]: {list.Count} grupos de produtos encontrados");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "[Listar grupos de produtos]: Erro");
            throw;
        }

        // Each entry of the group list is itself an array, and the groups are its items. Their
        // JSON values convert implicitly into the object's properties. This mapping sits outside
        // the try, so errors here are not logged.
        foreach (JsonArray gruposProdutos in list)
        {
            foreach (var g in gruposProdutos)
            {
                var grupoProduto = new GrupoProdutoOld()
                {
                    ID = g["id"],
                    Nome = g["nome"],
                    IDPai = g["idPai"],
                    NomePai = g["nomePai"]
                };

                yield return grupoProduto;
            }
        }
    }
}
