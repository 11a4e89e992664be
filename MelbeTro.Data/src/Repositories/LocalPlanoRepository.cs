/*
 * Repository of LocalPlano with only the base class's operations, on the given context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class LocalPlanoRepository : RepositoryBase<LocalPlano>
    {
        public LocalPlanoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
