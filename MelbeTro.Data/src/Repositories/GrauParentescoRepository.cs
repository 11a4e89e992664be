/*
 * Repository for GrauParentesco; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class GrauParentescoRepository : RepositoryBase<GrauParentesco>
    {
        public GrauParentescoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
