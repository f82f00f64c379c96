/*
 * Two response shapes for sale statuses: the module list and one module's statuses, each carrying
 * data or an error object.
 */
using Bling.Core.Models;

namespace Bling.Core.Services.Situacao;

public class SituacaoModuloResponse
{
    public SituacaoModuloDataResponse[]? data { get; set; }
    public ApiErrorResponse? error { get; set; }
}

public class SituacaoModuloDataResponse
{
    public int id { get; set; }
    public string nome { get; set; } = string.Empty;
}

public class SituacaoResponse
{
    public SituacaoItemResponse[]? data { get; set; }
    public ApiErrorResponse? error { get; set; }
}

public class SituacaoItemResponse
{
    /// <summary>
    /// Unlike the module id, a status id is read as a double.
    /// </summary>
    public double id { get; set; }
    public string nome { get; set; } = string.Empty;
    public string? cor { get; set; }
}
