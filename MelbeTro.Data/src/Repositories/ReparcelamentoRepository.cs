/*
 * Fulfils IReparcelamentoRepository with the inherited RepositoryBase operations for
 * Reparcelamento entities and adds no members.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class ReparcelamentoRepository : RepositoryBase<Reparcelamento>, IReparcelamentoRepository
    {
        public ReparcelamentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
