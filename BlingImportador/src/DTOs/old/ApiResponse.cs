/*
 * Maps an older response layout where orders sit under Retorno.Pedidos, each wrapped in a Pedido
 * property, with none of these left null by default.
 */
namespace BlingImportador.DTOs.old
{
    public class ApiResponseOld
    {
        public Retorno Retorno { get; set; } = new Retorno();
    }

    public class Retorno
    {
        public List<ApiResponsePedido> Pedidos { get; set; } = [];
    }

    public class ApiResponsePedido
    {
        public PedidoResponseOld Pedido { get; set; } = new PedidoResponseOld();
    }
}
