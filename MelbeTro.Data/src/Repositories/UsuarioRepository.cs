/*
 * Exposes RepositoryBase's operations for Usuario under IUsuarioRepository; the constructor only
 * forwards the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class UsuarioRepository : RepositoryBase<Usuario>, IUsuarioRepository
    {
        public UsuarioRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
