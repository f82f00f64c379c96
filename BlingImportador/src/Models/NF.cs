/*
 * Invoice model filled by DtoNFConverter; Situacao is not set there and stays 0.
 */
using BlingImportador.DTOs;

namespace BlingImportador.Models
{
    public class NF : IEntidade<NF, DTOs.NF.NFCompletoItemResponse>
    {
        public double ID { get; set; }
        public string Numero { get; set; } = string.Empty;
        public DateTime Emissao { get; set; }
        public int Situacao { get; set; }
        public int Serie { get; set; }
    }
}
