/*
 * Base for one entity's endpoint on the ERP's v3 API. Subclasses supply the key, entity names and
 * two URL builders, and this class sends the requests. GetAll walks numbered pages from 1 until a
 * page comes back empty, pausing before each request and retrying a failing page up to five times
 * in a row. Get fetches one full record by id with its own five-attempt retry, and both log
 * through Serilog.
 */
using System.Text.Json;
using Bling.Core.Models;
using BlingImportador.DTOs;
using Salescope.Helpers;

namespace BlingImportador.Services.EntidadeService.Api;

/// <summary>
/// Classe base para API's
/// </summary>
/// <typeparam name="EntidadeResumidaDataItem">Tipo do objeto que representa uma entidade reduzida (DTO)</typeparam>
/// <typeparam name="EntidadeCompletaDataItem">Tipo do objeto que representa uma entidade completa (DTO)</typeparam>
public abstract class Api<EntidadeResumidaDataItem, EntidadeCompletaDataItem>
    where EntidadeResumidaDataItem : IApiResponseDataItem
    where EntidadeCompletaDataItem : IApiResponseDataItem {
    /// <summary>
    /// Obtém do header do request do bling a descrição da chave de segurança que deve ser utilizada
    /// </summary>
    public abstract string ApiKey { get; }

    /// <summary>
    /// Obtém a descrição da entidade no singular
    /// </summary>
    public abstract string DescricaoEntidadeSingular { get; }

    /// <summary>
    /// Obtém a descrição da entidade no plural
    /// </summary>
    public abstract string DescricaoEntidadePlural { get; }

    /// <summary>
    /// Indica se a entidade é do gênero masculino
    /// </summary>
    public abstract bool GeneroMasculino { get; }

    /// <summary>
    /// Obtem uma url onde serão carregandos os dados de uma entidade
    /// </summary>
    /// <param name="pagina">Página da url</param>
    public abstract string GetAllUrl(int pagina);

    /// <summary>
    /// Obtém uma url onde serão carregandos os dados de uma entidade específica
    /// </summary>
    public abstract string GetOneUrl(double id);

    /// <summary>
    /// Obtem todas as entidades de uma vez
    /// </summary>
    public async Task<List<EntidadeResumidaDataItem>> GetAll() {
        // Counts consecutive failures on the current page and is reset to 0 after every page that
        // succeeds, so the limit of five applies per page. Example: page 3 fails twice and
        // succeeds on try 3, then page 4 starts again at attempt 1.
        int tentativaAtual = 0;
        List<EntidadeResumidaDataItem> entidades = new();
        int pagina = 1;
        bool paginaComResultado = true;
        using var http = ApiHelpers.GetHttpClient(ApiKey, Bling.Core.Config.Params.API_URL_BASE);
        try {
            Serilog.Log.Debug($"[Importando {DescricaoEntidadePlural.ToLower()}]: Iniciando...");
            // The count test never ends the loop by itself, because the fifth failure throws
            // inside the catch first. The loop ends only on an empty page or on that exception.
            while (paginaComResultado && ++tentativaAtual <= 5) {
                try {
                    // Runs before every request, the first included, which spaces out calls to the
                    // API.
                    await Task.Delay(366);
                    var url = GetAllUrl(pagina);
                    var response = await http.GetAsync(url);
                    // A non-success status is thrown here so the catch counts it as a failed
                    // attempt, just like network or JSON errors.
                    if (!response.IsSuccessStatusCode) {
                        throw new Exception("Erro");
                    }

                    var json = await response.Content.ReadAsStringAsync();
                    var entidadesDaPagina = JsonSerializer.Deserialize<ApiResponseLista<EntidadeResumidaDataItem>>(json);
                    // A null body or a missing or empty data array ends paging. Items from each
                    // non-empty page are appended in page order.
                    if (PaginaPossuiResultado(entidadesDaPagina)) {
                        entidades.AddRange(entidadesDaPagina!.data);
                        Serilog.Log.Debug($"[Importando {DescricaoEntidadePlural.ToLower()}]: Página {pagina} encontrada");
                    }
                    else {
                        paginaComResultado = false;
                    }

                    pagina++;
                    tentativaAtual = 0;
                }
                catch (Exception error) {
                    Serilog.Log.Error(error, $"[Importando {DescricaoEntidadePlural.ToLower()}]: Erro. Tentativa {tentativaAtual} de 5.");
                    // On the fifth consecutive failure a generic exception replaces the original
                    // one, and the outer catch logs it again and rethrows it.
                    if (tentativaAtual >= 5) {
                        throw new Exception("Erro ao importar");
                    }

                    // The same page is retried after this pause, because pagina is only advanced
                    // on success.
                    await Task.Delay(1000);
                }
            }

            return entidades;
        }
        catch (Exception error) {
            Serilog.Log.Error(error, $"[Importando {DescricaoEntidadePlural.ToLower()}]: Erro");
            throw;
        }
    }

    /// <summary>
    /// Obtém falso caso a página não possua resultado
    /// </summary>
    /// <param name="entidadesDaPagina">Entidade da API</param>
    private static bool PaginaPossuiResultado(ApiResponseLista<EntidadeResumidaDataItem>? entidadesDaPagina) {
        // The property pattern is false for a null response and for a null data array, as well as
        // for an empty one.
        return entidadesDaPagina is {data.Length: > 0};
    }

    /// <summary>
    /// Obtem uma entidade específica
    /// </summary>
    public async Task<EntidadeCompletaDataItem> Get(double id) {
        // An id of zero fails at once, before any request or retry.
        if (id == 0) {
            throw new Exception("ID obrigatório");
        }

        int tentativas = 0;

        // Makes at most five attempts. Every failure, including an API error or null data, waits
        // one second before the next attempt or the final throw.
        while (tentativas < 5) {
            try {
                var json = await ApiHelpers.GetJsonResponse(GetOneUrl(id), new HttpClientOptions {UrlBase = Bling.Core.Config.Params.API_URL_BASE, Token = ApiKey});
                var src = JsonSerializer.Deserialize<ApiResponse<EntidadeCompletaDataItem>>(json);
                // Success needs a deserialized body with no error and non-null data. Anything else
                // is logged with the API error and thrown into the catch below.
                if (src is not {error: null, data: not null}) {
                    Serilog.Log.Error(
                        $"[Buscar {DescricaoEntidadeSingular.ToLower()}]: Erro ao buscar item {id}: {src?.error}");
                    throw new Exception("Erro ao buscar " + DescricaoEntidadeSingular.ToLower());
                }

                return src.data;
            }
            catch (Exception error) {
                tentativas++;
                Serilog.Log.Error(error, $"[Buscando {DescricaoEntidadeSingular.ToLower()} {id} na API, tentativa {tentativas} de 5]: Erro");
                await Task.Delay(1000);
            }
        }

        // Reached only after five failed attempts. The errors from each attempt were logged but
        // are not attached to this exception.
        throw new Exception($"Erro ao buscar {DescricaoEntidadeSingular.ToLower()} {id} na API");
    }
}
