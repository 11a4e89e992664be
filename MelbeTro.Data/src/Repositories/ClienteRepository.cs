/*
 * Repository for Cliente; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ClienteRepository : RepositoryBase<Cliente>
    {
        public ClienteRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
