/*
 * The importer's rules: order conversion, CSV lines, API paging and errors, the cache.
 */
using System.Globalization;
using System.Text;
using Bling.Core;
using Bling.Core.Config;
using Bling.Core.Models;
using BlingImportador.DTOs.Pedido;
using BlingImportador.Helpers;
using BlingImportador.Mappers;
using BlingImportador.Models;
using BlingImportador.Repositories.old;
using BlingImportador.Services;
using BlingImportador.Services.ArquivoSaida;
using BlingImportador.Services.EntidadeService;
using BlingImportador.Services.EntidadeService.Api;
using BlingImportador.Services.EntidadeService.Cache;
using Serilog.Core;
using Xunit;
using PedidoItem = BlingImportador.DTOs.Pedido.PedidoItem;
using Situacao = Bling.Core.Services.Situacao.Situacao;

namespace BlingIntegracao.Tests;

/// <summary>
/// Checks the importer's building blocks one by one. DtoPedidoConverter turns an API order into a
/// Pedido; ArquivoSaida and the obsolete generator write semicolon-separated Latin-1 lines; string
/// extensions parse numbers; ClienteApi pages and retries. Further checks cover the error messages
/// of the payment-method service and the old order repository, and the file cache's rules for its
/// CNPJ argument and for an empty folder. Only ApiTests joins the "API" collection to use the
/// running local API and its token; the other classes run without it.
/// </summary>
public class DtoPedidoConverterTests
{
    /// <summary>
    /// Every item gets a product with id 1, because conversion rejects an item without a product.
    /// </summary>
    static PedidoItem Item(double valor, double quantidade, double desconto = 0) =>
        new() { valor = valor, quantidade = quantidade, desconto = desconto, produto = new PedidoProduto { id = 1 } };

    [Fact]
    public void Convert_RateiaFretePelaParticipacao_EJuntaFormasDePagamento()
    {
        // Freight 20 is split by each item's share of totalProdutos 200. For 25×6=150 the share is
        // 20×150/200=15, and for 50×1=50 it is 5. The payment forms 5, 5, none and 7 reduce to [5,
        // 7]: the duplicate and the installment without a form drop out. fretePorConta 1 maps to
        // "FOB".
        var pedido = new DtoPedidoConverter().Convert(new PedidoCompletoItemResponse
        {
            id = 1, numero = 10, data = "2026-03-15", totalProdutos = 200,
            contato = new PedidoContato { id = 2 },
            transporte = new Transporte { frete = 20, fretePorConta = 1 },
            itens = [Item(25, 6), Item(50, 1)],
            parcelas = [new() { formaPagamento = new() { id = 5 } }, new() { formaPagamento = new() { id = 5 } }, new(), new() { formaPagamento = new() { id = 7 } }]
        });

        Assert.Equal([15m, 5m], pedido.Itens.Select(i => i.Frete));
        Assert.Equal([5d, 7d], pedido.FormasDePagamentoID);
        Assert.Equal(("FOB", new DateTime(2026, 3, 15)), (pedido.TipoFrete, pedido.Emissao));
    }

    [Fact]
    public void Convert_SemTotalProdutosESemData_FreteZeroEEmissaoNula()
    {
        // With totalProdutos 0 the expected freight is 0 rather than a share, and the date
        // "0000-00-00" must give a null Emissao.
        var pedido = new DtoPedidoConverter().Convert(new PedidoCompletoItemResponse
        {
            data = "0000-00-00", totalProdutos = 0, contato = new PedidoContato { id = 2 },
            transporte = new Transporte { frete = 20 }, itens = [Item(25, 1)]
        });

        Assert.Equal(0m, pedido.Itens.Single().Frete);
        Assert.Null(pedido.Emissao);
    }

    [Fact]
    public void Convert_SemClienteOuSemProdutoNoItem_Lanca()
    {
        var conversor = new DtoPedidoConverter();
        // The first order has no contato. The second has a contato but an item without a produto.
        // Both must throw.
        Assert.Throws<Exception>(() => conversor.Convert(new PedidoCompletoItemResponse { data = "2026-03-15" }));
        Assert.Throws<Exception>(() => conversor.Convert(new PedidoCompletoItemResponse
        {
            data = "2026-03-15", contato = new PedidoContato { id = 2 }, itens = [new PedidoItem { valor = 1, quantidade = 1 }]
        }));
    }

