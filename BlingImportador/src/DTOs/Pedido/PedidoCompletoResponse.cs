/*
 * Describes the full sales order record. PedidoCompletoItemResponse is the root and holds header
 * values and totals. It also holds nested objects for the contact, status, store, discount,
 * invoice, taxes, shipping, seller, intermediary and fees, plus lists of line items and payment
 * instalments. PedidoCompletoResponse places that root in the single-item envelope, so
 * deserialization yields either data or error. Many referenced objects carry only an id. Scalars
 * default to 0 or an empty string and lists to empty, while nested objects stay null unless
 * present.
 */
namespace BlingImportador.DTOs.Pedido
{
    public class PedidoCompletoResponse : ApiResponse<PedidoCompletoItemResponse> { }

    public class PedidoCompletoItemResponse : IApiResponseDataItem
    {
        public double id { get; set; } = 0;
        public double numero { get; set; } = 0;
        public string numeroLoja { get; set; } = string.Empty;
        /// <summary>
        /// Dates are kept as the raw strings from the JSON and are not parsed here, so any
        /// comparison or formatting must parse them first.
        /// </summary>
        public string data { get; set; } = string.Empty;
        public string dataSaida { get; set; } = string.Empty;
        public string dataPrevista { get; set; } = string.Empty;
        public double totalProdutos { get; set; } = 0;
        public double total { get; set; } = 0;
        public string numeroPedidoCompra { get; set; } = string.Empty;
        public string observacoes { get; set; } = string.Empty;
        public string observacoesInternas { get; set; } = string.Empty;
        /// <summary>
        /// Each nested object is nullable and stays null when its key is absent, so callers must
        /// check before reading, for example contato?.nome.
        /// </summary>
        public PedidoContato? contato { get; set; }
        public PedidoSituacao? situacao { get; set; }
        public PedidoLoja? loja { get; set; }
        public double outrasDespesas { get; set; } = 0;
        public Desconto? desconto { get; set; }
        public PedidoCategoria? categoria { get; set; }
        public PedidoNotaFiscal? notaFiscal { get; set; }
        public PedidoTributacao? tributacao { get; set; }
        public Transporte? transporte { get; set; }
        public PedidoCompletoVendedor? vendedor { get; set; }
        public Intermediador? intermediador { get; set; }
        public Taxas? taxas { get; set; }
        /// <summary>
        /// Items and instalments start empty, so an order sent without them iterates zero times
        /// rather than throwing.
        /// </summary>
        public List<PedidoItem> itens { get; set; } = [];
        public List<Parcela> parcelas { get; set; } = [];
    }

    public class PedidoItem
    {
        public double id { get; set; }
        public string codigo { get; set; } = string.Empty;
        public string unidade { get; set; } = string.Empty;
        public double quantidade { get; set; } = 0;
        public double desconto { get; set; } = 0;
        public double valor { get; set; } = 0;
        public double aliquotaIPI { get; set; } = 0;
        public string descricao { get; set; } = string.Empty;
        public string descricaoDetalhada { get; set; } = string.Empty;
        /// <summary>
        /// PedidoProduto holds only the id of the product this line refers to.
        /// </summary>
        public PedidoProduto? produto { get; set; }
        public Comissao? comissao { get; set; }
    }

    public class PedidoContato
    {
        public double id { get; set; }
        public string nome { get; set; } = string.Empty;
        public string tipoPessoa { get; set; } = string.Empty;
        public string numeroDocumento { get; set; } = string.Empty;
    }

    public class PedidoSituacao
    {
        public double id { get; set; }
        public double valor { get; set; }
    }

    public class Desconto
    {
        public double valor { get; set; }
        public string unidade { get; set; } = string.Empty;
    }

    public class PedidoProduto
    {
        public double id { get; set; }
    }

    public class Comissao
    {
        /// <summary>
        /// The @ prefix lets the C# keyword base be used as a property name, so a JSON key named
        /// base binds to it.
        /// </summary>
        public double @base { get; set; }
        public double aliquota { get; set; }
        public double valor { get; set; }
    }

    public class PedidoFormaPagamento
    {
        public double id { get; set; }
    }

    public class Transportador
    {
        public double id { get; set; }
        public string nome { get; set; } = string.Empty;
    }

    public class Etiqueta
    {
        public string nome { get; set; } = string.Empty;
        public string endereco { get; set; } = string.Empty;
        public string numero { get; set; } = string.Empty;
        public string complemento { get; set; } = string.Empty;
        public string municipio { get; set; } = string.Empty;
        public string uf { get; set; } = string.Empty;
        public string cep { get; set; } = string.Empty;
        public string bairro { get; set; } = string.Empty;
        public string nomePais { get; set; } = string.Empty;
    }

    public class Volume
    {
        public double id { get; set; }
        public string servico { get; set; } = string.Empty;
        public string codigoRastreamento { get; set; } = string.Empty;
    }

    public class Parcela
    {
        public double id { get; set; }
        /// <summary>
        /// Unlike the other date strings, this one is nullable and has no default, so a missing due
        /// date reads as null rather than an empty string.
        /// </summary>
        public string? dataVencimento { get; set; }
        public double valor { get; set; }
        public string observacoes { get; set; } = string.Empty;
        public PedidoFormaPagamento? formaPagamento { get; set; }
    }

    public class Transporte
    {
        /// <summary>
        /// Declared int while the other numbers are double, so a fractional JSON value here fails
        /// deserialization instead of being stored.
        /// </summary>
        public int fretePorConta { get; set; }
        public double frete { get; set; }
        public double quantidadeVolumes { get; set; }
        public double pesoBruto { get; set; }
        public double prazoEntrega { get; set; }
        public PedidoContato? contato { get; set; }
        public Etiqueta? etiqueta { get; set; }
        /// <summary>
        /// Holds one entry per shipped volume, each with its own service name and tracking code;
        /// the list starts empty.
        /// </summary>
        public List<Volume> volumes { get; set; } = [];
    }

    public class PedidoCompletoVendedor
    {
        public double id { get; set; }
    }

    public class Intermediador
    {
        public string cnpj { get; set; } = string.Empty;
        public string nomeUsuario { get; set; } = string.Empty;
    }

    public class Taxas
    {
        public double taxaComissao { get; set; }
        public double custoFrete { get; set; }
        public double valorBase { get; set; }
    }

    public class PedidoLoja
    {
        public double id { get; set; }
    }

    public class PedidoCategoria
    {
        public double id { get; set; }
    }

    public class PedidoNotaFiscal
    {
        public double id { get; set; }
    }

    public class PedidoTributacao
    {
        public double totalICMS { get; set; }
        public double totalIPI { get; set; }
    }
}
