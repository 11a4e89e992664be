/*
 * Exposes RepositoryBase's lookups, queries and saves for TaxasBandeirasFaturamento through
 * ITaxasBandeirasFaturamentoRepository, forwarding only the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TaxasBandeirasFaturamentoRepository : RepositoryBase<TaxasBandeirasFaturamento>, ITaxasBandeirasFaturamentoRepository
    {
        public TaxasBandeirasFaturamentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
