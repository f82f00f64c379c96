/*
 * Stand-in for the Bling ERP API v3, for runs and tests on this machine: the real server can't be
 * reached from here. It serves only the routes the project calls, computed from the JSON data file
 * given as --dados (any other route answers the API's JSON 404), and signs in with a plain OAuth
 * stand-in (codes and tokens are random and live in memory). Start it on loopback only:
 *   dotnet run --project stubs/BlingApi -- --dados "$PWD/stubs/BlingApi/dados-exemplo.json" --urls http://127.0.0.1:5099
 * and point the project at it with BLING_API_URL=http://127.0.0.1:5099/Api/v3/.
 */
using System.Globalization;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

string arquivoDados = builder.Configuration["dados"] ?? throw new Exception("Informe o arquivo de dados com --dados <arquivo.json>");
JsonObject dados = JsonNode.Parse(File.ReadAllText(arquivoDados))!.AsObject();

const string URL_CALLBACK = "http://localhost:46593/";
const int ITENS_POR_PAGINA = 100;
var codigos = new HashSet<string>();
var tokens = new Dictionary<string, string>(); // refresh token -> access token
var acessos = new HashSet<string>();
var trava = new object();

IResult Erro(int status, string tipo, string mensagem) =>
    Results.Json(new { error = new { type = tipo, message = mensagem, description = mensagem } }, statusCode: status);

string NovoToken() => Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();

var api = app.MapGroup("/Api/v3");

api.MapGet("/oauth/authorize", (string response_type, string client_id, string state) =>
{
    string codigo = NovoToken();
    lock (trava) codigos.Add(codigo);
    return Results.Redirect($"{URL_CALLBACK}?code={codigo}&state={Uri.EscapeDataString(state)}");
});

api.MapPost("/oauth/token", async (HttpRequest request) =>
{
    if (!request.Headers.Authorization.ToString().StartsWith("Basic "))
        return Erro(401, "invalid_client", "Credenciais do cliente ausentes");

    var form = await request.ReadFormAsync();
    lock (trava)
    {
        string tipo = form["grant_type"].ToString();
        if (tipo == "refresh_token" && tokens.Remove(form["refresh_token"].ToString(), out var acessoAntigo))
            acessos.Remove(acessoAntigo);
        else if (tipo != "authorization_code" || !codigos.Remove(form["code"].ToString()))
            return Erro(400, "invalid_grant", "Código ou refresh token inválido");

        string acesso = NovoToken(), refresh = NovoToken();
        acessos.Add(acesso);
        tokens[refresh] = acesso;
        return Results.Json(new { access_token = acesso, refresh_token = refresh, token_type = "Bearer", expires_in = 21600, scope = "" });
    }
});

// Every route but the sign-in needs a bearer token that was issued and not replaced.
app.Use(async (context, next) =>
{
    string caminho = context.Request.Path.Value ?? "";
    string autorizacao = context.Request.Headers.Authorization.ToString();
    bool valido;
    lock (trava) valido = autorizacao.StartsWith("Bearer ") && acessos.Contains(autorizacao["Bearer ".Length..]);
    if (caminho.StartsWith("/Api/v3/oauth/") || valido)
        await next();
    else
        await Erro(401, "invalid_token", "Token inválido").ExecuteAsync(context);
});

api.MapGet("/empresas/me/dados-basicos", () => Results.Json(new { data = dados["empresa"] }));

api.MapGet("/situacoes/modulos", () =>
    Results.Json(new { data = dados["modulos"]!.AsArray().Select(m => new { id = m!["id"]!.GetValue<int>(), nome = m["nome"]!.GetValue<string>() }) }));

api.MapGet("/situacoes/modulos/{id:int}", (int id) =>
{
    JsonNode? modulo = dados["modulos"]!.AsArray().FirstOrDefault(m => m!["id"]!.GetValue<int>() == id);
    return modulo is null ? Erro(404, "RESOURCE_NOT_FOUND", "Módulo não encontrado") : Results.Json(new { data = modulo["situacoes"] });
});

// Lists: a record is listed when its date lies in the window sent; a final date without a time
// takes the whole day. Pages hold 100 records, the first page is 1.
void MapLista(string recurso, string campoData)
{
    api.MapGet("/" + recurso, (HttpRequest request, int? pagina) =>
    {
        DateTime? inicial = LerData(request.Query[campoData + "Inicial"], false);
        DateTime? final = LerData(request.Query[campoData + "Final"], true);
        var registros = dados[recurso]!.AsArray()
            .Where(r => inicial is null && final is null || DentroDaJanela(LerData(r![campoData]?.GetValue<string>(), false), inicial, final))
            .Skip(((pagina ?? 1) - 1) * ITENS_POR_PAGINA)
            .Take(ITENS_POR_PAGINA);
        return Results.Json(new { data = registros });
    });

    api.MapGet("/" + recurso + "/{id:double}", (double id) =>
    {
        JsonNode? registro = dados[recurso]!.AsArray().FirstOrDefault(r => r!["id"]!.GetValue<double>() == id);
        return registro is null ? Erro(404, "RESOURCE_NOT_FOUND", "Registro não encontrado") : Results.Json(new { data = registro });
    });
}

static bool DentroDaJanela(DateTime? data, DateTime? inicial, DateTime? final) =>
    data is not null && (inicial is null || data >= inicial) && (final is null || data < final);

static DateTime? LerData(string? valor, bool fimDoDia)
{
    if (string.IsNullOrWhiteSpace(valor))
        return null;
    if (DateTime.TryParseExact(valor, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dataHora))
        return fimDoDia ? dataHora.AddSeconds(1) : dataHora;
    DateTime data = DateTime.ParseExact(valor, "yyyy-MM-dd", CultureInfo.InvariantCulture);
    return fimDoDia ? data.AddDays(1) : data;
}

MapLista("formas-pagamentos", "dataAlteracao");
MapLista("contatos", "dataAlteracao");
MapLista("vendedores", "dataAlteracao");
MapLista("produtos", "dataAlteracao");
MapLista("nfe", "dataEmissao");
MapLista("pedidos/vendas", "dataAlteracao");
app.MapFallback(() => Erro(404, "RESOURCE_NOT_FOUND", "Recurso não encontrado"));

app.Run();
