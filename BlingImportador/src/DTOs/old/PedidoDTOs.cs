/*
 * Plain data records for reading an order payload: line items, payment installments, invoice
 * details and shipping data. Every scalar is a string that starts out empty, so a missing element
 * leaves empty text rather than null. Numbers and dates arrive unparsed, and callers must convert
 * them. Items and installments each sit in an outer record that holds one inner record, which
 * mirrors an element that wraps a single child.
 */
using System.Xml.Serialization;
using EnderecoEntrega = BlingImportador.DTOs.Pedido.Etiqueta;
using Volume = BlingImportador.DTOs.Pedido.Volume;

namespace BlingImportador.DTOs.old
{
    public record PedidoItem
    {
        /// <summary>
        /// Created up front by the outer Item initializer, so the outer record always starts with a
        /// non-null item.
        /// </summary>
        public record PedidoItem2
        {
            public string Codigo { get; set; } = string.Empty;
            public string Descricao { get; set; } = string.Empty;
            public string Quantidade { get; set; } = string.Empty;
            /// <summary>
            /// Maps this property to a lowercase element name for XmlSerializer. Properties without
            /// the attribute use their own names, so element casing must match exactly.
            /// </summary>
            [XmlElement("valorunidade")]
            public string ValorUnidade { get; set; } = string.Empty;
            [XmlElement("precocusto")]
            public string PrecoCusto { get; set; } = string.Empty;
            [XmlElement("descontoItem")]
            public string DescontoItem { get; set; } = string.Empty;
            public string Un { get; set; } = string.Empty;
            public string PesoBruto { get; set; } = string.Empty;
            public string Largura { get; set; } = string.Empty;
            public string Altura { get; set; } = string.Empty;
            public string Profundidade { get; set; } = string.Empty;
            public string UnidadeMedida { get; set; } = string.Empty;
            public string DescricaoDetalhada { get; set; } = string.Empty;
        }
        public PedidoItem2 Item { get; set; } = new PedidoItem2();

    }

    public record ParcelaResponse
    {
        public record Parcela2
        {
            public string IdLancamento { get; set; } = string.Empty;
            public string Valor { get; set; } = string.Empty;
            public string DataVencimento { get; set; } = string.Empty;
            public string Obs { get; set; } = string.Empty;
        }
        /// <summary>
        /// Starts as an empty instance, so reading Parcela fields never needs a null check.
        /// </summary>
        public Parcela2 Parcela { get; set; } = new Parcela2();

    }

    public record PedidoResponseNota
    {

        public string Serie { get; set; } = string.Empty;
        public string Numero { get; set; } = string.Empty;
        public string DataEmissao { get; set; } = string.Empty;
        public string Situacao { get; set; } = string.Empty;
        public string ChaveAcesso { get; set; } = string.Empty;
        public string ValorNota { get; set; } = string.Empty;

    }

    public record Transporte
    {
        public string Transportadora { get; set; } = string.Empty;
        public string Cnpj { get; set; } = string.Empty;
        public string Tipo_Frete { get; set; } = string.Empty;
        public string Qtde_volumes { get; set; } = string.Empty;
        public string Peso_Bruto { get; set; } = string.Empty;
        public string Servico_Correios { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list, so callers can iterate it with no null check.
        /// </summary>
        public List<Volume> Volumes { get; set; } = new List<Volume>();
        /// <summary>
        /// The one reference member without a default, so callers must check it for null before
        /// reading the address.
        /// </summary>
        public EnderecoEntrega? EnderecoEntrega { get; set; }
    }

}
