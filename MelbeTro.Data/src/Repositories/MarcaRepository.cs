/*
 * Repository for Marca entities, relying entirely on RepositoryBase and the given MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class MarcaRepository : RepositoryBase<Marca>
    {
        public MarcaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
