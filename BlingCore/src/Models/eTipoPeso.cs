/*
 * Two members, Liquido (0) and Bruto (1), with default numbering.
 */
namespace Bling.Core.Models
{
    public enum eTipoPeso
    {
        Liquido,
        Bruto
    }
}
