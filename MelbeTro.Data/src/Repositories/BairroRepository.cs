/*
 * Repository for Bairro; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class BairroRepository : RepositoryBase<Bairro>
    {
        public BairroRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
