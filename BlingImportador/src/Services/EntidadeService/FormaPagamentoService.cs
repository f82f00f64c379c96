/*
 * Downloads all payment methods from the ERP API page by page and converts each summary item into
 * a FormaPagamento. Requests are spaced at least 383 ms apart, and paging stops at the first page
 * that comes back null or empty. An unauthorized reply, or any other error status, stops the import
 * with an exception, and any failure is logged and rethrown.
 */
using BlingImportador.Config;
using BlingImportador.DTOs;
using BlingImportador.DTOs.FormaDePagamento;
using BlingImportador.Helpers;
using BlingImportador.Mappers;
using BlingImportador.Models;
using Salescope.Helpers;
using Serilog;
using System.Net;
using System.Text;
using System.Text.Json;

namespace BlingImportador.Services.EntidadeService
{
    public class FormaPagamentoService
    {
        public async Task<List<FormaPagamento>> GetAllFromApi(string apiKey, string apiUrlBase)
        { 
            List<FormaPagamento> entidades = new List<FormaPagamento>(); 
            int pagina = 1;
            bool paginaComResultado = true;
            var horaUltimaRequisicao = DateTime.Now;
            // Minimum gap in milliseconds between two requests.
            var tempoMinimoEntreRequisicoes = 383;

            // One HttpClient is shared by all page requests and disposed when the method returns.
            using var http = ApiHelpers.GetHttpClient(apiKey, apiUrlBase);
            try
            {
                Log.Debug("[Importando formas de pagamento]: Iniciando...");

                var mapper = new DtoFormaPagamentoConverter();

                while (paginaComResultado)
                {
                    // Example: if the last request was marked at time t and it is now t+100 ms,
                    // the loop waits 283 ms. The first page also waits, because the mark starts at
                    // the method's start time.
                    if (horaUltimaRequisicao.AddMilliseconds(tempoMinimoEntreRequisicoes) > DateTime.Now)
                    {
                        await Task.Delay(horaUltimaRequisicao.AddMilliseconds(tempoMinimoEntreRequisicoes) - DateTime.Now);
                    }

                    var url = GetUrl(apiUrlBase, pagina);
                    var httpResponse = await http.GetAsync(url);


                    // A 401 reply is turned into an "API Key inválida" exception, which ends the
                    // import through the catch below.
                    if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
                        throw new Exception("API Key inválida");
                    httpResponse.EnsureSuccessStatusCode();

                    var json = await httpResponse.Content.ReadAsStringAsync();

                    var entidadesDaPagina = JsonSerializer.Deserialize<ApiResponseLista<FormaPagamentoResumidoItemResponse>>(json);

                    // A page counts as having results only if it parses and its data array is not
                    // empty. The first page without results ends the loop, so paging relies on the
                    // results being contiguous.
                    if (PaginaPossuiResultado(entidadesDaPagina))
                    {
                        var entidadesConvertidas = entidadesDaPagina.data.Select(mapper.Convert);
                        entidades.AddRange(entidadesConvertidas);

                        Log.Debug($"[Importando formas de pagamento]: Página {pagina} importada");
                    }
                    else
                    {
                        paginaComResultado = false;
                    }

                    pagina++;
                    // The time is marked after the page has been processed, so the gap is measured
                    // from the end of the previous iteration.
                    horaUltimaRequisicao = DateTime.Now;
                }

                Log.Debug($"[Importando formas de pagamento]: {entidades.Count} pedidos encontrados");

                return entidades;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[Importando formas de pagamento]: Erro");
                throw;
            }
        }
        private string GetUrl(string urlBase, int pagina)
        {
            // The base URL is joined without any separator, so it must already end with one. For
            // example, page 3 adds "formas-pagamentos?pagina=3".
            return (urlBase + "formas-pagamentos?pagina=[pagina]").Replace("[pagina]", pagina.ToString());
        }
        private static bool PaginaPossuiResultado(ApiResponseLista<FormaPagamentoResumidoItemResponse> entidadesDaPagina)
        {
            return entidadesDaPagina != null &&
                                entidadesDaPagina.data != null &&
                                        entidadesDaPagina.data.Length > 0;
        }
    }
}
