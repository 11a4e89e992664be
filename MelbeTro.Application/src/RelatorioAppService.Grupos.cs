/*
 * Builds a report's group list from dynamic request data, creating new groups through the group
 * service and loading existing ones by id.
 */
using MelbeTro.Data;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web;
using System.Dynamic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.Entity;

namespace MelbeTro.Application
{
    public partial class RelatorioAppService : IRelatorioAppService
    {

        private Relatorio AdicionarGrupo(Relatorio relatorio, dynamic dadosRelatorio)
        {
            // Replaces any groups already on the report, so the result holds only the groups
            // listed in the incoming data.
            relatorio.Grupos = new List<GrupoRelatorio>();

            var grupoApp = new GrupoRelatorioAppService();

            foreach (var item in dadosRelatorio.informacoesBasicas.listaGrupo)
            {
                if (item.novo == true)
                {
                    // New groups take the report's emp_id and loc_id before they are created.
                    item.emp_id = relatorio.emp_id;
                    item.loc_id = relatorio.loc_id;
                    GrupoRelatorio retorno = grupoApp.Incluir(item);
                    relatorio.Grupos.Add(retorno);
                }
                else
                {
                    // Entries not marked new must carry an id that casts to Guid, or the cast
                    // throws.
                    var retorno = grupoApp.BuscarPorId((Guid)item.id);
                    relatorio.Grupos.Add(retorno);
                }


            }

            return relatorio;
        }
    }
}
