/*
 * Repository for BandeiraCartaoIntegracao entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class BandeiraCartaoIntegracaoRepository : RepositoryBase<BandeiraCartaoIntegracao>
    {
        public BandeiraCartaoIntegracaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
