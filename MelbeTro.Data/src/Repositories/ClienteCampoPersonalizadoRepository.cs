/*
 * Repository for ClienteCampoPersonalizado entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ClienteCampoPersonalizadoRepository : RepositoryBase<ClienteCampoPersonalizado>
    {
        public ClienteCampoPersonalizadoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
