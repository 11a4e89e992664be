/*
 * Repository for BandeiraCartao; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class BandeiraCartaoRepository : RepositoryBase<BandeiraCartao>
    {
        public BandeiraCartaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
