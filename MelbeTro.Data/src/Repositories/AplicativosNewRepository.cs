/*
 * Repository for AplicativosNew; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class AplicativosNewRepository : RepositoryBase<AplicativosNew>
    {
        public AplicativosNewRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
