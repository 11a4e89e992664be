/*
 * Returns the id of the starting order status: the local StatusPedido row whose stp_statusanterior
 * is null, meaning it has no previous status.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class StatusPedidoAppService
    {
        private RepositorioBase<StatusPedido> _repositorio = new RepositorioBase<StatusPedido>(new BancoDados());

        public long RetornaStatusInicial()
        {
            return _repositorio.Buscar(s => s.stp_statusanterior == null).stp_id;           
        }
    }
}
