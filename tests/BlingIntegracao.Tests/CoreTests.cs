/*
 * The library's jobs: sign-in, the configurator's calls, the preferences file, and the rules
 * they rest on.
 */
using Bling.Core;
using Bling.Core.Services.Auth;
using Bling.Core.Services.EmpresaDadosBasicos;
using Bling.Core.Services.Situacao;
using Xunit;

namespace BlingIntegracao.Tests;

/// <summary>
/// Checks sign-in, the company and status repositories, the authorization-code listener and the
/// preferences file against the local API process. That process is started, and signed in once, by
/// the shared "API" collection fixture. Repository calls reuse the fixture's Tokens. The
/// preferences test runs inside a PastaTemporaria, so preferencias.json starts absent in a fresh
/// current directory.
/// </summary>
[Collection("API")]
public class CoreTests(StandIn standIn)
{
    [Fact]
    public async Task RefreshToken_ComRefreshDesconhecido_EntraPeloNavegador_EComTokenValido_DevolveOMesmoPar()
    {
        // The test expects a new pair back: its refresh token must differ from the unknown one
        // passed in, and its access token must validate.
        Tokens novos = await AuthService.RefreshToken("token-antigo", "refresh-desconhecido");
        Assert.NotEqual("refresh-desconhecido", novos.RefreshToken);
        Assert.True(await AuthService.ValidateToken(novos.AccessToken));

        // With forceNewToken false and an access token that still validates, the exact same pair
        // must come back.
        Tokens mesmos = await AuthService.RefreshToken(novos.AccessToken, novos.RefreshToken, forceNewToken: false);
        Assert.Equal((novos.AccessToken, novos.RefreshToken), (mesmos.AccessToken, mesmos.RefreshToken));
    }

    [Fact]
    public async Task Configurador_LeEmpresaESituacoesDeVenda()
    {
        // The second constructor argument is null in these calls, so the test relies on the token
        // alone being enough for the company and status lookups.
        var empresa = await new EmpresaRepository(standIn.Tokens.AccessToken, null!).GetDadosBasicosAsync();
        Assert.Equal(("Empresa Teste Ltda", "11.222.333/0001-44"), (empresa.Nome, empresa.Cnpj));

        var situacoes = await new SituacaoRepository(standIn.Tokens.AccessToken, null!).GetAll(eTipoModuloSituacao.Venda);
        // Both the names and their order must match the test data's sales statuses.
        Assert.Equal(["Em aberto", "Atendido", "Cancelado"], situacoes.Select(s => s.Nome));
    }

    [Fact]
    public async Task SituacaoRepository_SemOModuloPedido_Lanca()
    {
        // The test data has only the "Vendas" module.
        var erro = await Assert.ThrowsAsync<Exception>(() => new SituacaoRepository(standIn.Tokens.AccessToken, null!).GetAll(eTipoModuloSituacao.Compra));
        // ThrowsAsync<Exception> matches only that exact type, so a subclass thrown for a missing
        // module would fail this test as well as a different message.
        Assert.Equal("Módulo não encontrado", erro.Message);
    }

    [Fact]
    public async Task AwaitAuthorizationCode_ComOutroState_Lanca()
    {
        // The listener is started before the request is sent, so the callback request has
        // something to reach.
        Task<string> espera = AuthService.AwaitAuthorizationCode("state-esperado");
        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        // Failures or the timeout of the request itself are swallowed on purpose; only the
        // listener's result, awaited below, is asserted.
        try { await http.GetAsync("http://localhost:46593/?code=abc&state=outro"); } catch (Exception) { }

        var erro = await Assert.ThrowsAsync<Exception>(() => espera);
        Assert.Equal("State inválido", erro.Message);
    }

    [Fact]
    public void Preferencias_PrimeiroUsoCriaPadroes_ESalvarERelerMantemValores()
    {
        using var pasta = new PastaTemporaria();

        // In the empty temporary folder, the first read must create preferencias.json holding the
        // defaults checked next.
        var padrao = Preferencias.GetPreferencias();
        Assert.True(File.Exists("preferencias.json"));
        Assert.Equal((new DateTime(2010, 1, 1), eTipoImportacaoVenda.ApenasPedido), (padrao.DataInicial, padrao.TipoImportacaoVenda));

        padrao.Filial = "Filial 2";
        padrao.SituacoesAdicionais = [6, 9];
        padrao.TipoImportacaoVenda = eTipoImportacaoVenda.PedidoENota;
        padrao.Salvar();

        // Reading the file back from disk shows that Salvar wrote every changed field, the status
        // list included.
        var lida = Preferencias.GetPreferencias();
        Assert.Equal(("Filial 2", eTipoImportacaoVenda.PedidoENota), (lida.Filial, lida.TipoImportacaoVenda));
        Assert.Equal([6, 9], lida.SituacoesAdicionais);
    }
}
