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
        public NF Convert(NFCompletoItemResponse notaFiscal)
        {
            // A null record is rejected here, before any field is read.
            if (notaFiscal == null)
                throw new ArgumentNullException("NF sem informações");

            // dataEmissao must match "yyyy-MM-dd HH:mm:ss" exactly, and any other shape throws
            // FormatException. Situacao is not mapped and stays 0.
            return new NF
            {
                ID = notaFiscal.id,
                Emissao = DateTime.ParseExact(notaFiscal.dataEmissao, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                Numero = notaFiscal.numero,
                Serie = notaFiscal.serie
            };
        }
    }
}
