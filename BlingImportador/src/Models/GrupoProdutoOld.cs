/*
 * Product group record keeping its own and its parent's id and name as strings; marked Obsolete.
 */
namespace BlingImportador.Models
{
    [Obsolete]
    public record GrupoProdutoOld
    {
        public string ID { get; set; } = string.Empty;
        public string Nome { get; set; } = string.Empty;
        public string IDPai { get; set; } = string.Empty;
        public string NomePai { get; set; } = string.Empty;
    }
}
