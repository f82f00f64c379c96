/*
 * Writes a semicolon-separated text file with one line per order item, built from the lookup
 * dictionaries in ArquivoSaidaDados. CriaArquivoCSV walks the orders, skips those whose situation
 * is not selected or that have no issue date, and resolves the customer, seller, invoice, product
 * and payment names for each. Static helpers then derive weight, product label, address, phone,
 * document parts and customer type. Text fields pass through Ajusta, and each line has its
 * newlines flattened before being appended. The whole buffer is written to disk in a single call
 * at the end.
 */
using BlingImportador.Config;
using BlingImportador.Helpers;
using BlingImportador.Models;
using Bling.Core.Models;
using Bling.Core;
using Salescope.Helpers;
using System.Text;
using static System.Net.Mime.MediaTypeNames;
using System.Text.RegularExpressions;
using Serilog;
using Bling.Core.Services.Situacao;

namespace BlingImportador.Services.ArquivoSaida
{
    public partial class ArquivoSaida
    {
        /// <summary>
        /// Logger given to the constructor; CriaArquivoSeNaoExistir and the helpers do not use it,
        /// only CriaArquivoCSV's missing-date warning does.
        /// </summary>
        private ILogger _log;
        public ArquivoSaida(ILogger log)
        {
            _log = log;
        }
        public async Task CriaArquivoCSV(
            string caminhoArquivo
            , string nomeFilial
            , eTipoImportacaoVenda tipoImportacaoVenda
            , eTipoPeso tipoPeso
            , double[] situacoesSelecionadas
            , ArquivoSaidaDados dados)
        {
            // Maps each payment ID to its name, using "Não encontrada" for unknown IDs, then
            // collapses duplicates. IDs [1, 2] that both map to the same name give that name,
            // while two different names give "Múltiplas formas de pagamento".
            string GetFormaDePagamento(double[] formasDePagamentoIDs)
            {
                string lerFormaDePagamento(double formaDePagamentoID)
                {
                    dados.FormasPagamento.TryGetValue(formaDePagamentoID, out var formaPagamento);
                    return formaPagamento?.Nome ?? "Não encontrada";
                }
                var formasDePagamento = formasDePagamentoIDs
                    .Select(formaDePagamentoID => lerFormaDePagamento(formaDePagamentoID))
                    .Distinct();
                // Count() == 1 is needed for First(); an empty ID array gives a count of 0 and so
                // also returns the multiple-payments label.
                return (formasDePagamento.Count() == 1) ? formasDePagamento.First() : "Múltiplas formas de pagamento";
            }
            CriaArquivoSeNaoExistir(caminhoArquivo);
            var stringBuilder = new StringBuilder();
            // Entries are read by position with ElementAt, so the order of lines follows the
            // dictionary's enumeration order.
            for (int i = 0; i < dados.Pedidos.Count; i++)
            {
                Models.Pedido pedido = dados.Pedidos.ElementAt(i).Value;
                // Orders with no situation, or one outside the selected list, produce no lines at
                // all.
                if (pedido.SituacaoID is null || !situacoesSelecionadas.Contains(pedido.SituacaoID.Value))
                {
                    Serilog.Log.Debug($"Pedido {pedido.Numero} não incluído, pois não está em uma situação selecionada");
                    continue;
                }
                NF nf = null;
                // An invoice is used only in PedidoENota mode and only when the order has a note
                // ID that is found in dados.NFs; otherwise nf stays null and the order's own data
                // is used.
                if (tipoImportacaoVenda == eTipoImportacaoVenda.PedidoENota && pedido.NotaID.HasValue)
                    dados.NFs.TryGetValue(pedido.NotaID.Value, out nf);
                // With an invoice number 123 and series 1, the order column becomes "123-1";
                // without one, it is the order number.
                string pedidoNumero = nf != null ? $"{nf.Numero}-{nf.Serie}" : pedido.Numero.ToString();
                Cliente cliente = null;
                dados.Clientes.TryGetValue(pedido.ClienteID, out cliente);
                (string first, string second) = GetPartesCNPJ(cliente);
                string tipoCliente = GetTipoClienteFromCnpj(cliente);
                // The seller is null when the ID is null, zero or missing from the dictionary, and
                // the column then becomes an empty string.
                Models.Vendedor vendedor = (pedido.VendedorID is not null && pedido.VendedorID != 0 && dados.Vendedores.ContainsKey(pedido.VendedorID.Value))
                        ? dados.Vendedores[pedido.VendedorID.Value]
                        : null;
                string statusPedido = pedido.NotaID == null ? "Pedido em aberto" : "Nota emitida";
                var situacao = pedido.SituacaoID != null ? dados.Situacoes[pedido.SituacaoID.Value].Nome : "Indefinida";
                string telefone = GetTelefone(cliente);
                string tipoPagamento = GetFormaDePagamento(pedido.FormasDePagamentoID);
                // The invoice date takes priority over the order date, so day, month and year
                // reflect the invoice when one was found.
                DateTime? emissao = nf is null ? pedido.Emissao : nf.Emissao;
                if (!emissao.HasValue)
                {
                    _log.Warning($"Pedido {pedidoNumero} não possui data de emissão");
                    // Skips every item of this order, so a missing date drops the whole order from
                    // the file.
                    continue;
                }
                foreach (PedidoItem item in pedido.Itens)
                {
                    dados.Produtos.TryGetValue(item.ProdutoID, out Produto produto);
                    string nomeProduto = GetNomeProduto(produto, item);
                    LinhaArquivo linhaArquivo = new()
                    {
                        Pedido = pedidoNumero,
                        Filial = nomeFilial,
                        Estado = cliente?.Estado ?? "ND",
                        Cidade = cliente?.Cidade ?? "ND",
                        StatusPedido = statusPedido,
                        SituacaoPedido = situacao,
                        Representante = vendedor?.Nome ?? string.Empty,
                        Marca = produto?.Marca ?? "",
                        Grupo = produto?.Grupo ?? "",
                        Produto = nomeProduto,
                        Cliente = cliente?.Nome ?? $"Não encontrado",
                        Dia = emissao.Value.Day,
                        Mes = emissao.Value.Month,
                        Ano = emissao.Value.Year,
                        Valor = item.ValorTotal,
                        Rentabilidade = item.Rentabilidade,
                        Quantidade = item.Quantidade,
                        Quilos = GetPeso(produto, tipoPeso) * item.Quantidade,
                        Metros = item.Volume,
                        CnpjInicio = first,
                        CnpjFim = second,
                        Endereco = GetEndereco(cliente),
                        CEP = cliente?.CEP ?? "",
                        Telefone = telefone,
                        Email = cliente?.Email ?? "",
                        Frete = item.Frete,
                        Transportadora = pedido.Transportadora,
                        TipoFrete = pedido.TipoFrete,
                        TipoPagamento = tipoPagamento,
                        TipoCliente = tipoCliente,
                        CodigoProduto = produto?.Codigo ?? "",
                        Desconto = item.Desconto,
                        Comissao = item.Comissao,
                    };
                    string separator = ";";
                    // The column order here defines the file layout. Text columns go through
                    // Ajusta so that a semicolon inside a value cannot create an extra column.
                    string linha = String.Join(separator, [
                        Ajusta(linhaArquivo.Pedido, 50)
                        , Ajusta(linhaArquivo.Filial, 50)
                        , Ajusta(linhaArquivo.Estado, 2)
                        , Ajusta(linhaArquivo.Cidade, 50)
                        , Ajusta(linhaArquivo.StatusPedido, 50)
                        , Ajusta(linhaArquivo.Representante, 50)
                        , Ajusta(linhaArquivo.Marca, 50)
                        , Ajusta(linhaArquivo.Grupo, 50)
                        , Ajusta(linhaArquivo.Produto, 50)
                        , Ajusta(linhaArquivo.Cliente, 50)
                        , linhaArquivo.Dia.ToString()
                        , linhaArquivo.Mes.ToString()
                        , linhaArquivo.Ano.ToString()
                        , linhaArquivo.Valor.ToString("0.##")
                        , linhaArquivo.Rentabilidade.ToString("0.##")
                        , linhaArquivo.Quantidade.ToString("0.##")
                        , linhaArquivo.Quilos.ToString("0.####")
                        , linhaArquivo.Metros.ToString("0.####")
                        , linhaArquivo.CnpjInicio
                        , linhaArquivo.CnpjFim.Left(4)
                        , Ajusta(linhaArquivo.Endereco, 150)
                        , Ajusta(linhaArquivo.CEP, 9)
                        , Ajusta(linhaArquivo.Telefone, 100)
                        , Ajusta(linhaArquivo.Email, 100)
                        , linhaArquivo.Frete.ToString("0.##")
                        , Ajusta(linhaArquivo.Transportadora, 50)
                        , linhaArquivo.TipoFrete
                        , linhaArquivo.TipoPagamento
                        , Ajusta(linhaArquivo.TipoCliente, 50)
                        , Ajusta(linhaArquivo.CodigoProduto, 50)
                        , linhaArquivo.Desconto.ToString("0.##")
                        , linhaArquivo.Comissao.ToString("0.##")
                        ]);
                    // Newlines inside values are turned into spaces so that each item stays on a
                    // single physical line.
                    stringBuilder.AppendLine(linha.Replace("\n", " "));
                }
            }
            // Replaces any existing content with the whole buffer, using the encoding from Params.
            await File.WriteAllTextAsync(caminhoArquivo, stringBuilder.ToString(), Params.Encoding);
        }

