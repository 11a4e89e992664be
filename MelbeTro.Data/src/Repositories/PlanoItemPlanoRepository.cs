/*
 * Repository for PlanoItemPlano entities; the constructor only forwards the MelbeTroContext to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PlanoItemPlanoRepository : RepositoryBase<PlanoItemPlano>
    {
        public PlanoItemPlanoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
