/*
 * Repository for GrupoMenu; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class GrupoMenuRepository : RepositoryBase<GrupoMenu>
    {
        public GrupoMenuRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
