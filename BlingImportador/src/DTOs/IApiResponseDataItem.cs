/*
 * An item the API sends inside data; every item carries its numeric id.
 */
namespace BlingImportador.DTOs
{
    public interface IApiResponseDataItem
    {
        double id { get; }
    }
}
