/*
 * Repository for TributacaoIbsCbs entities; all behaviour is inherited from RepositoryBase over
 * the MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class TributacaoIbsCbsRepository : RepositoryBase<TributacaoIbsCbs>
    {
        public TributacaoIbsCbsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
