/*
 * Inherits RepositoryBase's generic operations for SetorEstoque to fulfil ISetorEstoqueRepository,
 * with no added members.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class SetorEstoqueRepository : RepositoryBase<SetorEstoque>, ISetorEstoqueRepository
    {
        public SetorEstoqueRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
