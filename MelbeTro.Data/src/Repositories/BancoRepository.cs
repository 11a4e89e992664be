/*
 * Repository for Banco; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class BancoRepository : RepositoryBase<Banco>
    {
        public BancoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
