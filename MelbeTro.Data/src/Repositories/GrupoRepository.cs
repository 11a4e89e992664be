/*
 * Repository for Grupo; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class GrupoRepository : RepositoryBase<Grupo>
    {
        public GrupoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
