/*
 * Turns one API item into its model.
 */
namespace BlingImportador.Mappers
{
    public interface IDTOToModelConverter<TDto, TModel>
    {
        TModel Convert(TDto dto);
    }
}
