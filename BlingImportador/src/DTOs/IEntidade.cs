/*
 * A model built from the API's full item TDto; EntidadeService merges API and cache copies by ID.
 */
namespace BlingImportador.DTOs
{
    public interface IEntidade<TEntidade, TDto>
    {
        double ID { get; }
    }
}
