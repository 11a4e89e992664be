/*
 * Reads CstPisCofins records over a new MelbeTroContext. One query filters them by description
 * text, and the other chooses an id range with raw SQL based on tipo.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class CstPisCofinsAppService : ICstPisCofinsAppService
    {
        public IQueryable<CstPisCofins> Listar(string filtro = null)
        {
            CstPisCofinsRepository pisCofinsRepository = new CstPisCofinsRepository(new MelbeTroContext());
            if (!string.IsNullOrEmpty(filtro))
            {
                // Case-insensitive substring match on the description only; ids are not searched.
                return pisCofinsRepository.Consultar(c => c.cpc_descricao.ToLower().Contains(filtro.ToLower()));
            }

            return pisCofinsRepository.ListarTodos();
        }

        public IQueryable<CstPisCofins> ListarEntradaSaida(string tipo)
        {
            var pisCofinsRepository = new CstPisCofinsRepository(new MelbeTroContext());

            // An exact "E" selects ids above '49'. Any other value selects ids below '50' plus
            // '99'. The ids are compared as quoted text.
            string sql = tipo == "E" ? "SELECT * FROM cstpiscofins WHERE cpc_id > '49' " : "SELECT * FROM cstpiscofins WHERE (cpc_id < '50' or cpc_id = '99')";

            List<object> parametros = new List<object>();
            parametros.Add(sql);

            return pisCofinsRepository.ComandoSql(sql, parametros);
        }
    }
}
