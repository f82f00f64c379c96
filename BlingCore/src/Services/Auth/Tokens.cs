/*
 * Pairs an access token with its refresh token; both must be set when the object is created.
 */
namespace Bling.Core.Services.Auth;

public class Tokens
{
    public required string AccessToken { get; set; }
    public required string RefreshToken { get; set; }
}
