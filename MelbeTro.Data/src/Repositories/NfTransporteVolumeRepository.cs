/*
 * Repository for NfTransporteVolume entities; the constructor just forwards the MelbeTroContext to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfTransporteVolumeRepository : RepositoryBase<NfTransporteVolume>
    {
        public NfTransporteVolumeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
