/*
 * Maps a summary payment-method record to FormaPagamento, copying the id and using descricao as
 * the name.
 */
using BlingImportador.DTOs.FormaDePagamento;
using BlingImportador.Models;

namespace BlingImportador.Mappers
{
    public class DtoFormaPagamentoConverter : IDTOToModelConverter<FormaPagamentoResumidoItemResponse, FormaPagamento>
    {
        public FormaPagamento Convert(FormaPagamentoResumidoItemResponse dto)
        {
            return new FormaPagamento()
            {
                ID = dto.id,
                Nome = dto.descricao
            };
        }
    }
}
