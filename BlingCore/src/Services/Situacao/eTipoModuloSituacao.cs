/*
 * Two members, Compra (0) and Venda (1), with default numbering.
 */
namespace Bling.Core.Services.Situacao
{
    public enum eTipoModuloSituacao
    {
        Compra,
        Venda
    }
}
