/*
 * Holds the settings for fetching orders: API key, base URL, a PedidoCache and the Inicio–Fim
 * range, all marked required.
 */
using BlingImportador.DTOs;
using BlingImportador.DTOs.Pedido;
using BlingImportador.Mappers;
using BlingImportador.Models;
using BlingImportador.Services.EntidadeService.Api;
using BlingImportador.Services.EntidadeService.Cache;
using Salescope.Helpers;
using Serilog;

namespace BlingImportador.Services.EntidadeService
{
    /// <summary>
    /// Every member must be set in an object initializer because each one is marked required.
    /// </summary>
    public struct GetAllPedidosOptions
    {
        public required string ApiKey {get;set;}
        public required string UrlBase{get;set;}
        public required PedidoCache PedidoCache{get;set;}
        public required DateTime Inicio{get;set;}
        public required DateTime Fim{get;set;}
    }
}
