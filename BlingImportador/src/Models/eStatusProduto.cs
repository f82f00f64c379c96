/*
 * Product status with two values; Ativo, being first, is the default.
 */
namespace BlingImportador.Models
{
    public enum eStatusProduto
    {
        Ativo,
        Inativo
    }
}
