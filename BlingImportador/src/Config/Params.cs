using System.Text;

namespace BlingImportador.Config
{
    public static class Params
    {
        /// <summary>
        /// Encoding of the CSV and cache files; Latin1 suits a CSV opened by Windows tools.
        /// </summary>
        public static readonly Encoding Encoding = Encoding.Latin1;
    }
}
