/*
 * Obtains and renews OAuth tokens for the API. AuthorizeApplication opens the system browser at
 * the authorize endpoint with a random GUID as state, waits on a local HttpListener for the
 * redirect, checks the state, then trades the code for tokens using Basic client credentials.
 * RefreshToken can first check the current access token against a company-data endpoint, otherwise
 * posts a refresh_token grant, and falls back to full browser authorization if that throws. Every
 * request URL is built from Params.API_URL_BASE at the moment of use.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.Json;
using static Bling.Core.Config.Params;
using static Salescope.Helpers.ApiHelpers;

namespace Bling.Core.Services.Auth
{
    public static class AuthService
    {
        /// <summary>
        /// A property rather than a copied field, so a later change to the mutable
        /// Params.API_URL_BASE affects the next request.
        /// </summary>
        static string URL_BASE => API_URL_BASE;
        /// <summary>
        /// The [cliente_id] and [temporary_code] markers are replaced by plain string Replace in
        /// StartAuthorizationBrowser.
        /// </summary>
        const string URL_AUTHORIZATION = "oauth/authorize?response_type=code&client_id=[cliente_id]&state=[temporary_code]";
        const string URL_CALLBACK_AUTH = "http://localhost:46593/";
        const string URL_GET_TOKEN = "oauth/token";
        const string URL_REFRESH_TOKEN = "oauth/token";
        const string URL_VALIDATE = "empresas/me/dados-basicos";
        const string CLIENT_ID = "YOUR_CLIENT_ID";
        const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// HTTP Basic credential value: base64 of the client id and secret joined by a colon.
        /// </summary>
        static string CLIENT_BASE64 => Convert.ToBase64String(Encoding.UTF8.GetBytes($"{CLIENT_ID}:{CLIENT_SECRET}"));
        /// <summary>
        /// Each read builds a new HttpClient, so each caller owns its instance and disposes it with
        /// using.
        /// </summary>
        static HttpClient Api => new() { BaseAddress = new Uri(URL_BASE) };

        public static async Task<Tokens> AuthorizeApplication()
        {
            // A null code from the callback becomes an exception here; state mismatches and
            // token-endpoint failures propagate unchanged.
            string authorizationCode = await GetAuthorizationCode() ?? throw new Exception("Erro ao obter código de autorização");
            return await GetToken(authorizationCode);
        }

        /// <summary>
        /// With forceNewToken false, a token that passes ValidateToken is returned as is, with the
        /// same refresh token, and no HTTP token call is made.
        /// </summary>
        public static async Task<Tokens> RefreshToken(string token, string refreshToken, bool forceNewToken = true)
        {
            if (!forceNewToken)
                if (await ValidateToken(token))
                    return new Tokens
                    {
                        AccessToken = token,
                        RefreshToken = refreshToken
                    };
            // Any exception from the refresh, including a rejected refresh token, falls back to
            // interactive browser authorization, so this call can wait on the user.
            try
            {
                return await RefreshTokenHttp(refreshToken);
            }
            catch
            {
                return await AuthorizeApplication();
            }
        }

        internal static async Task<string> GetAuthorizationCode()
        {
            // Random GUID sent as OAuth state; AwaitAuthorizationCode rejects a callback carrying
            // any other value.
            string state = Guid.NewGuid().ToString();

            StartAuthorizationBrowser(state);

            return await AwaitAuthorizationCode(state);
        }

        internal static void StartAuthorizationBrowser(string temporaryCode)
        {
            // UseShellExecute true lets the OS open the URL in the default browser instead of
            // trying to run it as an executable.
            Process.Start(new ProcessStartInfo(URL_BASE + URL_AUTHORIZATION.Replace("[cliente_id]", CLIENT_ID).Replace("[temporary_code]", temporaryCode))
            {
                UseShellExecute = true
            });
        }

        internal static async Task<string> AwaitAuthorizationCode(string state)
        {
            using var listener = new HttpListener();
            listener.Prefixes.Add(URL_CALLBACK_AUTH);
            listener.Start();

            Console.WriteLine($"Aguardando código de autorização...");
            // Only one request is awaited; the first request arriving on the callback prefix is
            // treated as the redirect.
            var context = await listener.GetContextAsync();

            // A missing state parameter reads as null, which never equals the GUID, so it throws
            // as well.
            if (context.Request.QueryString.Get("state") != state)
                throw new Exception("State inválido");

            var code = context.Request.QueryString.Get("code");

            Console.WriteLine("Código de autorização recebido.");

            string responseString = $"<html><head><title>Autorização concluída</title></head><body><h1>Autorização concluída</h1><p>Você já pode fechar essa janela.</p></body></html>";
            var buffer = Encoding.Latin1.GetBytes(responseString);

            context.Response.ContentType = "text/html";
            // Length is taken from the encoded byte array, not the string, so the header matches
            // the bytes written.
            context.Response.ContentLength64 = buffer.Length;
            await context.Response.OutputStream.WriteAsync(buffer);
            context.Response.Close();

            listener.Stop();

            return code!;
        }

        internal static async Task<Tokens> GetToken(string authorizationCode)
        {
            using var http = Api;
            // Client credentials travel in the header; the form body carries only the grant type
            // and code.
            http.DefaultRequestHeaders.Add("Authorization", $"Basic {CLIENT_BASE64}");

            StringContent stringContent = new("grant_type=authorization_code&code=" + authorizationCode, Encoding.UTF8, "application/x-www-form-urlencoded");
            var response = await http.PostAsync(URL_GET_TOKEN, stringContent);

            // Non-success status, empty body and JSON that deserializes to null all throw the same
            // message; an error object in the body throws its own message instead.
            if (!response.IsSuccessStatusCode)
                throw new Exception("Erro ao atualizar token");

            string content = await response.Content.ReadAsStringAsync();

            if (string.IsNullOrEmpty(content))
                throw new Exception("Erro ao atualizar token");

            GetTokenResponse? tokenResponse = JsonSerializer.Deserialize<GetTokenResponse>(content);
            if (tokenResponse == null)
                throw new Exception("Erro ao atualizar token");

            if (tokenResponse.error != null)
                throw new Exception(tokenResponse.error.message);

            return new Tokens
            {
                AccessToken = tokenResponse.access_token,
                RefreshToken = tokenResponse.refresh_token
            };
        }

        /// <summary>
        /// Returns false rather than throwing for non-success status, empty body, null JSON or an
        /// error object; exceptions from the request itself still propagate.
        /// </summary>
        internal static async Task<bool> ValidateToken(string token)
        {
            using var http = GetHttpClient(token, URL_BASE);
            var response = await http.GetAsync(URL_VALIDATE);
            if (!response.IsSuccessStatusCode)
                return false;

            string content = await response.Content.ReadAsStringAsync();
            if (string.IsNullOrEmpty(content))
                return false;

            ValidateTokenResponse? validateTokenResponse = JsonSerializer.Deserialize<ValidateTokenResponse>(content);
            if (validateTokenResponse == null)
                return false;

            if (validateTokenResponse.error != null)
                return false;

            return true;
        }

        /// <summary>
        /// Same checks as GetToken but with the refresh_token grant; the result takes RefreshToken
        /// from the response, not from the argument.
        /// </summary>
        internal static async Task<Tokens> RefreshTokenHttp(string refreshToken)
        {
            using var http = Api;
            http.DefaultRequestHeaders.Add("Authorization", $"Basic {CLIENT_BASE64}");

            StringContent stringContent = new("grant_type=refresh_token&refresh_token=" + refreshToken, Encoding.UTF8, "application/x-www-form-urlencoded");
            var response = await http.PostAsync(URL_REFRESH_TOKEN, stringContent);

            if (!response.IsSuccessStatusCode)
                throw new Exception("Erro ao atualizar token");

            string content = await response.Content.ReadAsStringAsync();

            if (string.IsNullOrEmpty(content))
                throw new Exception("Erro ao atualizar token");

            GetTokenResponse? tokenResponse = JsonSerializer.Deserialize<GetTokenResponse>(content);
            if (tokenResponse == null)
                throw new Exception("Erro ao atualizar token");

            if (tokenResponse.error != null)
                throw new Exception(tokenResponse.error.message);

            return new Tokens
            {
                AccessToken = tokenResponse.access_token,
                RefreshToken = tokenResponse.refresh_token
            };
        }
    }
}
