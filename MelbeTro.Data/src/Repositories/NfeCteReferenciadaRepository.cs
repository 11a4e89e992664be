/*
 * Repository for NfeCteReferenciada entities that adds no members beyond those of RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfeCteReferenciadaRepository : RepositoryBase<NfeCteReferenciada>
    {
        public NfeCteReferenciadaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
