namespace Bling.Core.Models
{
    /// <summary>
    /// The error object the API sends in place of data.
    /// </summary>
    public class ApiErrorResponse
    {
        public string message { get; set; } = string.Empty;
    }
}
