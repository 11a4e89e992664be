/*
 * Repository for Pais entities, relying entirely on RepositoryBase and the MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PaisRepository : RepositoryBase<Pais>
    {
        public PaisRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