        /// <summary>
        /// Returns 0 for an unknown product, so its weight column is 0. Any eTipoPeso other than
        /// Liquido or Bruto throws.
        /// </summary>
        private static double GetPeso(
            Produto produto
            , eTipoPeso tipoPeso)
        {
            if (produto is null)
                return 0;
            return tipoPeso switch
            {
                //KG LIQUIDO
                eTipoPeso.Liquido => produto.PesoLiquido,
                //KG BRUTO
                eTipoPeso.Bruto => produto.PesoBruto,
                _ => throw new NotImplementedException("Tipo de peso não implementado"),
            };
        }
        /// <summary>
        /// Falls back to the item description when the product or its name is missing, and to
        /// "Produto sem nome" when that is also blank. A name "Parafuso" with code "P10" gives
        /// "Parafuso - P10".
        /// </summary>
        private static string GetNomeProduto(
            Produto produto, PedidoItem item)
        {
            if (produto is null || string.IsNullOrWhiteSpace(produto.Nome))
            {
                if (string.IsNullOrWhiteSpace(item.Descricao))
                    return "Produto sem nome";
                return item.Descricao;
            }
            if (string.IsNullOrWhiteSpace(produto.Codigo))
                return produto.Nome;
            return produto.Nome + " - " + produto.Codigo;
        }
        private string Ajusta(string valor, int tamanhoMaximo)
        {
            // Cuts the value with Left, then replaces semicolons with commas because the semicolon
            // is the column separator.
            return valor.Left(tamanhoMaximo).Replace(";", ",");
        }
        private string GetEndereco(
            Cliente cliente)
        {
            if (cliente is null)
                return "";
            string[] parts = [
                cliente.Endereco, cliente.Bairro, cliente.Numero
            ];
            // Keeps the order street, district, number and drops null or empty parts, so the
            // result has no dangling ", ".
            return string.Join(", ", parts.Where(x => !string.IsNullOrEmpty(x)));
        }
        /// <summary>
        /// Splits a formatted company document into its first 8 digits and the next 4.
        /// "12.345.678/0001-90" is cleaned to "12345678000190" and gives ("12345678", "0001").
        /// </summary>
        private static (string, string) GetPartesCNPJ(Cliente cliente)
        {
            string GetCnpj(Cliente n)
            {
                if (n == null) return "Não encontrado";
                // A customer without a document is identified by "cod" plus its number, which the
                // caller returns whole with an empty second part.
                if (string.IsNullOrEmpty(n.Cnpj)) return "cod" + n.Numero;
                return n.Cnpj;
            }
            if (cliente == null)
                return ("00000000", "");
            string cnpj = GetCnpj(cliente);
            if (cnpj.StartsWith("cod")) return (cnpj, "");

            string cnpjLimpo = cnpj.Replace(".", "").Replace("/", "").Replace("-", "");

            // Shorter documents, such as 11-digit personal numbers, come back cleaned but unsplit.
            if (cnpjLimpo.Length < 14)
                return (cnpjLimpo, "");

            return (cnpjLimpo[..8], cnpjLimpo.Substring(8, 4));
        }
        /// <summary>
        /// Decides the customer type only from the document's formatted shape. Unformatted digits
        /// match neither pattern and give "Indefinido".
        /// </summary>
        private static string GetTipoClienteFromCnpj(Cliente cliente)
        {
            string documento = cliente?.Cnpj ?? "";
            if (string.IsNullOrEmpty(documento))
                return "Indefinido";
            if (EhCNPJ().IsMatch(documento))
                return "Pessoa Jurídica";
            if (EhCPF().IsMatch(documento))
                return "Pessoa Física";
            return "Indefinido";
        }
        /// <summary>
        /// Creates an empty file only if none exists, and disposes the stream at once so the later
        /// write can open the path.
        /// </summary>
        private void CriaArquivoSeNaoExistir(string caminhoArquivo)
        {
            if (!File.Exists(caminhoArquivo))
                using (File.Create(caminhoArquivo)) { }
        }
        [GeneratedRegex(@"(^(\d{2}.\d{3}.\d{3}/\d{4}-\d{2})$)")]
        private static partial Regex EhCNPJ();
        [GeneratedRegex(@"(^(\d{3}.\d{3}.\d{3}-\d{2})$)")]
        private static partial Regex EhCPF();
        internal static string GetTelefone(Cliente cliente)
        {
            if (cliente == null)
                return "";
            var parts = new string[]
            {
                cliente.Telefone,
                cliente.Celular
            };
            // Phone and mobile are joined with "; ". Ajusta later turns that separator into ", "
            // in the file, so the column count is kept.
            return string.Join("; ", parts.Where(x => !string.IsNullOrWhiteSpace(x)));
        }
    }
}
