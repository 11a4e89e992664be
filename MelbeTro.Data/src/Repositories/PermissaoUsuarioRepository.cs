/*
 * Repository for PermissaoUsuario entities; the constructor passes the MelbeTroContext to
 * RepositoryBase unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PermissaoUsuarioRepository : RepositoryBase<PermissaoUsuario>
    {
        public PermissaoUsuarioRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
