/*
 * Shape of a token reply: access and refresh tokens, type, scope, an optional expires_in and an
 * optional error object.
 */
using Bling.Core.Models;

namespace Bling.Core.Services.Auth;

public class GetTokenResponse
{
    public string access_token { get; set; } = string.Empty;
    public string refresh_token { get; set; } = string.Empty;
    public string token_type { get; set; } = string.Empty;
    public string scope { get; set; } = string.Empty;
    public int? expires_in { get; set; }
    public ApiErrorResponse? error { get; set; }
}
