/*
 * Turns a full API order into a Pedido. Header links become nullable ids, the freight code becomes
 * a label, and installments become distinct payment-method ids. Each item also gets its share of
 * the order freight, a discount amount rebuilt from its percentage, and a commission scaled by
 * quantity. A missing customer or item product throws, which stops the whole order.
 */
using BlingImportador.DTOs.Pedido;
using BlingImportador.Models;
using System;
using Parcela = BlingImportador.DTOs.Pedido.Parcela;
using PedidoItem = BlingImportador.Models.PedidoItem;

namespace BlingImportador.Mappers
{
    public class DtoPedidoConverter : IDTOToModelConverter<PedidoCompletoItemResponse, Pedido>
    {
        public Pedido Convert(PedidoCompletoItemResponse pedido)
        {
            if (pedido == null)
            {
                throw new ArgumentNullException("Pedido sem informações");
            }

            // totalProdutos is the base for splitting freight. A missing transport block counts as
            // zero freight.
            var valorItens = System.Convert.ToDecimal(pedido.totalProdutos);
            var freteTotal = System.Convert.ToDecimal(pedido.transporte?.frete ?? 0);

            if (pedido.id == 19471071178 || freteTotal != 0)
            {
                Console.WriteLine();
            }

            return new Pedido
            {
                ID = pedido.id,
                Emissao = pedido.data == "0000-00-00" ? null : DateOnly.ParseExact(pedido.data, "yyyy-MM-dd").ToDateTime(TimeOnly.MinValue),
                Numero = pedido.numero,
                SituacaoID = pedido.situacao?.id,
                VendedorID = pedido.vendedor?.id,
                ClienteID = pedido.contato?.id ?? throw new Exception($"Cliente não encontrado para o pedido {pedido.numero}"),
                TipoFrete = GetTipoFrete(pedido.transporte?.fretePorConta ?? 0),
                Transportadora = pedido.transporte?.contato?.nome ?? "Indefinido",
                FormasDePagamentoID = GetFormasDePagamento(pedido),
                NotaID = pedido.notaFiscal?.id,
                Itens = pedido.itens
                .Select(item =>
                    {
                        // Freight is split by value share. For an order with freight 20 and
                        // totalProdutos 200, an item worth 50 gets 0.25 × 20 = 5. When
                        // totalProdutos is 0, every item gets 0. The shares add up to the full
                        // freight only when totalProdutos equals the sum of valor × quantidade.
                        var valorTotalItem = System.Convert.ToDecimal(item.valor * item.quantidade);
                        var ratioFrete = valorItens == Decimal.Zero ? Decimal.Zero : valorTotalItem / valorItens;
                        var freteRateado = freteTotal * ratioFrete;
                        var descontoItem = GetVlrDesconto(valorTotalItem, item.desconto);

                        return new PedidoItem
                        {
                            ProdutoID = item.produto?.id ?? throw new Exception($"Produto obrigatório para o pedido {pedido.numero}"),
                            Descricao = item.descricao,
                            Quantidade = item.quantidade,
                            Volume = 0,
                            ValorUnidade = System.Convert.ToDecimal(item.valor),
                            ValorTotal = valorTotalItem,
                            Rentabilidade = 0,
                            PrecoCusto = 0,
                            Frete = freteRateado,
                            Desconto = descontoItem,
                            Comissao = System.Convert.ToDecimal(item.comissao?.valor * item.quantidade)
                        };
                    })
                .ToList()
            };
        }

        /// <summary>
        /// Treats the line total as the value after discount and rebuilds the amount removed. A
        /// line of 90 at 10% gives 90 / 0.9 − 90 = 10. At 100% or more, the whole line is returned,
        /// which keeps the divisor from reaching zero.
        /// </summary>
        internal static decimal GetVlrDesconto(decimal valorFinalItem, double percentualDescontoItem)
        {
            if (percentualDescontoItem == 0) return decimal.Zero;
            if (percentualDescontoItem >= 100) return valorFinalItem;

            return (valorFinalItem / ((decimal.One - (System.Convert.ToDecimal(percentualDescontoItem)) / 100))) - valorFinalItem;
        }
        /// <summary>
        /// Collects installment payment-method ids, dropping missing ones as 0 and repeats while
        /// keeping first-seen order. Forms 5, 5, none and 7 give [5, 7]. No installments gives an
        /// empty array.
        /// </summary>
        internal static double[] GetFormasDePagamento(PedidoCompletoItemResponse dto)
        {
            if (dto.parcelas is null || dto.parcelas.Count == 0) return [];

            return dto.parcelas
                .Select(parcela => parcela.formaPagamento?.id ?? 0)
                .Where(x => x != 0)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Codes 0 to 4 map to fixed labels, and any other code gives "Indefinido". A missing
        /// transport block arrives as 0, which maps to "CIF".
        /// </summary>
        internal static string GetTipoFrete(int fretePorConta) => fretePorConta switch
        {
            0 => "CIF",
            1 => "FOB",
            2 => "Terceiro",
            3 => "Remetente",
            4 => "Destinatário",
            _ => "Indefinido"
        };
    }
}
