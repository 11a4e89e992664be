/*
 * Fulfils ITaxasCartaoCreditoParceladoRepository with the unchanged RepositoryBase operations for
 * TaxasCartaoCreditoParcelado, passing its context to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TaxasCartaoCreditoParceladoRepository : RepositoryBase<TaxasCartaoCreditoParcelado>, ITaxasCartaoCreditoParceladoRepository
    {
        public TaxasCartaoCreditoParceladoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
