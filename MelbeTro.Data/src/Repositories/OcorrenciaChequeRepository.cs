/*
 * Repository for OcorrenciaCheque entities, relying entirely on RepositoryBase and the supplied
 * MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OcorrenciaChequeRepository : RepositoryBase<OcorrenciaCheque>
    {
        public OcorrenciaChequeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
