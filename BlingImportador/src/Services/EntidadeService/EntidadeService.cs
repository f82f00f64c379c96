/*
 * Shared flow for entities that come from both the ERP API and a local cache. GetAllAndUpdateCache
 * reads the cache for a company, fetches a summary list from the API, then fetches each entity in
 * full through a limiter. The two sets are merged and written back to the cache. Subclasses supply
 * the API, the cache, the DTO converter and the names used in log messages.
 */
using BlingImportador.DTOs;
using BlingImportador.Models;
using BlingImportador.Services.EntidadeService.Api;
using BlingImportador.Services.EntidadeService.Cache;
using Salescope.Helpers;
using Serilog;
using BlingImportador.Mappers;

namespace BlingImportador.Services.EntidadeService
{
    public abstract class EntidadeService<Entidade, ItemResponseResumido, ItemResponseCompleto>
    where Entidade : IEntidade<Entidade, ItemResponseCompleto>
    where ItemResponseResumido : IApiResponseDataItem
    where ItemResponseCompleto : IApiResponseDataItem
    {
        #region [ Abstratos ]
        /// <summary>
        /// Singular and plural names plus grammatical gender only shape log wording such as "1
        /// cliente encontrado" or "5 notas fiscais encontradas".
        /// </summary>
        public abstract string NomeEntidadeSingular 
        {get;}
        public abstract string NomeEntidadePlural 
        {get;}
        public abstract bool GeneroMasculino
        {get;}
        public abstract IDTOToModelConverter<ItemResponseCompleto,Entidade> Mapper{get;}
        protected abstract Cache.Cache<Entidade,ItemResponseCompleto> GetStorage(string cnpjEmpresa);
        protected abstract Api.Api<ItemResponseResumido,ItemResponseCompleto> GetApi();
        #endregion
        #region [ Públicos ]
        /// <summary>
        /// The cache is read before the API is called. When both sources hold the same ID, the API
        /// version wins, because cached items are added only if their ID is not already in the
        /// result.
        /// </summary>
        public async Task<List<Entidade>> GetAllAndUpdateCache(string cnpjEmpresa)
        {
            Log.Debug("[Retorna e atualiza cache]: Iniciando...");

            try
            {
                var storage = GetStorage(cnpjEmpresa);
                List<Entidade> entidadesDoCacheLocal = await GetEntidadesCacheLocal(storage);
                List<Entidade> entidadesDaApi = await GetEntidadesDaApi();

                var retorno = new List<Entidade>();
                retorno.AddRange(entidadesDaApi);
                retorno.AddRange(entidadesDoCacheLocal.Where(x => !retorno.Any(y => y.ID == x.ID)));

                // The merged list, from the API plus cached items only, is written back so the
                // next run still sees entities outside the current date range.
                await storage.Update(retorno);

                Log.Debug("[Retorna e atualiza cache]: Finalizado");

                return retorno;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[Retorna e atualiza cache]: Erro");
                throw;
            }
        }
        #endregion
        #region [ Métodos ]
        private async Task<List<Entidade>> GetEntidadesCacheLocal(Cache.Cache<Entidade,ItemResponseCompleto> storage)
        {
            Log.Debug("[Retornar " + NomeEntidadePlural + " do cache]: Iniciando...");

            try
            {
                var entidadesCacheLocal = (await storage.GetAll()).ToList();
                
                // Only a count of exactly 1 uses the singular form, so 0 items is logged in the
                // plural.
                string texto = entidadesCacheLocal.Count == 1
                    ? NomeEntidadeSingular + " " + (GeneroMasculino ? "encontrado" : "encontrada")
                    : NomeEntidadePlural + " " + (GeneroMasculino ? "encontrados" : "encontradas");

                Log.Debug($"[Retornar {NomeEntidadePlural} do cache]: {entidadesCacheLocal.Count} {texto}");

                return entidadesCacheLocal;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[Retornar " + NomeEntidadePlural + " do cache]: Erro");
                throw;
            }
        }
        private async Task<List<Entidade>> GetEntidadesDaApi()
        {
            // A concurrent bag is used because detail requests add results from several tasks at
            // once, so the returned order does not follow the summary order.
            var retorno = new System.Collections.Concurrent.ConcurrentBag<Entidade>();
            try
            {
                var apiService = GetApi();
                var entidadesResumidas = await apiService.GetAll();

                var taskList = new List<Task>();
                // Every detail request goes through this one limiter, built with 3 and one second.
                var limiter = new TaskLimiter(3, TimeSpan.FromSeconds(1));
                // The parallel query is lazy, so detail requests start only when Task.WhenAll
                // enumerates it below, after the count has been logged. The index i reads the
                // summary ID from the list.
                var parallelQuery = entidadesResumidas
                    .AsParallel()
                    .Select(async (x, i) => await limiter.LimitWaitFinishAsync(async () =>
                        {
                            var entidadeCompleta = await apiService.Get(entidadesResumidas[i].id);
                            retorno.Add(Mapper.Convert(entidadeCompleta)); 
                        }));

                var quantidade = entidadesResumidas.Count;
                string texto = quantidade == 1
                    ? NomeEntidadeSingular + " " + (GeneroMasculino ? "encontrado" : "encontrada")
                    : NomeEntidadePlural + " " + (GeneroMasculino ? "encontrados" : "encontradas");

                Log.Debug($"[Retornar {NomeEntidadePlural} da API] {quantidade} {texto}");

                // Any failed detail request or conversion faults the WhenAll, which is logged and
                // rethrown, so no partial list is returned.
                await Task.WhenAll(parallelQuery).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[Retornar " + NomeEntidadePlural + " da API]: Erro");
                throw;
            }
            return retorno.ToList();
        }
        #endregion
    }
}
