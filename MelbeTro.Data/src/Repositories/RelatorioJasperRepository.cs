/*
 * Provides RelatorioJasper storage through IRelatorioJasperRepository by inheriting RepositoryBase
 * unchanged and forwarding the context to it.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class RelatorioJasperRepository : RepositoryBase<RelatorioJasper>, IRelatorioJasperRepository
    {
        public RelatorioJasperRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
