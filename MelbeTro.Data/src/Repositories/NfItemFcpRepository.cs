using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="NfItemFcp"/>
    /// </summary>
    public class NfItemFcpRepository : RepositoryBase<NfItemFcp>, INfItemFcpRepository
    {
        /// <summary>
        /// Binds RepositoryBase to NfItemFcp. All behaviour is inherited.
        /// </summary>
        public NfItemFcpRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
