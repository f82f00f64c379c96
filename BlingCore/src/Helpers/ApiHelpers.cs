using System.Net.Http.Headers;

namespace Salescope.Helpers;

/// <summary>
/// Base address and bearer token for a request to the API.
/// </summary>
public class HttpClientOptions
{
    public string UrlBase { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
}

public static class ApiHelpers
{
    /// <summary>
    /// A new client for each caller, with the base address and the bearer token set.
    /// </summary>
    public static HttpClient GetHttpClient(string token, string urlBase)
    {
        HttpClient http = new() { BaseAddress = new Uri(urlBase) };
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return http;
    }

    /// <summary>
    /// GETs the url (relative to UrlBase, or absolute) and returns the body whatever the status,
    /// since the API's error object comes in the body.
    /// </summary>
    public static async Task<string> GetJsonResponse(string url, HttpClientOptions options)
    {
        using HttpClient http = GetHttpClient(options.Token, options.UrlBase);
        using HttpResponseMessage response = await http.GetAsync(url);
        return await response.Content.ReadAsStringAsync();
    }
}