    [Fact]
    public void GetVlrDesconto_ReconstroiODescontoDoPercentual()
    {
        // For 90 after a 10% discount the original price was 100, so the discount is 10. The test
        // also pins 100% to the value itself and 0% to zero.
        Assert.Equal(10m, DtoPedidoConverter.GetVlrDesconto(90m, 10));
        Assert.Equal(90m, DtoPedidoConverter.GetVlrDesconto(90m, 100));
        Assert.Equal(0m, DtoPedidoConverter.GetVlrDesconto(90m, 0));
    }

    [Fact]
    public void GetTipoFrete_MapeiaOsCodigos()
    {
        // Codes 0 to 4 map to the five named kinds, and code 9 gives "Indefinido".
        Assert.Equal(["CIF", "FOB", "Terceiro", "Remetente", "Destinatário", "Indefinido"], new[] { 0, 1, 2, 3, 4, 9 }.Select(DtoPedidoConverter.GetTipoFrete));
    }
}

public class ArquivoSaidaTests
{
    /// <summary>
    /// Each order has one item: product 100, quantity 2, total 10.
    /// </summary>
    static Pedido Pedido(double id, double situacao, double cliente, double[] formas, DateTime? emissao) => new()
    {
        ID = id, Numero = id, SituacaoID = situacao, ClienteID = cliente, FormasDePagamentoID = formas, Emissao = emissao,
        Itens = [new BlingImportador.Models.PedidoItem { ProdutoID = 100, Quantidade = 2, ValorTotal = 10 }]
    };

    /// <summary>
    /// Only status 9 is selected. Orders 1 to 3 have status 9 and a date, order 4 has status 12,
    /// and order 5 has no Emissao. The clients carry a CNPJ, a CPF and only a Numero, which
    /// exercises the three document cases.
    /// </summary>
    static async Task<List<string[]>> GeraCsv(eTipoPeso tipoPeso)
    {
        string arquivo = Path.Combine(Directory.CreateTempSubdirectory().FullName, "saida.csv");
        var data = new DateTime(2026, 3, 15);
        await new ArquivoSaida(Logger.None).CriaArquivoCSV(arquivo, "Matriz", eTipoImportacaoVenda.ApenasPedido, tipoPeso, [9], new ArquivoSaidaDados
        {
            FormasPagamento = new() { [1] = new FormaPagamento { ID = 1, Nome = "Boleto" }, [2] = new FormaPagamento { ID = 2, Nome = "Pix" } },
            Situacoes = new() { [9] = new Situacao { ID = 9, Nome = "Atendido" }, [12] = new Situacao { ID = 12, Nome = "Cancelado" } },
            Clientes = new()
            {
                [10] = new Cliente { ID = 10, Cnpj = "12.345.678/0001-90" },
                [11] = new Cliente { ID = 11, Cnpj = "123.456.789-09" },
                [12] = new Cliente { ID = 12, Numero = "55" },
            },
            Produtos = new() { [100] = new Produto { ID = 100, Nome = "Café", PesoLiquido = 2, PesoBruto = 3 } },
            Pedidos = new()
            {
                [1] = Pedido(1, 9, 10, [1], data),
                [2] = Pedido(2, 9, 11, [1, 2], data),
                [3] = Pedido(3, 9, 12, [2], data),
                [4] = Pedido(4, 12, 10, [1], data),
                [5] = Pedido(5, 9, 10, [1], null),
            },
            Vendedores = [],
            NFs = []
        });
        return File.ReadAllLines(arquivo, Encoding.Latin1).Select(l => l.Split(';')).ToList();
    }

