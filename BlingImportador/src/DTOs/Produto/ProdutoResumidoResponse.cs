/*
 * Defines the short product record returned in product lists, with only identity, price, type,
 * status and short description, and wraps it in the list envelope.
 */
using Bling.Core.Models;

namespace BlingImportador.DTOs.Produto
{
    public class ProdutoResumidoResponse : ApiResponseLista<ProdutoResumidoItemResponse> { 
        /// <summary>
        /// These new properties hide the inherited data and error; code that holds the object as
        /// ApiResponseLista reads the base properties instead.
        /// </summary>
        public new ProdutoResumidoItemResponse[]? data { get; set; }
        public new ApiErrorResponse? error { get; set; }
    }
    public class ProdutoResumidoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; }
        public string nome { get; set; } = string.Empty;
        public string codigo { get; set; } = string.Empty;
        public double preco { get; set; } = 0;
        public string tipo { get; set; } = string.Empty;
        public string situacao { get; set; } = string.Empty;
        public string formato { get; set; } = string.Empty;
        public string descricaoCurta { get; set; } = string.Empty;
    }
}
