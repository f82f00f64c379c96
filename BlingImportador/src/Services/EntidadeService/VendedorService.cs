/*
 * Wires the seller entity into the shared import service. VendedorApi downloads pages and single
 * records, DtoVendedorConverter turns full DTOs into Vendedor models, and VendedorCache keeps them
 * per company. The options copied in the constructor give key, base URL and date window to every
 * VendedorApi that GetApi creates. Storage is created from the CNPJ passed to GetStorage.
 */
using Bling.Core.Models;
using BlingImportador.DTOs.Vendedor;
using BlingImportador.Helpers;
using BlingImportador.Mappers;
using BlingImportador.Models;
using BlingImportador.Services.EntidadeService.Api;
using BlingImportador.Services.EntidadeService.Cache;

namespace BlingImportador.Services.EntidadeService;

/// <summary>
/// GetApi passes only Inicio and Fim to VendedorApi, so UltimaImportacao does not affect the
/// request window. Because Inicio and Fim are non-nullable, they always reach VendedorApi as
/// values.
/// </summary>
public struct GetAllVendedoresOptions {
    /// <summary>
    /// Obtem ou define a chave de segurança que é passada no header da requisição
    /// </summary>
    public string ApiKey { get; set; }

    /// <summary>
    /// Obtem ou define o endereço da Url de onde as vendedores serão obtidos
    /// </summary>
    public string UrlBase { get; set; }

    /// <summary>
    /// Obtem ou define o arquivo json onde as vendedores serão armazenados
    /// </summary>
    public VendedorCache? VendedorCache { get; set; }

    /// <summary>
    /// Obtem ou define a data da última importação
    /// </summary>
    public DateTime? UltimaImportacao { get; set; }

    /// <summary>
    /// Obtem a data de início da importação
    /// </summary>
    public DateTime Inicio { get; set; }

    /// <summary>
    /// Obtem a data de fim da importação
    /// </summary>
    public DateTime Fim { get; set; }
}

/// <summary>
/// Obtem os vendedores
/// </summary>
public class VendedorService : EntidadeService<Vendedor, VendedorResumidoItemResponse, VendedorCompletoItemResponse> {
    /// <summary>
    /// Obtem a descrição da entidade no singular
    /// </summary>
    public override string NomeEntidadeSingular => "vendedor";
    
    /// <summary>
    /// Obtem a descrição da entidade no plural
    /// </summary>
    public override string NomeEntidadePlural => "vendedores";

    /// <summary>
    /// Indica se a entidade é do gênero masculino
    /// </summary>
    public override bool GeneroMasculino => true;

    /// <summary>
    /// Obtem um mapper que converte um DTO em uma entidade model
    /// </summary>
    public override IDTOToModelConverter<VendedorCompletoItemResponse, Vendedor> Mapper { get; } = null!;

    /// <summary>
    /// Opções para importação dos vendedores
    /// </summary>
    private GetAllVendedoresOptions _options;

    /// <summary>
    /// Constrói uma nova instância de <see cref="VendedorService"/>
    /// </summary>
    /// <param name="options">Opções de obtenção dos vendedores</param>
    public VendedorService(GetAllVendedoresOptions options) {
        // Struct assignment copies the options, so the service keeps the values it was built with.
        _options = options;
        // The get-only Mapper can only be set here, and this assignment replaces its null!
        // initializer.
        Mapper = new DtoVendedorConverter();
    }

    /// <summary>
    /// Obtem a API que importará os vendedores
    /// </summary>
    protected override Api<VendedorResumidoItemResponse, VendedorCompletoItemResponse> GetApi() {
        // Each call creates a separate VendedorApi. That API sends the window's dates with a
        // midnight time appended.
        return new VendedorApi(_options.ApiKey, _options.UrlBase, _options.Inicio, _options.Fim);
    }

    /// <summary>
    /// Obtém a base de dados onde os vendedores são armazenados
    /// </summary>
    protected override Cache<Vendedor, VendedorCompletoItemResponse> GetStorage(string cnpjEmpresa) {
        // Built from cnpjEmpresa, not from the options' VendedorCache. A blank CNPJ makes the
        // VendedorCache constructor throw ArgumentException.
        return new VendedorCache(cnpjEmpresa);
    }
}