    [Fact]
    public async Task CriaArquivoCSV_FiltraSituacaoEData_ESeparaDocumentoETipoDeCliente()
    {
        var linhas = await GeraCsv(eTipoPeso.Bruto);

        // Order 4 is dropped for its unselected status and order 5 for its missing date.
        Assert.Equal(["1", "2", "3"], linhas.Select(l => l[0]));
        // A CNPJ splits into eight root digits and the four-digit branch. A CPF keeps all eleven
        // digits and has no branch. A client without a document gets "cod" plus its Numero and
        // "Indefinido". Two payment forms become "Múltiplas formas de pagamento".
        Assert.Equal(["12345678", "0001", "Pessoa Jurídica", "Boleto"], [linhas[0][18], linhas[0][19], linhas[0][28], linhas[0][27]]);
        Assert.Equal(["12345678909", "", "Pessoa Física", "Múltiplas formas de pagamento"], [linhas[1][18], linhas[1][19], linhas[1][28], linhas[1][27]]);
        Assert.Equal(["cod55", "", "Indefinido", "Pix"], [linhas[2][18], linhas[2][19], linhas[2][28], linhas[2][27]]);
        // The weight is quantity × weight per unit: 2 × PesoBruto 3 = 6 here, and 2 × PesoLiquido
        // 2 = 4 in the next test.
        Assert.Equal("6", linhas[0][16]);
    }

    [Fact]
    public async Task CriaArquivoCSV_PesoLiquido_UsaOPesoLiquidoDoProduto()
    {
        Assert.Equal("4", (await GeraCsv(eTipoPeso.Liquido))[0][16]);
    }
}

#pragma warning disable CS0612 // the obsolete generator and repository
/// <summary>
/// Checks the obsolete generator's line layout, number formatting and status skipping.
/// </summary>
public class ArquivoSaidaGeneratorOldTests
{
    [Fact]
    public void CriarArquivoCSV_SemLinhaEmBranco_CpfInteiro_NumerosComVirgula_EPulaSituacaoInvalida()
    {
        // Setting the invariant culture shows that the comma decimals expected below come from the
        // generator itself, not from the machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string arquivo = Path.Combine(Directory.CreateTempSubdirectory().FullName, "saida.csv");
        Pedido Pedido(double numero, double situacao) => new()
        {
            ID = numero, Numero = numero, SituacaoID = situacao, ClienteID = 11,
            Itens = [new BlingImportador.Models.PedidoItem { ProdutoID = 100, Quantidade = 1, ValorTotal = 10, Rentabilidade = 1.5m, Frete = 12.5m }]
        };
        var gerador = new ArquivoSaidaGeneratorOld(Logger.None,
            new() { [100] = new Produto { ID = 100, Nome = "Café" } },
            new() { [11] = new Cliente { ID = 11, Cnpj = "123.456.789-09", Telefone = "1111", Celular = null! } },
            [], eTipoImportacaoVenda.ApenasPedido);

        // The order with status 5 is skipped, leaving orders 1 and 3. Rentabilidade 1.5 must print
        // as "1,5", freight as "12,50", the CPF as bare digits, and the phone as "1111" even
        // though Celular is null.
        gerador.CriarArquivoCSV("Matriz", arquivo, [Pedido(1, 9), Pedido(2, 5), Pedido(3, 6)]);

        var linhas = File.ReadAllLines(arquivo, Encoding.Latin1).Select(l => l.Split(';')).ToList();
        Assert.Equal(["1", "3"], linhas.Select(l => l[0]));
        Assert.Equal(["1,5", "12345678909", "1111", "12,50"], [linhas[0][11], linhas[0][15], linhas[0][19], linhas[0][21]]);
    }
}

public class StringExtensionsTests
{
    [Fact]
    public void GetDouble_LeOPontoComoDecimalEmQualquerCultura()
    {
        // Under the invariant culture the dot must still read as the decimal separator for all
        // three types.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal((1.5, 1.5m, 1.5f), ("1.5".GetDouble(), "1.5".GetDecimal(), "1.5".GetFloat()));
    }
}

