/*
 * Wires the order entity into the shared import service. PedidoApi downloads pages and single
 * records, DtoPedidoConverter turns full DTOs into Pedido models, and PedidoCache stores them per
 * company. The options captured in the constructor give the API key, base URL and date window to
 * each PedidoApi that GetApi builds. The cache is built from the CNPJ handed to GetStorage
 * instead.
 */
using Bling.Core.Models;
using BlingImportador.DTOs.Pedido;
using BlingImportador.Helpers;
using BlingImportador.Mappers;
using BlingImportador.Models;
using BlingImportador.Services.EntidadeService.Api;
using BlingImportador.Services.EntidadeService.Cache;

namespace BlingImportador.Services.EntidadeService;

/// <summary>
/// Obtem os pedidos
/// </summary>
public class PedidoService : EntidadeService<Pedido, PedidoResumidoItemResponse, PedidoCompletoItemResponse> {
    /// <summary>
    /// Obtem a descrição da entidade no singular
    /// </summary>
    public override string NomeEntidadeSingular => "Pedido";
    
    /// <summary>
    /// Obtem a descrição da entidade no plural
    /// </summary>
    public override string NomeEntidadePlural => "Pedidos";
    
    /// <summary>
    /// Indica se a entidade é do gênero masculino
    /// </summary>
    public override bool GeneroMasculino => true;

    /// <summary>
    /// Obtem um mapper que converte um DTO em uma entidade model
    /// </summary>
    public override IDTOToModelConverter<PedidoCompletoItemResponse, Pedido> Mapper { get; } = null!;

    /// <summary>
    /// Opções para importação dos pedidos
    /// </summary>
    private GetAllPedidosOptions _options;

    /// <summary>
    /// Constrói uma nova instância de <see cref="PedidoService"/>
    /// </summary>
    /// <param name="options">Opções de obtenção dos pedidos</param>
    public PedidoService(GetAllPedidosOptions options) {
        // The options are a struct, so this stores a copy, and later changes to the caller's
        // variable are not seen here.
        _options = options;
        Mapper = new DtoPedidoConverter();
    }

    /// <summary>
    /// Obtem a API que importará os pedidos
    /// </summary>
    protected override Api<PedidoResumidoItemResponse, PedidoCompletoItemResponse> GetApi() {
        // A new PedidoApi is built on every call from the stored options, so each caller gets its
        // own instance.
        return new PedidoApi(_options.ApiKey, _options.UrlBase, _options.Inicio, _options.Fim);
    }

    /// <summary>
    /// Obtém a base de dados onde os pedidos são armazenados
    /// </summary>
    protected override Cache<Pedido, PedidoCompletoItemResponse> GetStorage(string cnpjEmpresa) {
        // The cache comes from cnpjEmpresa, not from the options' PedidoCache, and its constructor
        // throws ArgumentException when that CNPJ is blank.
        return new PedidoCache(cnpjEmpresa);
    }
}
