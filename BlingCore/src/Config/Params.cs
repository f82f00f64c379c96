using Serilog;

namespace Bling.Core.Config
{
    public static class Params
    {
        /// <summary>
        /// Mutable static, read from BLING_API_URL when set. Keep the trailing slash so relative paths
        /// resolve beneath v3/.
        /// </summary>
        public static string API_URL_BASE = Environment.GetEnvironmentVariable("BLING_API_URL") ?? "https://bling.com.br/Api/v3/";
    }
}
