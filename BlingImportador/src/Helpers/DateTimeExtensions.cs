/*
 * Formats a date as day/month/year without zero padding, so day 5 of month 3 starts "5/3/".
 */
using BlingImportador.DTOs;
using BlingImportador.DTOs.Cliente;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BlingImportador.Helpers
{
    public static class DateTimeExtensions
    {
        public static string ConverteParaParametro(this DateTime data)
        {
            return $"{data.Day}/{data.Month}/{data.Year}";
        }
    }
}
