/*
 * Renews the ERP access tokens, then downloads payment methods and sale statuses once and
 * customers, invoices, sellers, products and orders once per date period, and writes them all to a
 * CSV file. Main holds the whole flow: local functions capture the refreshed tokens, base URL and
 * preferences, and each builds a service with a cache keyed by the company's CNPJ. After each
 * period succeeds, the preferences are saved with a new start date so the next run resumes there.
 * Serilog must be set up first, because every later step reports through the static Log.
 */
using Bling.Core;
using Bling.Core.Services;
using Bling.Core.Services.Auth;
using Bling.Core.Services.Situacao;
using BlingImportador;
using BlingImportador.Controls;
using BlingImportador.Models;
using BlingImportador.Services.ArquivoSaida;
using BlingImportador.Services.EntidadeService;
using BlingImportador.Services.EntidadeService.Cache;
using Salescope.Helpers;
using Serilog;
using Serilog.Events;
using Serilog.Filters;
using System.Diagnostics;

internal class Program
{
    private static async Task Main(string[] args)
    {
        // The logger must exist before SetupLogging writes the version line. Otherwise those
        // events would go to Serilog's default silent logger.
        SetupSerilog();
        SetupLogging();

        try
        {
            Log.Debug("[Importador]: Iniciando importação...");

            string urlBase = Bling.Core.Config.Params.API_URL_BASE;

            Preferencias preferencias = Preferencias.GetPreferencias();
            // On a failed check the configurator has already been launched, so Main only returns;
            // the finally block still flushes the log.
            if (!ValidaPreferencias(preferencias))
                return;

            Log.Information("\n" + preferencias.NomeEmpresa + "\n");

            // Both returned tokens are stored and saved at once, so the next run refreshes with
            // the newest pair rather than the pair read from preferences.
            Tokens tokens = await AuthService.RefreshToken(preferencias.AccessToken, preferencias.RefreshToken);
            SalvarTokens(preferencias, tokens);
            // Each period reassigns these maps, so the CSV receives what the last successful call
            // of each import returned. nfsMap stays empty unless the sale type is PedidoENota.
            Dictionary<double, FormaPagamento> formasPagamentoMap = [];
            Dictionary<double, Situacao> situacoesMap = [];
            Dictionary<double, Cliente> clientesMap = [];
            Dictionary<double, Vendedor> vendedoresMap = [];
            Dictionary<double, Produto> produtosMap = [];
            Dictionary<double, Pedido> pedidosMap = [];
            Dictionary<double, NF> nfsMap = [];

            Log.Information("Importando novos dados do Bling ERP...");
            using ProgressBar progress = new();

            // Payment methods and sale statuses do not depend on dates, so they are fetched once,
            // before the period loop.
            formasPagamentoMap = await ImportFormasPagamento();
            situacoesMap = await ImportSituacaoVenda();
            // Always called with the saved start date, so the null fallback inside
            // GetImportInterval never applies here.
            List<(DateTime, DateTime)> dateRanges = GetImportInterval(preferencias.DataInicial);
            int totalDateRanges = dateRanges.Count;
            bool importedSuccessfully = false;
            // Counts failed attempts and is shared across periods; a successful period resets it
            // to zero.
            int dateRangeTryCount = 0;
            TaskLimiter taskLimiter = new(count: 3, timeSpan: TimeSpan.FromSeconds(1));

            for (int i = 0; i < totalDateRanges; i++)
            {
                importedSuccessfully = false;
                // Repeats the current period until it completes; the fifth failure in a row is
                // rethrown, so no CSV is written from an incomplete import.
                while (!importedSuccessfully && dateRangeTryCount < 5)
                {
                    try
                    {
                        var (inicio, fim) = dateRanges[i];

                        Log.Debug($"\n\n\nImportando período {i + 1} de {totalDateRanges} ({inicio:dd/MM/yy} à {fim:dd/MM/yy})");

                        clientesMap = await ImportClientes(inicio, fim);
                        // Progress is the period index plus the fraction of work done, over the
                        // number of periods. For example, with 4 periods and i = 1, this reports
                        // 1.2 / 4 = 0.3.
                        progress.Report((i + 0.2) / totalDateRanges);

                        if (preferencias.TipoImportacaoVenda == eTipoImportacaoVenda.PedidoENota)
                        {
                            nfsMap = await ImportNFs(inicio, fim);
                            progress.Report((i + 0.4) / totalDateRanges);
                        }

                        vendedoresMap = await ImportVendedores(inicio, fim);
                        progress.Report((i + 0.5) / totalDateRanges);
                        produtosMap = await ImportProdutos(inicio, fim);
                        progress.Report((i + 0.7) / totalDateRanges);

                        pedidosMap = await ImportPedidos(inicio, fim);
                        progress.Report((i + 1) / (double)totalDateRanges);

                        // Checkpoints the end of the finished period, capped at local today,
                        // because the last range can end at the current UTC time. Saving before
                        // moving on means a later failure does not repeat finished periods on the
                        // next run.
                        preferencias.DataInicial = fim < DateTime.Today ? fim : DateTime.Today;
                        preferencias.Salvar();

                        importedSuccessfully = true;
                        dateRangeTryCount = 0;
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (dateRangeTryCount >= 4)
                            throw;

                        // Any exception from the five imports, including a duplicate ID in
                        // ToDictionary, lands here and retries the whole period from customers
                        // onward.
                        Log.Debug(ex, "Erro ao importar período, tentando novamente...");

                        dateRangeTryCount++;
                    }
                }
            }

            ArquivoSaida arquivoSaida = new(Log.Logger);
            ArquivoSaidaDados dados = new()
            {
                FormasPagamento = formasPagamentoMap,
                Situacoes = situacoesMap,
                Clientes = clientesMap,
                Vendedores = vendedoresMap,
                Produtos = produtosMap,
                Pedidos = pedidosMap,
                NFs = nfsMap
            };
            // The maps are passed together with the branch, sale type, weight type and chosen sale
            // statuses taken from the preferences.
            await arquivoSaida.CriaArquivoCSV(
                caminhoArquivo: preferencias.ArquivoCSV,
                nomeFilial: preferencias.Filial,
                tipoImportacaoVenda: preferencias.TipoImportacaoVenda,
                tipoPeso: preferencias.TipoPeso,
                situacoesSelecionadas: preferencias.SituacoesAdicionais,
                dados: dados);

            Log.Information($"\nImportação finalizada, arquivo gerado com sucesso em {preferencias.ArquivoCSV}");

            Log.Debug("[Importador]: Concluído");

            // Builds the list of periods to import. If the start date is within 40 days of now, it
            // returns a single range ending now. For example, a start 10 days ago gives one range
            // from that date; a start 1 day ago is moved back to 2 days before now. Older starts
            // are split by DateTimeHelpers.GetMesesEntreDatas.
            List<(DateTime, DateTime)> GetImportInterval(DateTime? ultimaImportacao)
            {
                DateTime dataInicial = ultimaImportacao ?? preferencias.DataInicial;
                DateTime agora = DateTime.UtcNow;

                if (dataInicial.AddDays(40) >= agora)
                {
                    DateTime inicioIntervalo = dataInicial.AddDays(2) > agora ? agora.AddDays(-2) : dataInicial;
                    return [(inicioIntervalo, DateTime.UtcNow)];
                }

                // Limits very old start dates to January 1 twenty years before the current year.
                if (dataInicial.Year < agora.Year - 20)
                    dataInicial = new DateTime(agora.Year - 20, 1, 1);

                return DateTimeHelpers.GetMesesEntreDatas(dataInicial, agora).ToList();
            }

            async Task<Dictionary<double, FormaPagamento>> ImportFormasPagamento()
            {
                try
                {
                    FormaPagamentoService service = new();
                    var formasPagamento = await service.GetAllFromApi(tokens.AccessToken, urlBase);
                    // ToDictionary throws if two items share an ID, which makes this import fail
                    // and be rethrown.
                    return formasPagamento.ToDictionary(f => f.ID);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Erro ao importar formas de pagamento");
                    throw;
                }
            }

            async Task<Dictionary<double, Situacao>> ImportSituacaoVenda()
            {
                try
                {
                    // Guards against a null token object before the status repository is built
                    // with its access token.
                    if (tokens is null)
                        throw new Exception("Token não encontrado");

                    var situacoes = await new SituacaoRepository(tokens.AccessToken, Log.Logger).GetAll(eTipoModuloSituacao.Venda);
                    return situacoes.ToDictionary(s => s.ID);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Erro ao importar formas de pagamento");
                    throw;
                }
            }

            async Task<Dictionary<double, Cliente>> ImportClientes(DateTime inicio, DateTime fim)
            {
                try
                {
                    // A new cache object is built on each call, tied to the company CNPJ.
                    // GetAllAndUpdateCache receives the same CNPJ.
                    ClienteService service = new(new GetAllClientesOptions
                    {
                        ApiKey = tokens.AccessToken,
                        ClienteCache = new ClienteCache(preferencias.CnpjEmpresa),
                        UrlBase = urlBase,
                        Inicio = inicio,
                        Fim = fim
                    });
                    List<Cliente> clientes = await service.GetAllAndUpdateCache(preferencias.CnpjEmpresa);
                    return clientes.ToDictionary(c => c.ID);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Erro ao importar clientes");
                    throw;
                }
            }

            async Task<Dictionary<double, Vendedor>> ImportVendedores(DateTime inicio, DateTime fim)
            {
                try
                {
                    VendedorService service = new(new GetAllVendedoresOptions
                    {
                        ApiKey = tokens.AccessToken,
                        VendedorCache = new VendedorCache(preferencias.CnpjEmpresa),
                        UrlBase = urlBase,
                        Inicio = inicio,
                        Fim = fim
                    });
                    List<Vendedor> vendedores = await service.GetAllAndUpdateCache(preferencias.CnpjEmpresa);
                    return vendedores.ToDictionary(v => v.ID);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Erro ao importar vendedores");
                    throw;
                }
            }

            async Task<Dictionary<double, Produto>> ImportProdutos(DateTime inicio, DateTime fim)
            {
                try
                {
                    ProdutoService service = new(new GetAllProdutosOptions
                    {
                        ApiKey = tokens.AccessToken,
                        ProdutoCache = new ProdutoCache(preferencias.CnpjEmpresa),
                        UrlBase = urlBase,
                        Inicio = inicio,
                        Fim = fim
                    });
                    List<Produto> produtos = await service.GetAllAndUpdateCache(preferencias.CnpjEmpresa);
                    return produtos.ToDictionary(p => p.ID);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Erro ao importar produtos");
                    throw;
                }
            }

            async Task<Dictionary<double, NF>> ImportNFs(DateTime inicio, DateTime fim)
            {
                try
                {
                    NFService service = new(new GetAllNFsOptions
                    {
                        ApiKey = tokens.AccessToken,
                        NFCache = new NFCache(preferencias.CnpjEmpresa),
                        UrlBase = urlBase,
                        Inicio = inicio,
                        Fim = fim
                    });
                    List<NF> nfs = await service.GetAllAndUpdateCache(preferencias.CnpjEmpresa);
                    return nfs.ToDictionary(n => n.ID);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Erro ao importar notas fiscais");
                    throw;
                }
            }

            async Task<Dictionary<double, Pedido>> ImportPedidos(DateTime inicio, DateTime fim)
            {
                try
                {
                    PedidoService service = new(new GetAllPedidosOptions
                    {
                        ApiKey = tokens.AccessToken,
                        PedidoCache = new PedidoCache(preferencias.CnpjEmpresa),
                        UrlBase = urlBase,
                        Inicio = inicio,
                        Fim = fim
                    });
                    List<Pedido> pedidos = await service.GetAllAndUpdateCache(preferencias.CnpjEmpresa);
                    return pedidos.ToDictionary(p => p.ID);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Erro ao importar pedidos");
                    throw;
                }
            }
        }
        catch (Exception ex)
        {
            // The Information line is the short message shown on the console; the Error line keeps
            // the full exception for the log file.
            Log.Information($"Erro ao realizar a importação: {ex.Message}.\n\nTente novamente.");
            Log.Error(ex, $"Erro ao realizar a importação: {ex.Message}");
        }
        finally
        {
            // Flushes the file sink on every exit path, including the early return after a failed
            // validation.
            Log.CloseAndFlush();
        }
    }

