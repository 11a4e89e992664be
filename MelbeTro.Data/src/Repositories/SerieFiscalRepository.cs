/*
 * Gives SerieFiscal entities RepositoryBase's generic data access through ISerieFiscalRepository,
 * adding nothing of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class SerieFiscalRepository : RepositoryBase<SerieFiscal>, ISerieFiscalRepository
    {
        public SerieFiscalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
