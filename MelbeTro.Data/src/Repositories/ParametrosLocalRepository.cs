/*
 * Repository for ParametrosLocal entities that only forwards its MelbeTroContext to RepositoryBase
 * unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ParametrosLocalRepository : RepositoryBase<ParametrosLocal>
    {
        public ParametrosLocalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
