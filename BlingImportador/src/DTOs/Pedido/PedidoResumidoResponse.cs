/*
 * Defines the short order record used in order lists and its list envelope. Contact, status and
 * store are records, so two instances with equal property values compare equal.
 */
namespace BlingImportador.DTOs.Pedido
{
    public class PedidoResumidoResponse : ApiResponseLista<PedidoResumidoItemResponse>{}
    public class PedidoResumidoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; } = 0;
        public double numero { get; set; } = 0;
        public string numeroLoja { get; set; } = string.Empty;
        /// <summary>
        /// The three dates stay raw strings and default to empty when the JSON omits them.
        /// </summary>
        public string data { get; set; } = string.Empty;
        public string dataSaida { get; set; } = string.Empty;
        public string dataPrevista { get; set; } = string.Empty;
        public double totalProdutos { get; set; } = 0;
        public double total { get; set; } = 0;
        public Contato? contato { get; set; }
        public Situacao? situacao { get; set; }
        public Loja? loja { get; set; }
    }
    /// <summary>
    /// Same shape as PedidoContato but a separate type, so values from list and full responses
    /// cannot be assigned across without copying.
    /// </summary>
    public record Contato
    {
        public double id { get; set; }
        public string nome { get; set; } = string.Empty;
        public string tipoPessoa { get; set; } = string.Empty;
        public string numeroDocumento { get; set; } = string.Empty;
    }
    public record Situacao
    {
        public double id { get; set; }
        public double valor { get; set; }
    }
    public record Loja
    {
        public double id { get; set; }
    }
}
