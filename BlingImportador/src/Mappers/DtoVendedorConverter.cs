/*
 * Maps an API seller record to Vendedor, using the contact's name or "ND" when the contact or its
 * name is missing.
 */
using BlingImportador.DTOs.Vendedor;
using BlingImportador.Models;

namespace BlingImportador.Mappers
{
    public class DtoVendedorConverter : IDTOToModelConverter<VendedorCompletoItemResponse, Vendedor>
    {
        public Vendedor Convert(VendedorCompletoItemResponse dto)
        {
            return new Vendedor()
            {
                ID = dto.id,
                Nome = dto.contato?.nome ?? "ND",
            };
        }
    }
}
