/*
 * Repository for BoletoCarteira; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class BoletoCarteiraRepository : RepositoryBase<BoletoCarteira>
    {
        public BoletoCarteiraRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
