/*
 * Repository for MvaOrigemDestino entities that adds nothing of its own to RepositoryBase's
 * behaviour.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class MvaOrigemDestinoRepository : RepositoryBase<MvaOrigemDestino>
    {
        public MvaOrigemDestinoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
