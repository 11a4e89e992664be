/*
 * Repository for Parcelamento entities, built entirely on RepositoryBase over the MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ParcelamentoRepository : RepositoryBase<Parcelamento>
    {
        public ParcelamentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
