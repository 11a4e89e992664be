/*
 * Repository for BoletoConvenio; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class BoletoConvenioRepository : RepositoryBase<BoletoConvenio>
    {
        public BoletoConvenioRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
