using System.Collections.Generic;

namespace MelbeTro.Domain.Entities.Logs
{
    //criado para gravar as alterações nos pedidos
    public class Pedido : MongoEntityBase
    {
        public MelbeTro.Domain.Entities.Pedido PedidoLog { get; set; }
        /// <summary>
        /// Items are held apart from PedidoLog, so they must be filled in separately.
        /// </summary>
        public List<PedidoItem> ItensLog { get; set; }
    }
}
