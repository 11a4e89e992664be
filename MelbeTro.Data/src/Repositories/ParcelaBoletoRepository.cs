/*
 * Repository for ParcelaBoleto entities, adding nothing of its own to RepositoryBase's members.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ParcelaBoletoRepository : RepositoryBase<ParcelaBoleto>
    {
        public ParcelaBoletoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
