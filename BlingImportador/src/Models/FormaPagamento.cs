/*
 * Payment-method model; Nome comes from the API's descricao field.
 */
using BlingImportador.DTOs;

namespace BlingImportador.Models
{
    public class FormaPagamento : IEntidade<FormaPagamento, DTOs.FormaDePagamento.FormaPagamentoResumidoItemResponse>
    {
        public double ID { get; set; }
        public string Nome { get; set; } = string.Empty;
    }
}
