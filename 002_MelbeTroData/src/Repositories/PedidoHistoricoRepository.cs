using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PedidoHistoricoRepository : RepositoryBase<PedidoHistorico>
    {
        public PedidoHistoricoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
