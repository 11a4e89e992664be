using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="NfItemDifal"/>
    /// </summary>
    public class NfItemDifalRepository : RepositoryBase<NfItemDifal>, INfItemDifalRepository
    {
        /// <summary>
        /// Generic repository. No own members beyond the inherited ones.
        /// </summary>
        public NfItemDifalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
