/*
 * String helpers for trimming, character removal and numeric parsing of API text.
 */
using System.Globalization;

namespace BlingImportador.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// A null string gives an empty string, and a string shorter than length is returned whole.
        /// </summary>
        public static string Left(this string str, int length)
        {
            if (str == null)
                return "";

            return str.Length < length ? str : str[..length];
        }
        /// <summary>
        /// Every ";" is replaced with _replace, which defaults to removing it.
        /// </summary>
        public static string Sanitize(this string dirtyString, string _replace = "")
        {
            string toBeReplaced = ";";
            var cleanString = dirtyString;

            foreach(var replace in toBeReplaced)
            {
                cleanString = cleanString.Replace(replace.ToString(), _replace);
            }

            return cleanString;
        }
        /// <summary>
        /// Blank input gives 0. Otherwise "." is swapped for "," and the value is parsed as pt-BR,
        /// where the comma is the decimal separator, so "1.5" reads as 1.5 on any machine.
        /// GetDecimal and GetFloat follow the same rule.
        /// </summary>
        public static double GetDouble(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return 0;

            return Double.Parse(value.Replace('.', ','), CultureInfo.GetCultureInfo("pt-BR"));
        }
        public static decimal GetDecimal(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return decimal.Zero;

            return Decimal.Parse(value.Replace('.', ','), CultureInfo.GetCultureInfo("pt-BR"));
        }

        public static float GetFloat(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return 0;

            return float.Parse(value.Replace('.', ','), CultureInfo.GetCultureInfo("pt-BR"));
        }
    }
}
