/*
 * Builds the sync download payload of PedidoFormaPgto entries for one company, reached by
 * following each entry's Pedido to its Local's emp_id. It returns either all of them or only those
 * synchronized after a given moment.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Application
{
    public class PedidoFormaPgtoAppService : EntidadeDownloadAppService, IPedidoFormaPgtoAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {

            var retornoSincro = new RetornoSincroDTO();
            var repository_pedidoForma = new PedidoFormaPgtoRepository(new MelbeTroContext());

            // Without a date every matching entry is sent. With one, only entries whose
            // data_sincro is strictly later are included.
            if (dataSincro == null)
            {
                retornoSincro.dados = repository_pedidoForma.Consultar(p => p.Pedido.Local.emp_id == codigoEmpresa); //todos
            }
            else
            {
                retornoSincro.dados = repository_pedidoForma.Consultar(p => p.Pedido.Local.emp_id == codigoEmpresa && p.data_sincro > dataSincro); //do período
            }

            // total is fixed at 1 regardless of how many entries were found.
            retornoSincro.total = 1;
            return retornoSincro;
        }

    }
}
