/*
 * Repository for Cfop; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CfopRepository : RepositoryBase<Cfop>
    {
        public CfopRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
