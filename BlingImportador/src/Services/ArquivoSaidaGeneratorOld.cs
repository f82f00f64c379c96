/*
 * Turns a list of orders into a semicolon-separated CSV for Salescope, with one line per order
 * item. It looks products, clients and sellers up in dictionaries keyed by numeric ID that the
 * constructor receives. CriarArquivoCSV sends each order through ExtrairRegistroFormatoSalescope,
 * which works out the order code, status, address, CNPJ/CPF parts and client type, then joins the
 * item fields. Orders that yield an empty string are left out of the file. An error inside one
 * order is logged and only drops that order, while an error writing the file is logged and
 * rethrown.
 */
using BlingImportador.Config;
using BlingImportador.Helpers;
using BlingImportador.Models;
using Bling.Core;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Salescope.Helpers;

namespace BlingImportador.Services
{
    [Obsolete]
    public partial class ArquivoSaidaGeneratorOld
    {
        #region [ Propriedades ]
        private ILogger _log;
        /// <summary>
        /// Keyed by the double IDs carried on Pedido and PedidoItem. Lookups use the indexer, so a
        /// missing key throws, and the per-order catch turns that into a skipped order.
        /// </summary>
        private readonly Dictionary<double, Produto> _produtos;
        private readonly Dictionary<double, Cliente> _clientes;
        private readonly Dictionary<double, Vendedor> _vendedores;
        /// <summary>
        /// Decides whether an order that already has a note keeps its number in the code column.
        /// </summary>
        private readonly eTipoImportacaoVenda _tipoImportacaoVenda;
        #endregion
        #region [ Construtores ]
        public ArquivoSaidaGeneratorOld(
            ILogger log,
            Dictionary<double, Produto> produtos,
            Dictionary<double, Cliente> clientes,
            Dictionary<double, Vendedor> vendedores,
            eTipoImportacaoVenda tipoImportacaoVenda)
        {
            // Every dependency is required up front, so the lookups in the record builder never
            // run against a null dictionary or logger.
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _produtos = produtos ?? throw new ArgumentNullException(nameof(produtos));
            _clientes = clientes ?? throw new ArgumentNullException(nameof(clientes));
            _vendedores = vendedores ?? throw new ArgumentNullException(nameof(vendedores));
            _tipoImportacaoVenda = tipoImportacaoVenda;
        }
        #endregion
        #region [ Métodos ]
        public void CriarArquivoCSV(
            string nomeFilial,
            string caminhoArquivoCSV,
            List<Pedido> pedidos)
        {
            try
            {
                Log.Debug("[Criar arquivo CSV]: Iniciando...");

                if (pedidos == null)
                    throw new ArgumentNullException(nameof(pedidos));

                // The query is lazy, so File.WriteAllLines drives it and each order is turned into
                // text only as the file is written.
                var registrosCsv = pedidos.Select(pedido =>
                    ExtrairRegistroFormatoSalescope(nomeFilial, pedido)
                ).Where(registro =>
                    !string.IsNullOrWhiteSpace(registro)
                );
                // File.WriteAllLines creates the file or overwrites it, using the encoding that
                // Params supplies.
                File.WriteAllLines(caminhoArquivoCSV, registrosCsv, Params.Encoding);

                Log.Debug("[Criar arquivo CSV]: Arquivo criado em '" + caminhoArquivoCSV + "'");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "[Criar arquivo CSV]: Erro");
                throw;
            }
        }

