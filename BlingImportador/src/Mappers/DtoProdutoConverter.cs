/*
 * Maps a full API product record to Produto, copying id, name, code, price, brand and weights, and
 * stamping the import time.
 */
using BlingImportador.DTOs.Produto;
using BlingImportador.Models;

namespace BlingImportador.Mappers
{
    public class DtoProdutoConverter : IDTOToModelConverter<ProdutoCompletoItemResponse, Produto>
    {
        public Produto Convert(ProdutoCompletoItemResponse dto)
        {
            // A null record is rejected before any field is read.
            if (dto == null)
                throw new ArgumentNullException("Produto sem informações");

            return new Produto
            {
                ID = dto.id,
                Nome = dto.nome,
                Codigo = dto.codigo,
                Preco = dto.preco,
                Marca = dto.marca,
                PesoLiquido = dto.pesoLiquido,
                PesoBruto = dto.pesoBruto,
                DataImportacao = DateTime.UtcNow,
            };
        }
    }
}
