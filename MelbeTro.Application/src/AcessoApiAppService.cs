/*
 * Looks up the API access row that a plan grants for a given controller name. It joins plan items
 * to access rows in raw SQL and returns the first match.
 */
using System;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Interfaces.Application;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Services;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;

namespace MelbeTro.Application
{
    public class AcessoApiAppService : IAcessoApiAppService
    {
        public AcessoApi RetornaAcessoApi(int codigoPlano, string nomeController)
        {
            AcessoApiRepository repositorio = new AcessoApiRepository(new MelbeTroContext());
            List<Object> sqlWhere = new List<object>();
            sqlWhere.Add(codigoPlano);
            sqlWhere.Add(nomeController);
            // {0} and {1} are filled from sqlWhere in the order the values were added, so
            // codigoPlano must stay first and nomeController second.
            String sql = @" select acessoapi.api_id, acessoapi.itp_id, acessoapi.api_controller
                         from itemplano
                         inner join planoitemplano on (planoitemplano.itp_id = itemplano.itp_id)
                         inner join acessoapi on (acessoapi.itp_id = itemplano.itp_id)
                         where planoitemplano.pla_id = {0} and acessoapi.api_controller = {1}";
            // Only the first matching row is used; when no row matches, the default is returned.
            return repositorio.ComandoSql(sql, sqlWhere).FirstOrDefault();
        }
    }
}
