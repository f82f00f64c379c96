/*
 * Payment method record listed by formas-pagamentos.
 */
namespace BlingImportador.DTOs.FormaDePagamento
{
    public class FormaPagamentoResumidoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; }
        public string descricao { get; set; } = string.Empty;
    }
}
