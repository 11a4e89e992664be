/*
 * Saves an order's items, spreading the order's freight over them in proportion to each item's
 * total and numbering them in list order.
 */
using Grapevine.Server;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class PedidoItemAppService
    {
        public bool Incluir(int codigoPedido, List<PedidoItemPdvDTO> dados, decimal frete)
        {
            RepositorioBase<PedidoItem> _repositorioPedidoItem = new RepositorioBase<PedidoItem>(new BancoDados());

            decimal valorAux = 0;
            //Busco o valor total do pedido para saber o percentual de frete por item
            foreach (PedidoItemPdvDTO itemCalc in dados)
            {
                valorAux += itemCalc.valorTotalItem;
            }
            // Items get sequence numbers 1, 2, 3 and so on, following the list order.
            int ordem = 1;
            // Each item's freight is frete / sum of totals * item total, rounded to 3 places in
            // double: frete 10 with totals 60 and 40 gives 6.000 and 4.000. If the totals sum to
            // zero, the division yields infinity or NaN and the decimal cast throws.
            foreach (PedidoItemPdvDTO item in dados)
            {
                //Calculo do frete
                decimal freteItem = (decimal)Math.Round((decimal.ToDouble(frete) / decimal.ToDouble(valorAux)) * decimal.ToDouble(item.valorTotalItem), 3);

                _repositorioPedidoItem.Incluir(new PedidoItem(codigoPedido, item.pro_id, item.quantidade, item.valorUnitario, 0, item.valorDescontoItem, item.valorTotalItem, null, null, null, 0, 0, 0, item.pdi_valoricms.Value, "", "", freteItem, null, null, null, item.prg_id, item.pro_descricao, item.mgp_descricao, null, null, ordem, null, null));
                ordem++;
            }
            return true;
        }
    }
}
