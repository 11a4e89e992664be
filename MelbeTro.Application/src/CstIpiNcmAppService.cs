/*
 * Lists CstIpiNcm rows with raw SQL over a new MelbeTroContext, picking one of two cip_id ranges
 * from tipo.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class CstIpiNcmAppService : ICstIpiNcmAppService
    {
        public IQueryable<CstIpiNcm> Listar(string tipo)
        {
            CstIpiNcmRepository cstIpiRepository = new CstIpiNcmRepository(new MelbeTroContext());

            // Only an exact "E" picks ids below '50'. Any other value, including "e", picks ids
            // above '49'. A null tipo throws on Equals.
            string sql =
                tipo.Equals("E") ? "SELECT * FROM cstipincm where cip_id < '50'" : "SELECT * FROM cstipincm where cip_id > '49'";

            return cstIpiRepository.ComandoSql(sql);
        }
    }
}
