/*
 * Status with a numeric ID, name and optional color, mapped from a status item DTO by FromDTO.
 * FromDTO throws ArgumentNullException on a null DTO and copies the three fields directly.
 */
namespace Bling.Core.Services.Situacao;

public class Situacao
{
    public required double ID { get; set; }
    public required string Nome { get; set; }

    public string? Cor { get; set; }

    public static Situacao FromDTO(SituacaoItemResponse dto)
    {
        if (dto == null)
        {
            throw new ArgumentNullException(nameof(dto));
        }

        return new Situacao()
        {
            ID = dto.id,
            Nome = dto.nome,
            Cor = dto.cor,
        };
    }
}
