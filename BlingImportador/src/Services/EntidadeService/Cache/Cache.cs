/*
 * Keeps one entity type's records as a single indented JSON file per company, under
 * cache/cliente-<CNPJ digits> in the process's current directory. Subclasses supply the CNPJ and
 * file name. Update overwrites the whole file, GetAll reads it back, and Clear deletes it. Paths
 * are derived again on each call, so a blank CNPJ makes any of the three operations throw.
 */
using System.Text.Json;
using BlingImportador.Config;
using BlingImportador.DTOs;
using BlingImportador.Models;

namespace BlingImportador.Services.EntidadeService.Cache;

public abstract class Cache<Entidade, ApiResponseItemCompleto>
    where Entidade : IEntidade<Entidade, ApiResponseItemCompleto>
    where ApiResponseItemCompleto : IApiResponseDataItem {
    /// <summary>
    /// Cnpj da empresa
    /// </summary>
    public abstract string CnpjEmpresa { get; }

    /// <summary>
    /// Nome do arquivo onde os dados serão armazenados
    /// </summary>
    public abstract string FileName { get; }

    /// <summary>
    /// Obtem o caminho do diretorio onde os dados da empresa são armazenados
    /// </summary>
    /// <returns>Diretório onde os arquivos são armazenados</returns>
    /// <exception cref="ArgumentException">CNPJ inválid</exception>
    protected string GetCachePath() {
        string GetCleanCnpj(string cnpj) {
            // Keeps only digits, so '12.345/67-8' becomes 'cliente-12345678'. A CNPJ with no
            // digits at all maps to the shared name 'cliente-'.
            string cnpjLimpo = new(cnpj.Where(char.IsDigit).ToArray());
            return $"cliente-{cnpjLimpo}";
        }

        if (string.IsNullOrWhiteSpace(CnpjEmpresa)) {
            throw new ArgumentException("CNPJ da empresa não pode ser nulo ou vazio", nameof(CnpjEmpresa));
        }

        var nomeDiretorio = GetCleanCnpj(CnpjEmpresa);

        // The path is relative to Environment.CurrentDirectory, so the cache location follows the
        // working directory the program starts in.
        return Path.Combine(Environment.CurrentDirectory, "cache", nomeDiretorio);
    }

    /// <summary>
    /// Obtem o diretório onde o arquivo será armazenado
    /// </summary>
    protected string GetFilePath() {
        return Path.Combine(GetCachePath(), FileName);
    }

    /// <summary>
    /// Atualiza os dados da empresa
    /// </summary>
    /// <param name="entidades">Dados das empresas</param>
    public async Task Update(IEnumerable<Entidade> entidades) {
        string diretorio = GetCachePath();
        if (!Directory.Exists(diretorio)) {
            Directory.CreateDirectory(diretorio);
        }
        
        // Serializes the whole collection and overwrites the file, replacing earlier contents
        // instead of merging with them.
        var jsonText = JsonSerializer.Serialize(entidades, new JsonSerializerOptions {WriteIndented = true});
        await File.WriteAllTextAsync(GetFilePath(), jsonText, Params.Encoding);
    }

    /// <summary>
    /// Obtem todas as entidades
    /// </summary>
    public async Task<IEnumerable<Entidade>> GetAll() {
        var arquivo = GetFilePath();
        if (!File.Exists(arquivo)) {
            // A missing file reads as an empty collection, not as an error.
            return Array.Empty<Entidade>();
        }
        
        var arquivoJson = await File.ReadAllTextAsync(arquivo, Params.Encoding);
        var entidades = JsonSerializer.Deserialize<IEnumerable<Entidade>>(json: arquivoJson);
        // A file holding JSON null also yields an empty collection, while malformed JSON throws
        // JsonException.
        return entidades ?? Array.Empty<Entidade>();
    }

    /// <summary>
    /// Limpa os dados das entidades
    /// </summary>
    public void Clear() {
        // Removes only the entity's file. The company directory and the other entities' files
        // stay.
        var arquivo = GetFilePath();
        if (File.Exists(arquivo)) {
            File.Delete(arquivo);
        }
    }
}
