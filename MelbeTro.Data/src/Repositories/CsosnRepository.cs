/*
 * Repository for Csosn; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CsosnRepository : RepositoryBase<Csosn>
    {
        public CsosnRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
