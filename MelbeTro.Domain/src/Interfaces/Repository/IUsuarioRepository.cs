/*
 * Repository contract for Usuario entities, adding no members beyond IRepositoryBase.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;

namespace MelbeTro.Domain.Interfaces.Repository
{
    public interface IUsuarioRepository : IRepositoryBase<Usuario>
    {
    }
}
