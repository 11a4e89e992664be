/*
 * Repository for GrupoModulo; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class GrupoModuloRepository : RepositoryBase<GrupoModulo>
    {
        public GrupoModuloRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
