/*
 * Describes one output row as a record whose properties are all required and init-only. A row can
 * only be created through an object initializer that sets all thirty-three values, and it cannot
 * be changed afterwards. Because it is a record, two rows holding the same values compare equal.
 */
namespace BlingImportador.Services.ArquivoSaida
{
    public record LinhaArquivo
    {
        public required string Pedido { get; init; }
        public required string Filial { get; init; }
        /// <summary>
        /// The date is kept as three separate integers rather than a DateTime, so nothing here
        /// checks that day, month and year form a real date.
        /// </summary>
        public required int Dia { get; init; }
        public required int Mes { get; init; }
        public required int Ano { get; init; }
        public required string Transportadora { get; init; }
        public required string TipoFrete { get; init; }
        public required string TipoPagamento { get; init; }
        public required string SituacaoPedido { get; init; }
        public required string StatusPedido { get; init; }
        public required string Representante { get; init; }
        public required string Cliente { get; init; }
        public required string Estado { get; init; }
        public required string Cidade { get; init; }
        public required string CnpjInicio { get; init; }
        public required string CnpjFim { get; init; }
        public required string Endereco { get; init; }
        public required string CEP { get; init; }
        public required string Telefone { get; init; }
        public required string Email { get; init; }
        public required string TipoCliente { get; init; }
        public required string Produto { get; init; }
        public required string Marca { get; init; }
        public required string Grupo { get; init; }
        public required string CodigoProduto { get; init; }
        public required decimal Valor { get; init; }
        public required decimal Rentabilidade { get; init; }
        /// <summary>
        /// These quantities are double while the amounts around them are decimal, so any arithmetic
        /// mixing the two needs an explicit conversion.
        /// </summary>
        public required double Quantidade { get; init; }
        public required double Quilos { get; init; }
        public required double Metros { get; init; }
        public required decimal Frete { get; init; }
        public required decimal Desconto { get; init; }
        public required decimal Comissao { get; init; }
    }
}
