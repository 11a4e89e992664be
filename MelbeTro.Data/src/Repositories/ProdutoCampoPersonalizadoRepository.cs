/*
 * Repository for ProdutoCampoPersonalizado entities; it adds nothing beyond RepositoryBase and the
 * MelbeTroContext it passes through.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ProdutoCampoPersonalizadoRepository : RepositoryBase<ProdutoCampoPersonalizado>
    {
        public ProdutoCampoPersonalizadoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