        private string ExtrairRegistroFormatoSalescope(string nomeFilial, Pedido pedido)
        {
            try
            {
                CultureInfo cultureInfoBrasil = CultureInfo.GetCultureInfo("pt-BR");

                // An order without items gives an empty string, which the filter in
                // CriarArquivoCSV removes.
                if (pedido.Itens.Count == 0)
                    return "";

                if (EhSituacaoInvalida())
                    return "";

                // A client ID missing from the dictionary throws here, and the catch below drops
                // the whole order.
                var cliente = _clientes[pedido.ClienteID];

                // A VendedorID of null or 0 means no seller, so the seller column is written
                // empty.
                var vendedor = (pedido.VendedorID ?? 0) == 0
                    ? null
                    : _vendedores[pedido.VendedorID.Value];

                // Example: with an import type other than PedidoENota and NotaID set, the code is
                // ""; with NotaID null, or with PedidoENota, it is pedido.Numero.
                var codigoPedido = _tipoImportacaoVenda != eTipoImportacaoVenda.PedidoENota && pedido.NotaID != null
                        ? ""
                        : pedido.Numero.ToString();
                // Status depends only on whether a note is linked: no NotaID gives "Pedido em
                // aberto", otherwise "Nota emitida".
                var situacao = pedido.NotaID == null
                        ? "Pedido em aberto"
                        : "Nota emitida";
                var data = _tipoImportacaoVenda != eTipoImportacaoVenda.PedidoENota && pedido.NotaID != null
                        ? pedido.Emissao
                        : pedido.Emissao;
                var cliEnderecoCompleto = EnderecoParaString(cliente);

                // Splits the document into the root and branch parts that fill the CNPJ_CPF and
                // CNPJ_CPF_EXT columns.
                var (cnpjcpf, cnpjcpf_ext) = GetPartesCNPJ(cliente);

                var tipoCliente = GetTipoClienteFromCnpj(cliente);
                // Phone and mobile are joined with "; ", and Ajusta later turns that separator
                // into a comma, so "1111; 2222" is written as "1111, 2222".
                var contato = string.Join("; ", new string[] { cliente.Telefone, cliente.Celular }.Where(x => !string.IsNullOrWhiteSpace(x)));
                var formaPagamento = GetFormaPagamento(pedido.FormasDePagamentoID);

                StringBuilder csvBuilder = new StringBuilder();

                foreach (var item in pedido.Itens)
                {
                    // A product ID missing from the dictionary throws, which drops the whole order
                    // and not just this item.
                    var produto = _produtos[item.ProdutoID];

                    string itemNomeEProduto = NomeProdutoParaCSV(produto, item);
                    // Column order is fixed by the output layout. Ajusta caps each text field and
                    // replaces ";" with ",", so field content can never add extra columns.
                    string registroCsv = string.Join(";",
                            Ajusta(codigoPedido, 50),
                            Ajusta(nomeFilial, 50),
                            Ajusta(cliente.Estado, 2),
                            Ajusta(cliente.Cidade ?? "", 50),
                            Ajusta(situacao, 50),
                            Ajusta(vendedor?.Nome ?? "", 50),
                            Ajusta(produto?.Marca ?? "", 50),
                            Ajusta(produto?.Grupo ?? "", 50),
                            Ajusta(itemNomeEProduto, 50),
                            Ajusta(cliente.Nome, 50),//CLIENTE: Nome de Representação do cliente.
                            item.ValorTotal.ToString("0.##", cultureInfoBrasil),//VALOR TOTAL
                            item.Rentabilidade.ToString("0.##", cultureInfoBrasil),//RENTAB.: Coluna oculta.
                            item.Quantidade.ToString("0.##", cultureInfoBrasil),//QTDE
                            "", //FATOR: Coluna oculta.
                            item.Volume.ToString("0.####", cultureInfoBrasil), //VOLS: Coluna oculta.
                            cnpjcpf,//CNPJ_CPF: CNPJ ou CPF.
                            cnpjcpf_ext.Left(4),//CNPJ_CPF_EXT: CNPJ/CPF Extensão.
                            Ajusta(cliEnderecoCompleto, 150),//ENDEREÇO: Endereço completo do cliente.
                            Ajusta(cliente.CEP, 9),
                            Ajusta(contato, 100),//CONTACTOS: Telefone e / ou Celular.
                            Ajusta(cliente.Email, 100),//EMAIL: Coluna oculta.
                            item.Frete.ToString("0.00", cultureInfoBrasil),//FRETE: Coluna oculta.
                            Ajusta(pedido.Transportadora, 50),//TRANSPORTADORA: Descrição da Transportadora. Livre ou nula.
                            Ajusta(pedido.TipoFrete, 50),//TIPO_FRETE: Livre ou nula.
                            Ajusta(formaPagamento, 50),//COND_PAG: Descrição da condição de pagamento. Se vazio, ela será preenchida de acordo com a descrição passada na coluna fatura.
                            Ajusta(tipoCliente, 50)//TIPO_CLIENTE: Descrição do tipo de cliente. Ex: CONSUMIDOR FINAL
                        ).Replace("\n", " ");

                    // AppendLine puts each item on its own line, so one order gives one block of
                    // lines.
                    csvBuilder.AppendLine(registroCsv);
                }

                // WriteAllLines ends each block with its own newline, so the last one is dropped here.
                return csvBuilder.ToString().TrimEnd('\r', '\n');
            }
            catch (Exception ex)
            {
                // The order number in the log shows which order was skipped. Returning "" makes
                // CriarArquivoCSV filter it out instead of stopping the file.
                _log.Error(ex, $"[Extrair registro Salescope]: Erro no pedido {pedido.Numero}");

                return "";
            }

            // Applies Left with the column's maximum size, then swaps semicolons for commas so the
            // value cannot break the CSV separator.
            string Ajusta(string valor, int tamanhoMaximo)
            {
                return valor.Left(tamanhoMaximo).Replace(";", ",");
            }

            bool EhSituacaoInvalida()
            {
                var situacoesInvalidas = new List<string>()
                {
                    "3", //Em digitação
                    "5", //Cancelado
                    "10", //Venda agenciada
                };

                return situacoesInvalidas.Contains(pedido.SituacaoID?.ToString());
            }

            string GetFormaPagamento(double[] formasDePagamentoIDs)
            {
                return "";
            }
        }

