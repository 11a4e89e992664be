/*
 * Repository for ClasseTributaria; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ClasseTributariaRepository : RepositoryBase<ClasseTributaria>
    {
        public ClasseTributariaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
