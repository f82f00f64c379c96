/*
 * Fetches the current company's basic data from the API. GetDadosBasicosAsync sends a GET for
 * empresas/me/dados-basicos relative to the configured base URL, using the key given to the
 * constructor as the token. It deserializes the JSON into a response DTO and maps it through
 * EmpresaDadosBasicos.FromDTO. Logging is optional, since every log call is null-conditional, and
 * errors are logged and then rethrown unchanged.
 */
using System.Text.Json;
using Bling.Core.Config;
using Salescope.Helpers;
using Serilog;

namespace Bling.Core.Services.EmpresaDadosBasicos;

public class EmpresaRepository(string apiKey, ILogger log)
{
    private const string URL_MODULO = "empresas/me/";
    private readonly string _apiKey = apiKey;
    private readonly ILogger _log = log;

    /// <summary>
    /// Builds a new options object on every access.
    /// </summary>
    private HttpClientOptions HttpClientOptions =>
        new() { UrlBase = Params.API_URL_BASE, Token = _apiKey };

    public async Task<EmpresaDadosBasicos> GetDadosBasicosAsync()
    {
        try
        {
            _log?.Debug("[Listar dados da empresa]: Iniciando...");

            var response = await ApiHelpers.GetJsonResponse(
                $"{URL_MODULO}dados-basicos",
                HttpClientOptions
            );

            EmpresaDadosBasicosResponse? dadosEmpresa =
                JsonSerializer.Deserialize<EmpresaDadosBasicosResponse>(
                    response
                );

            if (dadosEmpresa == null)
            {
                throw new Exception(
                    "Não foi possível encontrar os dados da empresa"
                );
            }

            // Checking data here raises this message first, so FromDTO's ArgumentNullException for
            // null data is not reached from this path.
            if (dadosEmpresa.data == null)
            {
                throw new Exception(
                    "Não foi possível encontrar os dados da empresa"
                );
            }

            EmpresaDadosBasicos empresaDadosBasicos =
                EmpresaDadosBasicos.FromDTO(dadosEmpresa);

            _log?.Debug(
                "[Listar dados da empresa]: {@dadosEmpresa}",
                empresaDadosBasicos
            );

            return empresaDadosBasicos;
        }
        catch (Exception ex)
        {
            _log?.Error(ex, "[Listar dados da empresa]: Erro");
            // A bare throw keeps the original exception and stack trace.
            throw;
        }
    }
}
