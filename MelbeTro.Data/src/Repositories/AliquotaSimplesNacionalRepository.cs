/*
 * Repository for AliquotaSimplesNacional entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class AliquotaSimplesNacionalRepository : RepositoryBase<AliquotaSimplesNacional>
    {
        public AliquotaSimplesNacionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
