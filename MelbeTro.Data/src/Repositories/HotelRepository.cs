/*
 * Repository for Hotel; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class HotelRepository : RepositoryBase<Hotel>
    {
        public HotelRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
