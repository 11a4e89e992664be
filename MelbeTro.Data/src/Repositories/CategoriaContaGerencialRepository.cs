/*
 * Repository for CategoriaContaGerencial entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CategoriaContaGerencialRepository : RepositoryBase<CategoriaContaGerencial>
    {
        public CategoriaContaGerencialRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
