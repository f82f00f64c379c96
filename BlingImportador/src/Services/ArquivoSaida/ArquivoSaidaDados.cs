/*
 * Groups seven lookup tables of payment forms, statuses, orders, products, sellers, customers and
 * invoices, each keyed by a numeric id. All must be set at creation, and none can be reassigned
 * afterwards.
 */
using Bling.Core.Services.Situacao;
using BlingImportador.Models;

namespace BlingImportador.Services.ArquivoSaida;

public class ArquivoSaidaDados  {
    public required Dictionary<double, FormaPagamento> FormasPagamento { get; init; }
    public required Dictionary<double, Situacao> Situacoes { get; init; }
    public required Dictionary<double, Pedido> Pedidos { get; init; }
    public required Dictionary<double, Produto> Produtos { get; init; }
    public required Dictionary<double, Vendedor> Vendedores { get; init; }
    public required Dictionary<double, Cliente> Clientes { get; init; }
    public required Dictionary<double, NF> NFs { get; init; }
}
