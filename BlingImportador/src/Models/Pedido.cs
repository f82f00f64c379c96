/*
 * Order model built by DtoPedidoConverter, holding header ids, freight type, carrier name,
 * distinct payment-method ids and the item list. The static helpers read the older order response
 * shape and derive from it the carrier, the freight type, the item volume, and a discount given
 * either as a percentage or as an amount. Nullable ids stay null when the source order lacks that
 * link, while ClienteID is always set.
 */
using BlingImportador.DTOs.old;
using BlingImportador.Helpers;
using BlingImportador.DTOs;

namespace BlingImportador.Models
{
    public class Pedido : IEntidade<Pedido, DTOs.Pedido.PedidoCompletoItemResponse>
    {
        public double ID { get; set; }
        public DateTime? Emissao { get; set; }
        public double Numero { get; set; }
        public double ClienteID { get; set; }
        public double? VendedorID { get; set; }
        public double? NotaID { get; set; }
        public double? SituacaoID { get; set; }
        public List<PedidoItem> Itens { get; set; } = [];
        public string TipoFrete { get; set; } = string.Empty;
        public string Transportadora { get; set; } = string.Empty;
        public double[] FormasDePagamentoID { get; set; } = [];

        public static Pedido? GetFromPedidoResponse(PedidoResponseOld pedidoResponse)
        {
            return null;
        }

        /// <summary>
        /// A Correios service name takes precedence over a carrier name. No transport block gives
        /// "Retirada", and a block naming neither gives "Não informado".
        /// </summary>
        private static string GetTransportadora(PedidoResponseOld pedidoResponse)
        {
            if (pedidoResponse.Transporte is null)
            {
                return "Retirada";
            }
            if (!string.IsNullOrEmpty(pedidoResponse.Transporte.Servico_Correios))
            {
                return pedidoResponse.Transporte.Servico_Correios;
            }

            if (!string.IsNullOrEmpty(pedidoResponse.Transporte.Transportadora))
            {
                return pedidoResponse.Transporte.Transportadora;
            }
            return "Não informado";
        }

        /// <summary>
        /// A Correios service always counts as "FOB". A carrier counts as "FOB" only when
        /// Tipo_Frete is "D" and as "CIF" for any other code. Everything else, including a missing
        /// block, is "Indefinido".
        /// </summary>
        private static string GetTipoFrete(PedidoResponseOld pedidoResponse)
        {
            if (pedidoResponse.Transporte is null)
            {
                return "Indefinido";
            }

            if (!string.IsNullOrEmpty(pedidoResponse.Transporte.Servico_Correios))
            {
                return "FOB";
            }

            if (!string.IsNullOrEmpty(pedidoResponse.Transporte.Transportadora))
            {
                if (pedidoResponse.Transporte.Tipo_Frete == "D")
                    return "FOB";
                else
                    return "CIF";
            }
            return "Indefinido";
        }

        /// <summary>
        /// Returns 0 when any of the three dimensions is empty; otherwise it multiplies them after
        /// parsing each with GetDouble.
        /// </summary>
        private static double GetVolume(DTOs.old.PedidoItem item)
        {
            if (string.IsNullOrEmpty(item.Item.Altura) || string.IsNullOrEmpty(item.Item.Largura) || string.IsNullOrEmpty(item.Item.Profundidade))
                return 0;
            else
                return item.Item.Altura.GetDouble() * item.Item.Largura.GetDouble() * item.Item.Profundidade.GetDouble();
        }

        /// <summary>
        /// Applies only to a "%" discount: "15%" becomes 15, then 0.15. Any other value returns 0,
        /// so this and GetValorDesconto never both return non-zero.
        /// </summary>
        private static float GetPercentualDesconto(PedidoResponseOld pedidoResponse)
        {
            if (string.IsNullOrEmpty(pedidoResponse.Desconto)) return 0;
            if (!pedidoResponse.Desconto.Contains('%')) return 0;

            return (Convert.ToSingle(pedidoResponse.Desconto
                .Replace("%", ""))) / 100f;
        }

        /// <summary>
        /// Returns the absolute discount only when no "%" is present, so "12.5" is read as an
        /// amount and "10%" is left to GetPercentualDesconto.
        /// </summary>
        private static decimal GetValorDesconto(PedidoResponseOld pedidoResponse)
        {
            if (string.IsNullOrEmpty(pedidoResponse.Desconto))
            {
                return decimal.Zero;
            }

            if (pedidoResponse.Desconto.Contains('%'))
            {
                return decimal.Zero;
            }

            return Convert.ToDecimal(pedidoResponse.Desconto);
        }
    }
}
