/*
 * Holds the company's basic data, sent inside data as name, CNPJ and email; data stays null if
 * absent.
 */
namespace Bling.Core.Services.EmpresaDadosBasicos;

public class EmpresaDadosBasicosResponse
{
    public EmpresaDadosBasicosDataResponse? data { get; set; }
}

public class EmpresaDadosBasicosDataResponse
{
    public string nome { get; set; } = string.Empty;
    public string cnpj { get; set; } = string.Empty;
    public string email { get; set; } = string.Empty;
}
