/*
 * Repository for OperacaoFiscal entities, built wholly on RepositoryBase over the MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OperacaoFiscalRepository : RepositoryBase<OperacaoFiscal>
    {
        public OperacaoFiscalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
