/*
 * Inherits all RepositoryBase lookups, queries and saves for RelatorioParametroJasper to serve
 * IRelatorioParametroJasperRepository, adding nothing of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class RelatorioParametroJasperRepository : RepositoryBase<RelatorioParametroJasper>, IRelatorioParametroJasperRepository
    {
        public RelatorioParametroJasperRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
