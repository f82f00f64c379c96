/*
 * Seller records: the short one listed by vendedores and the full one read by id.
 */
namespace BlingImportador.DTOs.Vendedor
{
    public class VendedorResumidoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; }
    }

    public class VendedorCompletoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; }
        public VendedorContato? contato { get; set; }
    }

    public class VendedorContato
    {
        public string nome { get; set; } = string.Empty;
    }
}
