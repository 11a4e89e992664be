/*
 * Lists EnquadramentoIpi records, either all of them, those matching a text filter, or those
 * linked to one CST through the EnquadramentoIpiCst table. Both methods build their own repository
 * on a new context, so results are not tied to any caller's unit of work.
 */
using System;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using System.Collections.Generic;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using MelbeTro.Data.Repositories;

namespace MelbeTro.Application
{
    /// <summary>
    /// Service over EnquadramentoIpi codes. Each call opens its own repository on a fresh
    /// MelbeTroContext.
    /// </summary>
    public class EnquadramentoIpiAppService : IEnquadramentoIpiAppService
    {
        public IQueryable<MelbeTro.Domain.Entities.EnquadramentoIpi> ListarTodos(string filtro = null)
        {
            var bd = new MelbeTro.Data.Repositories.EnquadramentoIpiRepository(new MelbeTro.Data.Context.MelbeTroContext());
            
            // A null or empty filter returns every record unfiltered.
            if (!String.IsNullOrEmpty(filtro))
                return bd.Consultar(e => e.cei_descricao.ToLower().Contains(filtro.ToLower()) || e.cei_id == filtro);
            
            return bd.ListarTodos();
        }

		public IQueryable<EnquadramentoIpi> ListarPorCst(string cst)
        {
            var bd = new MelbeTro.Data.Repositories.EnquadramentoIpiRepository(new MelbeTro.Data.Context.MelbeTroContext());
            var filtros = new List<object>();
            filtros.Add(cst);
            // The {0} placeholder is filled from the filtros list, so cst is passed as a value
            // rather than spliced into the text; only cei_id and cei_descricao are selected.
            return bd.ComandoSql("SELECT EnquadramentoIpi.cei_id, EnquadramentoIpi.cei_descricao from EnquadramentoIpi inner join EnquadramentoIpiCst on (EnquadramentoIpi.cei_id = EnquadramentoIpiCst.cei_id and EnquadramentoIpiCst.cip_id = {0})", filtros);
        }
    }
}
