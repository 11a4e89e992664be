/*
 * Repository for RetencaoClienteFornecedor entities; the constructor forwards the MelbeTroContext
 * to RepositoryBase without adding behaviour.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class RetencaoClienteFornecedorRepository : RepositoryBase<RetencaoClienteFornecedor>
    {
        public RetencaoClienteFornecedorRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
