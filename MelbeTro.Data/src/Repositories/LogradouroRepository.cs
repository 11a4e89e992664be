/*
 * Repository for Logradouro entities that adds no members of its own to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class LogradouroRepository : RepositoryBase<Logradouro>
    {
        public LogradouroRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
