using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="NfItemComissao"/>
    /// </summary>
    public class NfItemComissaoRepository : RepositoryBase<NfItemComissao>, INfItemComissaoRepository
    {
        /// <summary>
        /// Uses the shared context, so changes are saved together with the other repositories on
        /// that context.
        /// </summary>
        public NfItemComissaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
