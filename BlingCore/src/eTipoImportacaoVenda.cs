/*
 * Values start at 1, so default(eTipoImportacaoVenda) is 0, matching no member.
 */
namespace Bling.Core
{
    public enum eTipoImportacaoVenda
    {
        PedidoENota = 1,
        ApenasPedido = 2
    }
}
