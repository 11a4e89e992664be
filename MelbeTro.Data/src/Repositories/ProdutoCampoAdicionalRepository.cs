/*
 * Repository for ProdutoCampoAdicional entities that relies wholly on RepositoryBase and the
 * supplied MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ProdutoCampoAdicionalRepository : RepositoryBase<ProdutoCampoAdicional>
    {
        public ProdutoCampoAdicionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