    /// <summary>
    /// Checks, in order, for missing branch, tokens or CNPJ; for no selected sale statuses; and for
    /// an initial date whose year is at or before the cutoff. Each failure prints a message, waits
    /// for a key, starts ConfigurarIntegracao.exe and returns false.
    /// </summary>
    internal static bool ValidaPreferencias(Preferencias preferencias)
    {
        if (string.IsNullOrEmpty(preferencias.Filial) ||
            string.IsNullOrEmpty(preferencias.AccessToken) ||
            string.IsNullOrEmpty(preferencias.RefreshToken) ||
            string.IsNullOrEmpty(preferencias.CnpjEmpresa))
        {
            Console.WriteLine("Você ainda não configurou o importador Bling. Preencha os campos na tela que será aberta para configurar sua integração.");
            Console.ReadKey();
            Process.Start("ConfigurarIntegracao.exe");
            return false;
        }

        if (preferencias.SituacoesAdicionais == null || preferencias.SituacoesAdicionais.Length == 0)
        {
            Console.WriteLine("Você ainda não configurou as situações de vendas. Abra o Configurador e selecione ao menos uma situação.");
            Console.ReadKey();
            Process.Start("ConfigurarIntegracao.exe");
            return false;
        }

        if (preferencias.DataInicial.Year <= 2000)
        {
            Console.WriteLine("A Data Inicial selecionada é muito antiga. Abra o Configurador e selecione uma mais recente.");
            Console.ReadKey();
            Process.Start("ConfigurarIntegracao.exe");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Overwrites both tokens in the preferences and saves them to storage right away.
    /// </summary>
    internal static void SalvarTokens(Preferencias preferencias, Tokens tokens)
    {
        preferencias.AccessToken = tokens.AccessToken;
        preferencias.RefreshToken = tokens.RefreshToken;
        preferencias.Salvar();
    }

    /// <summary>
    /// Writes a separator to the debug and file sinks, then prints the assembly version on the
    /// console as well, since that line is at Information level.
    /// </summary>
    internal static void SetupLogging()
    {
        Log.Debug("\n-------------------------------------\n");
        string versao = typeof(Program).Assembly.GetName().Version!.ToString();
        Log.Information($"Integrador Bling, versão {versao}");
    }

    /// <summary>
    /// The root level is Verbose, so the Debug output and the daily rolling file receive every
    /// event. The file sink rolls daily, caps each file at 100,000,000 bytes and keeps 31 files.
    /// The console sub-logger passes only Information events, with the message text and no
    /// timestamp.
    /// </summary>
    internal static void SetupSerilog()
    {
        // IsDebug returns false, so the console level is Information. Because the filter already
        // passes only Information events, Debug events never reach the console either way.
        LogEventLevel consoleMinimumLevel = IsDebug() ? LogEventLevel.Debug : LogEventLevel.Information;
        Log.Logger = new LoggerConfiguration()
           .MinimumLevel.Verbose()
           // Log debug messages
           .WriteTo.Debug()

           // Log full logs to a txt file
           .WriteTo.File(
               "logs/log-.txt",
               rollingInterval: RollingInterval.Day,
               outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
               fileSizeLimitBytes: 100000000,
               retainedFileCountLimit: 31,
               flushToDiskInterval: TimeSpan.FromDays(30))

           // Log summarized logs to console
           .WriteTo.Logger(lc =>
                lc.Filter.ByIncludingOnly(evt => evt.Level == LogEventLevel.Information)
                .WriteTo.Console(
                    restrictedToMinimumLevel: consoleMinimumLevel,
                    outputTemplate: "{Message:lj}{NewLine}{Exception}")
            )
           .CreateLogger();
    }

    /// <summary>
    /// Returns a constant false, which fixes the console level chosen in SetupSerilog.
    /// </summary>
    internal static bool IsDebug()
    {
        return false;
    }
}
