/*
 * The importer's jobs, through its real entry point against the stand-in.
 */
using System.Reflection;
using System.Text;
using Bling.Core;
using Bling.Core.Services.Auth;
using BlingImportador.Services.EntidadeService.Cache;
using Xunit;
using static BlingIntegracao.Tests.StandIn;

namespace BlingIntegracao.Tests;

/// <summary>
/// Runs the importer end to end through its non-public Main against the local API. Each test writes
/// preferencias.json into a fresh temporary folder, invokes Main by reflection, and then inspects
/// vendas.csv, the cache files or the preferences that Main saved. The four cases are plain orders,
/// orders with invoices, a second run that mixes cached and fetched data, and a run whose client
/// cache cannot be parsed.
/// </summary>
[Collection("API")]
public class ImportacaoTests
{
    const string CNPJ = "11.222.333/0001-44";

    /// <summary>
    /// Stale tokens and a start date twenty days back are the values that the first test later
    /// checks were replaced and moved forward; statuses 6 and 9 are selected in addition.
    /// </summary>
    static void EscrevePreferencias(eTipoImportacaoVenda tipo) => new Preferencias
    {
        Filial = "Matriz",
        NomeEmpresa = "Empresa Teste Ltda",
        CnpjEmpresa = CNPJ,
        AccessToken = "token-antigo",
        RefreshToken = "refresh-antigo",
        ArquivoCSV = "vendas.csv",
        DataInicial = Hoje(20),
        SituacoesAdicionais = [6, 9],
        TipoImportacaoVenda = tipo
    }.Salvar();

    static async Task ExecutaImportador()
    {
        // Main is private and static, so it needs these binding flags; Invoke returns its Task,
        // which is awaited so the file writes finish before any assertion runs.
        MethodInfo main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)!;
        await (Task)main.Invoke(null, [Array.Empty<string>()])!;
    }

    /// <summary>
    /// Columns are read as Latin-1 and split on semicolons, which is the layout the indexes in the
    /// tests rely on.
    /// </summary>
    static List<string[]> LeCsv() => File.ReadAllLines("vendas.csv", Encoding.Latin1).Select(l => l.Split(';')).ToList();

    [Fact]
    public async Task ApenasPedidos_EscreveOsItensDasSituacoesSelecionadasESalvaTokensEData()
    {
        using var pasta = new PastaTemporaria();
        EscrevePreferencias(eTipoImportacaoVenda.ApenasPedido);

        await ExecutaImportador();

        var linhas = LeCsv();
        // Column 0 is the order number and column 29 the product code, so this picks the one line
        // for the coffee item of order 101.
        string[] cafe = Assert.Single(linhas, l => l[0] == "101" && l[29] == "CAF500");
        Assert.Equal(["Campinas", "Ana Souza", "Café Torrado 500g - CAF500", "Mercado Central Ltda", "100"], [cafe[3], cafe[5], cafe[8], cafe[9], cafe[13]]);
        Assert.Equal(["98765432", "0001", "10", "Boleto"], [cafe[18], cafe[19], cafe[24], cafe[27]]);
        // Order 101 must give one line per item, order 102 must appear, and order 103 must be left
        // out of the file.
        Assert.Equal(2, linhas.Count(l => l[0] == "101"));
        Assert.Contains(linhas, l => l[0] == "102");
        Assert.DoesNotContain(linhas, l => l[0] == "103");

        var preferencias = Preferencias.GetPreferencias();
        Assert.NotEqual("token-antigo", preferencias.AccessToken);
        Assert.True(await AuthService.ValidateToken(preferencias.AccessToken));
        // After a successful run the saved access token is a new, valid one, and DataInicial has
        // moved past the start date written before the run.
        Assert.True(preferencias.DataInicial > Hoje(20));
    }

    [Fact]
    public async Task PedidosENotas_UsaNumeroSerieEDataDaNota()
    {
        using var pasta = new PastaTemporaria();
        EscrevePreferencias(eTipoImportacaoVenda.PedidoENota);

        await ExecutaImportador();

        // With PedidoENota the line is keyed by the invoice's number and series, "000123-1".
        // Columns 10 to 12 carry that invoice's day, month and year, unpadded, taken from the date
        // four days back.
        string[] nota = Assert.Single(LeCsv(), l => l[0] == "000123-1");
        DateTime emissao = Hoje(4);
        Assert.Equal([emissao.Day.ToString(), emissao.Month.ToString(), emissao.Year.ToString()], nota[10..13]);
    }

    [Fact]
    public async Task SegundaExecucao_JuntaCacheEApiComPrioridadeDaApi()
    {
        using var pasta = new PastaTemporaria();
        EscrevePreferencias(eTipoImportacaoVenda.ApenasPedido);
        await ExecutaImportador();

        // The second run's window covers the last two days: the client (changed 10 days ago) comes
        // only from the cache, the product (changed yesterday) from the API as well.
        var clientes = new ClienteCache(CNPJ);
        // Cache entries are edited between the runs so the output shows where each value came
        // from: the client's edited name must survive, while the product's edited name must be
        // overwritten by the API's.
        var listaClientes = (await clientes.GetAll()).ToList();
        listaClientes.Single(c => c.ID == 2001).Nome = "Mercado do cache";
        await clientes.Update(listaClientes);
        var produtos = new ProdutoCache(CNPJ);
        var listaProdutos = (await produtos.GetAll()).ToList();
        listaProdutos.Single(p => p.ID == 4001).Nome = "Nome antigo";
        await produtos.Update(listaProdutos);
        // Removing the first run's file means the lines read afterwards come only from the second
        // run.
        File.Delete("vendas.csv");

        await ExecutaImportador();

        string[] cafe = Assert.Single(LeCsv(), l => l[0] == "101" && l[29] == "CAF500");
        Assert.Equal("Mercado do cache", cafe[9]);
        Assert.Equal("Café Torrado 500g - CAF500", cafe[8]);
    }

    [Fact]
    public async Task CacheIlegivel_PeriodoFalhaCincoVezes_NaoEscreveCsvNemAvancaData()
    {
        using var pasta = new PastaTemporaria();
        EscrevePreferencias(eTipoImportacaoVenda.ApenasPedido);
        Directory.CreateDirectory("cache/cliente-11222333000144");
        // A truncated JSON array makes the client cache unreadable; the folder name is the CNPJ
        // reduced to its digits.
        File.WriteAllText("cache/cliente-11222333000144/clientes.json", "[{\"ID\": 2001, \"Nome\": \"Merc");

        await ExecutaImportador();

        // The failed run must leave no CSV behind and must not move DataInicial.
        Assert.False(File.Exists("vendas.csv"));
        Assert.Equal(Hoje(20), Preferencias.GetPreferencias().DataInicial);
    }
}
