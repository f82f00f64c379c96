/*
 * Loads and saves the application settings as indented JSON in a file named preferencias.json, a
 * relative path resolved against the current working directory. GetPreferencias first writes a
 * default instance if the file is missing, then reads and deserializes it. Salvar serializes the
 * current instance and overwrites the file. Every failure on either path is rethrown wrapped in a
 * new Exception that keeps the original as its inner exception.
 */
using System.Text.Json;
using Bling.Core.Models;

namespace Bling.Core;

public class Preferencias
{
    private static readonly string _fileName = "preferencias.json";
    public string Filial { get; set; } = string.Empty;
    public string NomeEmpresa { get; set; } = string.Empty;
    public string CnpjEmpresa { get; set; } = string.Empty;
    /// <summary>
    /// No initializer, so the token properties stay null in a freshly created file.
    /// </summary>
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    public eTipoPeso TipoPeso { get; set; }
    public string ArquivoCSV { get; set; } = string.Empty;
    public DateTime DataInicial { get; set; } = new DateTime(2010, 1, 1);
    public double[] SituacoesAdicionais { get; set; } = [];
    public eTipoImportacaoVenda TipoImportacaoVenda { get; set; } = eTipoImportacaoVenda.ApenasPedido;

    public static Preferencias GetPreferencias()
    {
        try
        {
            CriaArquivoSeNaoExistir();
            string json = File.ReadAllText(_fileName);

            if (string.IsNullOrEmpty(json))
            {
                throw new Exception("Preferências não encontradas");
            }

            // Deserialize returns null for a file holding the JSON literal null, which turns into
            // this error.
            return JsonSerializer.Deserialize<Preferencias>(json)
                   ?? throw new Exception("Erro ao ler as preferências");
        }
        catch (Exception ex)
        {
            // Also wraps the two exceptions thrown above, so callers see them only as the inner
            // exception.
            throw new Exception("Erro ao ler preferências", ex);
        }
    }

    public void Salvar()
    {
        try
        {
            string json =
                JsonSerializer.Serialize(this, JsonSerializerOptions())
                ?? throw new Exception("Erro ao criar arquivo de preferêcias");

            File.WriteAllText(_fileName, json);
        }
        catch (Exception ex)
        {
            throw new Exception("Erro ao salvar preferências", ex);
        }
    }

    private static void CriaArquivoSeNaoExistir()
    {
        if (!File.Exists(_fileName))
        {
            // Saving a new instance writes the property defaults, so the first read after creation
            // returns those defaults.
            new Preferencias().Salvar();
        }
    }

    private static JsonSerializerOptions JsonSerializerOptions()
    {
        return new JsonSerializerOptions() { WriteIndented = true };
    }
}
