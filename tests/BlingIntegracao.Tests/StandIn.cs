/*
 * Test fixture: starts the API stand-in from stubs/BlingApi on a free loopback port with this
 * folder's data file (dates written as @hoje-N, N days before today), points Params.API_URL_BASE
 * at it, puts stubs/bin (the browser stand-in) first on PATH and signs in once.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Bling.Core.Config;
using Bling.Core.Services.Auth;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlingIntegracao.Tests;

/// <summary>
/// Provides the fixture shared by every class in the "API" collection. StandIn starts the local API
/// process once, points Params.API_URL_BASE at it, puts stubs/bin first on PATH, waits until the
/// server answers and signs in; DisposeAsync kills the process. Test parallelization is off for the
/// whole assembly because tests change these globals and the current directory, which
/// PastaTemporaria swaps for each test.
/// </summary>
[CollectionDefinition("API")]
public class ApiCollection : ICollectionFixture<StandIn> { }

public sealed class StandIn : IAsyncLifetime
{
    Process? _processo;
    public Tokens Tokens { get; private set; } = null!;

    public static string Raiz { get; } = EncontraRaiz();

    /// <summary>
    /// Walks up from the test binary's folder until it finds the solution file. If none exists,
    /// Parent eventually becomes null and the loop throws.
    /// </summary>
    static string EncontraRaiz()
    {
        var pasta = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(pasta.FullName, "BlingIntegracao.slnx")))
            pasta = pasta.Parent!;
        return pasta.FullName;
    }

    /// <summary>
    /// The date carries no time of day, so Hoje(20) is midnight twenty days ago, matching the
    /// date-only values in the data file.
    /// </summary>
    public static DateTime Hoje(int dias) => DateTime.Today.AddDays(-dias);

    public async Task InitializeAsync()
    {
        string dados = Path.Combine(Path.GetTempPath(), $"dados-{Guid.NewGuid()}.json");
        string modelo = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dados-teste.json"));
        // Each @hoje-N marker becomes a yyyy-MM-dd date; for example, @hoje-4 becomes the date
        // four days before today.
        File.WriteAllText(dados, Regex.Replace(modelo, @"@hoje-(\d+)", m => Hoje(int.Parse(m.Groups[1].Value)).ToString("yyyy-MM-dd")));

        // Binding to port 0 lets the operating system pick a free port, which is released before
        // the server process binds it.
        var porta = new TcpListener(IPAddress.Loopback, 0);
        porta.Start();
        int numero = ((IPEndPoint)porta.LocalEndpoint).Port;
        porta.Stop();

        // Takes the first BlingApi.dll found anywhere under the build output, whatever the
        // configuration folder.
        string dll = Directory.GetFiles(Path.Combine(Raiz, "stubs", "BlingApi", "bin"), "BlingApi.dll", SearchOption.AllDirectories).First();
        _processo = Process.Start("dotnet", [dll, "--dados", dados, "--urls", $"http://127.0.0.1:{numero}"]);
        Params.API_URL_BASE = $"http://127.0.0.1:{numero}/Api/v3/";
        Environment.SetEnvironmentVariable("PATH", Path.Combine(Raiz, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));

        using var http = new HttpClient();
        // Polls every 200 ms. Any HTTP response, even an error status, counts as the server being
        // up. Connection failures are retried while i < 100, so the 101st failure propagates.
        for (int i = 0; ; i++)
        {
            try
            {
                await http.GetAsync(Params.API_URL_BASE + "situacoes/modulos");
                break;
            }
            catch (HttpRequestException) when (i < 100)
            {
                await Task.Delay(200);
            }
        }

        // The sign-in runs once per test run, and its Tokens are shared by every test in the
        // collection.
        Tokens = await AuthService.AuthorizeApplication();
    }

    public Task DisposeAsync()
    {
        _processo?.Kill();
        return Task.CompletedTask;
    }
}

/// <summary>
/// A fresh temporary folder as the current directory, restored on dispose.
/// </summary>
public sealed class PastaTemporaria : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the directory that was
    /// current before the switch.
    /// </summary>
    readonly string _anterior = Environment.CurrentDirectory;
    public string Caminho { get; } = Directory.CreateTempSubdirectory("bling-").FullName;

    public PastaTemporaria() => Environment.CurrentDirectory = Caminho;

    /// <summary>
    /// Dispose restores the previous directory but leaves the temporary folder on disk.
    /// </summary>
    public void Dispose() => Environment.CurrentDirectory = _anterior;
}
