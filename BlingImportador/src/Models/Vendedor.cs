/*
 * Seller model; Nome comes from the seller's contact, else "ND".
 */
using BlingImportador.DTOs;

namespace BlingImportador.Models
{
    public class Vendedor : IEntidade<Vendedor, DTOs.Vendedor.VendedorCompletoItemResponse>
    {
        public double ID { get; set; }
        public string Nome { get; set; } = string.Empty;
    }
}
