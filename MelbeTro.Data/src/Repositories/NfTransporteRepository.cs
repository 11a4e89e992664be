/*
 * Repository for NfTransporte entities, relying only on RepositoryBase and the given
 * MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfTransporteRepository : RepositoryBase<NfTransporte>
    {
        public NfTransporteRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
