/*
 * Exposes RepositoryBase's generic operations for Plano entities under IPlanoRepository; the
 * constructor only forwards the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class PlanoRepository : RepositoryBase<Plano>, IPlanoRepository
    {
        public PlanoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
