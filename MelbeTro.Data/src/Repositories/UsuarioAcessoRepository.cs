/*
 * Serves IUsuarioAcessoRepository with the unchanged RepositoryBase operations for UsuarioAcesso,
 * passing its context to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class UsuarioAcessoRepository : RepositoryBase<UsuarioAcesso>, IUsuarioAcessoRepository
    {
        public UsuarioAcessoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
