/*
 * Sets up the generic entity service for clients. The settings are passed in a struct, the API
 * client covers the Inicio–Fim range, and a per-company cache is used, while EntidadeService does
 * the fetching, merging and cache update.
 */
using Salescope.Helpers;
using BlingImportador.DTOs.Cliente;
using BlingImportador.DTOs.Vendedor;
using BlingImportador.Mappers;
using BlingImportador.Models;
using BlingImportador.Services.EntidadeService.Api;
using BlingImportador.Services.EntidadeService.Cache;

namespace BlingImportador.Services.EntidadeService
{
    /// <summary>
    /// Settings a ClienteService reads when it builds its API client: key, base URL and date range.
    /// </summary>
    public struct GetAllClientesOptions
    {
        public string ApiKey { get;set;}
        public string UrlBase { get;set;}
        public ClienteCache? ClienteCache { get;set;}
        public System.DateTime Inicio { get; set; }
        public System.DateTime Fim { get; set; }
    }
    /// <summary>
    /// Provides the Portuguese entity names used in log messages, masculine gender for the
    /// "encontrado(s)" wording, and the DTO converter.
    /// </summary>
    public class ClienteService : EntidadeService<Cliente, ClienteResumidoItemResponse, ClienteCompletoItemResponse>
    {
        private GetAllClientesOptions _options;
        public override string NomeEntidadeSingular => "cliente";
        public override string NomeEntidadePlural => "clientes";
        public override bool GeneroMasculino => true;
        public override IDTOToModelConverter<ClienteCompletoItemResponse, Cliente> Mapper {get;}
        public ClienteService(GetAllClientesOptions options)
        {            
            _options = options;
            Mapper = new DtoClienteConverter();
        }
        protected override Api.Api<ClienteResumidoItemResponse, ClienteCompletoItemResponse> GetApi()
        {
            // A new ClienteApi is built on every call, using the date range stored in the options.
            return new ClienteApi(_options.ApiKey, _options.UrlBase, _options.Inicio, _options.Fim);
        }
        protected override Cache.Cache<Cliente, ClienteCompletoItemResponse> GetStorage(string cnpjEmpresa)
        {
            // The cache is tied to the company's CNPJ, so each company keeps its own stored
            // clients.
            return new ClienteCache(cnpjEmpresa);    
        }
    }
}
