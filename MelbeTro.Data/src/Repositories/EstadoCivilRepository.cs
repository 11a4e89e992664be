/*
 * Repository for EstadoCivil; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class EstadoCivilRepository : RepositoryBase<EstadoCivil>
    {
        public EstadoCivilRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