/// <summary>
/// Runs ClienteApi, FormaPagamentoService and PedidoRepositoryOld against the local API, using the
/// fixture's signed-in token.
/// </summary>
[Collection("API")]
public class ApiTests(StandIn standIn)
{
    /// <summary>
    /// The contacts endpoint, with page URLs chosen by the test.
    /// </summary>
    class ClienteApiTeste(string apiKey, Func<int, string> url) : ClienteApi(apiKey, Params.API_URL_BASE, null, null)
    {
        /// <summary>
        /// Counts GetAllUrl calls, one per page request, so a retried page counts twice.
        /// </summary>
        public int Chamadas;
        public override string GetAllUrl(int pagina) { Chamadas++; return url(pagina); }
    }

    [Fact]
    public async Task GetAll_RepeteAPaginaQueFalha_EParaNaPaginaVazia()
    {
        ClienteApiTeste api = null!;
        // The lambda reads api when it is called, after the assignment. Call 1 hits an unknown
        // route and fails. Call 2 repeats page 1 and returns both contacts. Call 3 finds the next
        // page empty and stops, giving 3 calls in total.
        api = new ClienteApiTeste(standIn.Tokens.AccessToken, pagina =>
            Params.API_URL_BASE + (api.Chamadas == 1 ? "rota-inexistente" : $"contatos?pagina={pagina}"));

        var clientes = await api.GetAll();

        Assert.Equal([2001d, 2002d], clientes.Select(c => c.id));
        Assert.Equal(3, api.Chamadas);
    }

    [Fact]
    public async Task GetAll_NaQuintaFalha_Lanca()
    {
        // Every page request fails, so GetAll must give up on the fifth attempt with "Erro ao
        // importar".
        var api = new ClienteApiTeste(standIn.Tokens.AccessToken, _ => Params.API_URL_BASE + "rota-inexistente");

        var erro = await Assert.ThrowsAsync<Exception>(api.GetAll);

        Assert.Equal(("Erro ao importar", 5), (erro.Message, api.Chamadas));
    }

    [Fact]
    public async Task Get_ComIdZero_Lanca()
    {
        // An id of zero must be refused with "ID obrigatório".
        var erro = await Assert.ThrowsAsync<Exception>(() => new ClienteApi(standIn.Tokens.AccessToken, Params.API_URL_BASE, null, null).Get(0));
        Assert.Equal("ID obrigatório", erro.Message);
    }

    [Fact]
    public async Task FormaPagamentoService_ComTokenInvalido_Lanca()
    {
        // An invalid token must give its own message. The plain HttpRequestException that follows
        // is expected for other error statuses.
        var erro = await Assert.ThrowsAsync<Exception>(() => new FormaPagamentoService().GetAllFromApi("token-invalido", Params.API_URL_BASE));
        Assert.Equal("API Key inválida", erro.Message);
        // Any other error status (here the JSON 404 of an unknown route) fails too.
        await Assert.ThrowsAsync<HttpRequestException>(() => new FormaPagamentoService().GetAllFromApi(standIn.Tokens.AccessToken, Params.API_URL_BASE + "rota-inexistente/"));
    }

    [Fact]
    public async Task PedidoRepositoryOld_StatusDeErroPersistente_DesisteNaQuintaTentativa()
    {
        // Task.Run keeps the call off the test thread, and WaitAsync bounds it at 60 seconds. A
        // timeout throws TimeoutException, which fails ThrowsAsync<Exception>.
        var busca = Task.Run(() => new PedidoRepositoryOld(Params.API_URL_BASE, "chave-invalida").GetAll(DateTime.Today, []));
        var erro = await Assert.ThrowsAsync<Exception>(() => busca.WaitAsync(TimeSpan.FromSeconds(60)));
        Assert.StartsWith("Não foi possível acessar a API de pedidos", erro.Message);
    }
}

public class CacheTests
{
    [Fact]
    public async Task Cache_RecusaCnpjEmBranco_EArquivoAusenteEVazio()
    {
        // A CNPJ of only whitespace must be refused at construction.
        Assert.Throws<ArgumentException>(() => new ClienteCache(" "));

        using var pasta = new PastaTemporaria();
        // In a fresh folder with no cache file, GetAll must return an empty list.
        Assert.Empty(await new ClienteCache("11.222.333/0001-44").GetAll());
    }
}
