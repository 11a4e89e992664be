/*
 * Repository for ArmazemEstoque; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ArmazemEstoqueRepository : RepositoryBase<ArmazemEstoque>
    {
        public ArmazemEstoqueRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
