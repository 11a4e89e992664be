/*
 * Exposes RepositoryBase's generic data access for TipoTelefone entities through
 * ITipoTelefoneRepository, adding no members.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TipoTelefoneRepository : RepositoryBase<TipoTelefone>, ITipoTelefoneRepository
    {
        public TipoTelefoneRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
