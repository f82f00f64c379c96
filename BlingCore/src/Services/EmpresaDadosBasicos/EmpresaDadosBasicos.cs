/*
 * Company name, CNPJ and email, built from an API response DTO by FromDTO. FromDTO rejects a null
 * DTO or a null data section with ArgumentNullException and copies the three fields across
 * unchanged.
 */
namespace Bling.Core.Services.EmpresaDadosBasicos;

public class EmpresaDadosBasicos
{
    public string Nome { get; set; } = string.Empty;
    public string Cnpj { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;

    public static EmpresaDadosBasicos FromDTO(EmpresaDadosBasicosResponse dto)
    {
        if (dto == null)
        {
            throw new ArgumentNullException(nameof(dto));
        }

        if (dto.data == null)
        {
            // nameof(dto.data) yields just "data" as the reported parameter name.
            throw new ArgumentNullException(nameof(dto.data));
        }

        return new EmpresaDadosBasicos()
        {
            Nome = dto.data.nome,
            Cnpj = dto.data.cnpj,
            Email = dto.data.email,
        };
    }
}
