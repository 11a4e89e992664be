/*
 * Repository for Estado; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class EstadoRepository : RepositoryBase<Estado>
    {
        public EstadoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
