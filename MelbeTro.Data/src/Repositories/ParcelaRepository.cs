/*
 * Repository for Parcela entities; the constructor hands the MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ParcelaRepository : RepositoryBase<Parcela>
    {
        public ParcelaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
