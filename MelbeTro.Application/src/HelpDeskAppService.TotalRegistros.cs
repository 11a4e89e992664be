/*
 * Counts the help desk rows for one location with a raw SQL count run through a generic
 * repository, and returns that number.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class HelpDeskAppService : IHelpDeskAppService
    {
        public int TotalRegistros(long codigoLocal)
        {
            var dal = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            // The column alias is named like the property that is read from the result row.
            string query = @"select count(hlp_id) as TotalRegistros
                           from helpdesk
                           where loc_id = " + codigoLocal.ToString();

            // A count query yields one row, so First takes it; First would throw on an empty
            // result.
            return dal.ComandoSql(query).First().TotalRegistros;
        }
    }
}
