/*
 * Invoice records: the short one listed by nfe and the full one read by id.
 */
namespace BlingImportador.DTOs.NF
{
    public class NFResumidoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; }
    }

    public class NFCompletoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; }
        public string numero { get; set; } = string.Empty;
        public int serie { get; set; }
        public string dataEmissao { get; set; } = string.Empty;
    }
}
