/*
 * Order line as stored. Money is kept as decimal, and Frete, Desconto and Comissao are whole-line
 * totals. DtoPedidoConverter sets Volume, Rentabilidade and PrecoCusto to 0.
 */
namespace BlingImportador.Models
{
    public record PedidoItem
    {
        public double ProdutoID { get; set; }
        public string Descricao { get; set; } = string.Empty;
        public double Quantidade { get; set;}
        public double Volume { get; set; }
        public decimal ValorUnidade { get; set; }
        public decimal PrecoCusto { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal Rentabilidade { get; set; }
        public decimal Frete { get; set; }
        public decimal Desconto { get; set; }
        public decimal Comissao { get; set; }

    }
}
