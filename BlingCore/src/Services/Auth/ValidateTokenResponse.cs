/*
 * Reply shape for token validation that carries only an optional error object.
 */
using Bling.Core.Models;

namespace Bling.Core.Services.Auth;

public class ValidateTokenResponse
{
    public ApiErrorResponse? error { get; set; }
}
