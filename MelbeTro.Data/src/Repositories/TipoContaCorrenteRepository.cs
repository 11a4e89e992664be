/*
 * Serves ITipoContaCorrenteRepository by inheriting RepositoryBase's operations for
 * TipoContaCorrente entities and forwarding the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TipoContaCorrenteRepository : RepositoryBase<TipoContaCorrente>, ITipoContaCorrenteRepository
    {
        public TipoContaCorrenteRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
