/*
 * Turns an API invoice record into an NF, keeping id, number, series and the parsed issue time.
 */
using BlingImportador.DTOs.NF;
using BlingImportador.Models;
using System.Globalization;

namespace BlingImportador.Mappers
{
    public class DtoNFConverter : IDTOToModelConverter<NFCompletoItemResponse, NF>
    {
        public NF Convert(NFCompletoItemResponse dto)
        {
            NFCompletoItemResponse NotaFiscal = dto;

            // A null record is rejected here, before any field is read.
            if (NotaFiscal == null)
                throw new ArgumentNullException("NF sem informações");

            // dataEmissao must match "yyyy-MM-dd HH:mm:ss" exactly, and any other shape throws
            // FormatException. Situacao is not mapped and stays 0.
            return new NF
            {
                ID = NotaFiscal.id,
                Emissao = DateTime.ParseExact(NotaFiscal.dataEmissao, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                Numero = NotaFiscal.numero,
                Serie = NotaFiscal.serie
            };
        }
    }
}
