/*
 * Saves the payment methods chosen for an order, one PedidoFormaPgto row per DTO, each under the
 * given order code with its fpg_id, cpg_id and amount.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class PedidoFormaPgtoAppService
    {
        private RepositorioBase<PedidoFormaPgto> _repositorioPgto = new RepositorioBase<PedidoFormaPgto>(new BancoDados());

        public bool Incluir(int codigoPedido, List<PedidoFormaPagamentoPdvDTO> formasPagamento)
        {
            foreach (var item in formasPagamento)
            {
                _repositorioPgto.Incluir(new PedidoFormaPgto(codigoPedido, item.fpg_id, item.cpg_id, item.valorPagamento));
            }

            // An empty list writes nothing and still returns true.
            return true;
        }

    }
}