        /// <summary>
        /// Example: "12.345.678/0001-90" loses its punctuation to become "12345678000190", which
        /// gives ("12345678", "0001"). A CPF such as "123.456.789-09" has only 11 digits, so it
        /// comes back whole with an empty extension.
        /// </summary>
        private static (string parte1, string parte2) GetPartesCNPJ(Cliente cliente)
        {
            string cnpjCliente = GetCnpj(cliente);

            // A value made up from the client ID has no digits to split, so it is returned
            // unchanged with no extension.
            if (cnpjCliente.StartsWith("cod"))
                return (cnpjCliente, "");

            string numerosCnpj = cnpjCliente
                .Replace(".", "")
                .Replace("/", "")
                .Replace("-", "");

            // Anything shorter than 14 digits, such as a CPF, is returned whole as the first part.
            if (numerosCnpj.Length < 14)
                return (numerosCnpj, "");

            return (numerosCnpj.Substring(0, 8), numerosCnpj.Substring(8, 4));

            // A null client gives "Não encontrado", and a client without a Cnpj gives "cod"
            // followed by its ID, which keeps the column filled.
            string GetCnpj(Cliente c)
            {
                if (c == null)
                    return "Não encontrado";

                if (string.IsNullOrEmpty(c.Cnpj))
                    return $"cod{c.ID}";

                return c.Cnpj;
            }
        }

        /// <summary>
        /// Only formatted documents are classified. A digits-only value fails both patterns because
        /// they require the "/" and "-" separators, so it is reported as "Indefinido", and so is an
        /// empty one.
        /// </summary>
        private static string GetTipoClienteFromCnpj(Cliente cliente)
        {
            string cnpj = cliente?.Cnpj ?? "";
            if (string.IsNullOrEmpty(cnpj))
                return "Indefinido";

            Regex rgxCNPJ = EhCNPJ();
            if (rgxCNPJ.IsMatch(cnpj))
                return "Pessoa Jurídica";

            Regex rgxCPF = EhCPF();
            if (rgxCPF.IsMatch(cnpj))
                return "Pessoa Física";

            return "Indefinido";
        }

        /// <summary>
        /// Matches the masked CNPJ shape: two, three and three digits, then "/", four digits, "-"
        /// and two digits.
        /// </summary>
        [GeneratedRegex("(^(\\d{2}.\\d{3}.\\d{3}/\\d{4}-\\d{2})$)")]
        private static partial Regex EhCNPJ();

        /// <summary>
        /// Matches the masked CPF shape: three, three and three digits, then "-" and two digits.
        /// </summary>
        [GeneratedRegex(@"(^(\d{3}.\d{3}.\d{3}-\d{2})$)")]
        private static partial Regex EhCPF();

        /// <summary>
        /// Joins street, district and number in that order with ", ", skipping null or empty parts.
        /// For example, street "Rua A" with number "10" and no district gives "Rua A, 10".
        /// </summary>
        internal static string EnderecoParaString(Cliente cliente)
        {
            if (cliente == null)
                return "";
            string[] enderecoPartes = { cliente.Endereco, cliente.Bairro, cliente.Numero };
            return string.Join(", ", enderecoPartes.Where(x => !string.IsNullOrEmpty(x)));
        }

        /// <summary>
        /// Uses the product name, with " - " and the code appended when a code exists. Without a
        /// product or a name it falls back to the item description, and then to "Produto sem nome".
        /// </summary>
        internal static string NomeProdutoParaCSV(Produto produto, PedidoItem item)
        {
            if (produto == null || string.IsNullOrWhiteSpace(produto.Nome))
            {
                if (string.IsNullOrWhiteSpace(item.Descricao))
                    return "Produto sem nome";
                return item.Descricao;
            }

            if (string.IsNullOrWhiteSpace(produto.Codigo))
                return produto.Nome;

            return produto.Nome + " - " + produto.Codigo;
        }
        #endregion
    }
}
