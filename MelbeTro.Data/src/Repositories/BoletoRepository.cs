/*
 * Repository for Boleto; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class BoletoRepository : RepositoryBase<Boleto>
    {
        public BoletoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
