using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="GrupoEmpresarial"/>
    /// </summary>
    public class GrupoEmpresarialRepository : RepositoryBase<GrupoEmpresarial>, IGrupoEmpresarialRepository
    {
        /// <summary>
        /// Inherits all operations. Member companies go through GrupoEmpresarialEmpresaRepository.
        /// </summary>
        public GrupoEmpresarialRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
