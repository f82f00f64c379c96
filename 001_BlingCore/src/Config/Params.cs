using Serilog;

namespace Bling.Core.Config
{
    public static class Params
    {
        /// <summary>
        /// Mutable static. Keep the trailing slash so relative paths resolve beneath v3/.
        /// </summary>
        public static string API_URL_BASE = "https://bling.com.br/Api/v3/";
    }
}
