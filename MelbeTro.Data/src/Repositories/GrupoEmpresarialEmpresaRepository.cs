/*
 * Repository for GrupoEmpresarialEmpresa entities; data access comes entirely from RepositoryBase
 * over MelbeTroContext.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="GrupoEmpresarialEmpresa"/>
    /// </summary>
    public class GrupoEmpresarialEmpresaRepository : RepositoryBase<GrupoEmpresarialEmpresa>, IGrupoEmpresarialEmpresaRepository
    {
        /// <summary>
        /// The context is handed to the base class unchanged; nothing else is stored.
        /// </summary>
        public GrupoEmpresarialEmpresaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
