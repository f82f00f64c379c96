/*
 * Lists the statuses defined for one module of the API. GetAll first resolves the module's numeric
 * id through GetIdModulo. That step maps the enum to a module name, fetches every module from
 * situacoes/modulos and picks the one whose name matches. GetAll then fetches
 * situacoes/modulos/{id} and maps each item through Situacao.FromDTO. Requests carry the base URL
 * and the constructor's key, logging is null-conditional, and any failure surfaces as an exception
 * that GetAll logs and rethrows.
 */
using System.Text.Json;
using Bling.Core.Config;
using Salescope.Helpers;
using Serilog;

namespace Bling.Core.Services.Situacao;

public class SituacaoRepository(string apiKey, ILogger log)
{
    private readonly string _apiKey = apiKey;
    private readonly ILogger _log = log;

    private HttpClientOptions HttpClientOptions =>
        new() { UrlBase = Params.API_URL_BASE, Token = _apiKey };

    public static string GetNomeFromModulo(
        eTipoModuloSituacao tipoModulo
    )
    {
        // Example: Venda maps to "Vendas" and Compra to "PedidosCompra"; any other enum value
        // throws.
        return tipoModulo switch
        {
            eTipoModuloSituacao.Compra => "PedidosCompra",
            eTipoModuloSituacao.Venda => "Vendas",
            _ => throw new Exception("Módulo não encontrado"),
        };
    }

    private async Task<int> GetIdModulo(
        eTipoModuloSituacao tipoModuloSituacao
    )
    {
        string nomeModulo = GetNomeFromModulo(tipoModuloSituacao);
        string jsonResponse = await ApiHelpers.GetJsonResponse(
            $"situacoes/modulos",
            HttpClientOptions
        );

        SituacaoModuloResponse? response =
            JsonSerializer.Deserialize<SituacaoModuloResponse>(jsonResponse);

        // A reply that carries an error object counts as a failure even when data is also present.
        if (
            response == null
            || response.error != null
            || response.data == null
            || response.data == null
        )
        {
            _log?.Error(
                "Erro ao buscar módulos: {error}",
                response?.error
            );
            throw new Exception("Módulo não encontrado");
        }

        // The name comparison ignores case under the current culture, so "vendas" matches
        // "Vendas". When several modules match, the first is used; when none match, it throws.
        SituacaoModuloDataResponse? modulo = response.data.FirstOrDefault(m =>
            m.nome.Equals(
                nomeModulo,
                StringComparison.CurrentCultureIgnoreCase
            )
        ) ?? throw new Exception("Módulo não encontrado");

        return modulo.id;
    }

    public async Task<List<Situacao>> GetAll(
        eTipoModuloSituacao tipoModulo
    )
    {
        try
        {
            _log?.Debug("[Listar situações]: Iniciando...");

            var idModulo = await GetIdModulo(
                tipoModulo
            );

            var url = Params.API_URL_BASE;

            var jsonResponse = await ApiHelpers.GetJsonResponse(
                $"{url}situacoes/modulos/{idModulo}",
                HttpClientOptions
            );

            SituacaoResponse? response =
                JsonSerializer.Deserialize<SituacaoResponse>(jsonResponse);

            if (
                response == null
                || response.error != null
                || response.data == null
            )
            {
                _log?.Error(
                    "Erro ao buscar situações: {error}",
                    response?.error
                );
                throw new Exception("Erro ao buscar situações");
            }

            // Each item goes through FromDTO, so a null item in data makes the whole call throw.
            List<Situacao> situacoes = response
                .data.Select(Situacao.FromDTO)
                .ToList();

            _log?.Debug(
                $"[Listar situações]: {situacoes.Count} situações encontradas"
            );

            return situacoes;
        }
        catch (Exception ex)
        {
            _log?.Error(ex, "[Listar situações]: Erro");
            // Exceptions from GetIdModulo are also logged here before the bare throw rethrows them
            // with their original stack trace.
            throw;
        }
    }
}
