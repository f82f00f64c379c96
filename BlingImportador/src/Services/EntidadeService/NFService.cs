/*
 * Sets up the generic entity service for notas fiscais. The settings are passed in a struct, the
 * API client covers the Inicio–Fim range, and a per-company cache is used, while EntidadeService
 * does the fetching, merging and cache update.
 */
using BlingImportador.DTOs;
using BlingImportador.DTOs.NF;
using BlingImportador.Mappers;
using BlingImportador.Models;
using BlingImportador.Services.EntidadeService.Api;
using BlingImportador.Services.EntidadeService.Cache;

namespace BlingImportador.Services.EntidadeService
{
    /// <summary>
    /// Every member is required, so an object initializer must set all of them before the options
    /// reach NFService.
    /// </summary>
    public struct GetAllNFsOptions
    {
        public required string ApiKey {get;set;}
        public required string UrlBase{get;set;}
        public required NFCache NFCache{get;set;}
        public required DateTime Inicio{get;set;}
        public required DateTime Fim{get;set;}
    }
    public class NFService : EntidadeService<NF,NFResumidoItemResponse,NFCompletoItemResponse>
    {
        private GetAllNFsOptions _options;
        public override string NomeEntidadeSingular => "Nota fiscal";
        public override string NomeEntidadePlural => "Notas fiscais";
        /// <summary>
        /// False selects the feminine log wording, as in "notas fiscais encontradas".
        /// </summary>
        public override bool GeneroMasculino => false;
        public override IDTOToModelConverter<NFCompletoItemResponse, NF> Mapper {get;}
        public NFService(GetAllNFsOptions options)
        {            
            _options = options;
            Mapper = new DtoNFConverter();
        }
        protected override Api.Api<NFResumidoItemResponse, NFCompletoItemResponse> GetApi()
        {
            // A new NFApi limited to the Inicio–Fim range is built each time the base service asks
            // for one.
            return new NFApi(_options.ApiKey, _options.UrlBase, _options.Inicio, _options.Fim);
        }
        protected override Cache.Cache<NF, NFCompletoItemResponse> GetStorage(string cnpjEmpresa)
        {
            // Notes are cached per company CNPJ, separate from other companies.
            return new NFCache(cnpjEmpresa);    
        }
    }
}
