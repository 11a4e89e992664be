/*
 * Repository for Cheque; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ChequeRepository : RepositoryBase<Cheque>
    {
        public ChequeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
