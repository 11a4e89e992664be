/*
 * Repository for PaginaItemPlano entities; the constructor passes the MelbeTroContext to
 * RepositoryBase unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PaginaItemPlanoRepository : RepositoryBase<PaginaItemPlano>
    {
        public PaginaItemPlanoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
