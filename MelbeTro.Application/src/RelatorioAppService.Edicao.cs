/*
 * Updates a stored report document from a dynamic payload, after checking who may change it. The
 * report is read from MongoDB by id. System default reports are rejected, and so are requests
 * whose company or place does not match the report's. The report's previous JSON and name are kept
 * as a timestamped snapshot. The new fields are then written, data sources and group are attached,
 * and the whole document is saved back under the same id.
 */
using System;
using System.Xml.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.Entities;
using System.Dynamic;
using System.Web.Script.Serialization;
using MelbeTro.Data.Repositories;
using System.Net.Mail;
using MelbeTro.Domain.Interfaces.Application;
using Newtonsoft.Json;

namespace MelbeTro.Application
{
    public partial class RelatorioAppService : IRelatorioAppService
    {
        /// <summary>
        /// Returns null, and stores nothing, when no report has the given id; otherwise returns the
        /// updated report.
        /// </summary>
        public Relatorio Editar(dynamic dadosRelatorio)
        {
            MongoDbRepository<Relatorio> rel = new MongoDbRepository<Relatorio>();

            Relatorio relEditar = rel.RetornarPorId((Guid)dadosRelatorio.id);

            if (relEditar != null)
            {
                // A report whose company and place ids are both zero is a system default and can
                // never be edited.
                if (relEditar.emp_id == 0 && relEditar.loc_id == 0)
                {
                    throw new Exception("Você não pode alterar um relatório padrão do sistema.");
                }

                // An owner id that is null or zero skips its check. Example: a report with emp_id
                // 5 and loc_id 0 accepts any place but only company 5.
                if (relEditar.emp_id > 0)
                {
                    if (relEditar.emp_id != (int)dadosRelatorio.emp_id)
                    {
                        throw new Exception("Você não tem permissão para alterar este relatório.");
                    }
                }

                if (relEditar.loc_id > 0)
                {
                    if (relEditar.loc_id != (long)dadosRelatorio.loc_id)
                    {
                        throw new Exception("Você não  tem permissão para alterar este relatório.");
                    }
                }

                // The snapshot has to be built before the new JSON and name are written below.
                // historico is replaced rather than appended, so only the version just before this
                // edit is kept.
                dynamic json = new ExpandoObject();

                json.JsonRelatorio = Convert.ToString(relEditar.JsonRelatorio);
                json.Nome = relEditar.Nome;
                json.DataHora = DateTime.Now;

                relEditar.historico = new JavaScriptSerializer().Serialize(json);
                // The nullable casts let the payload clear the report's company or place binding.
                relEditar.emp_id = (int?)dadosRelatorio.emp_id;
                relEditar.loc_id = (long?)dadosRelatorio.loc_id;
                relEditar.DisponivelProducao = dadosRelatorio.finalizar.DisponivelProducao;
                relEditar.JsonRelatorio = Convert.ToString(dadosRelatorio.estruturaRelatorio);
                relEditar.Nome = dadosRelatorio.informacoesBasicas.nome;

                // Both helpers receive the report with the base fields already set and return the
                // instance that is stored.
                relEditar = this.AdicionarDataSources(relEditar, dadosRelatorio);
                relEditar = this.AdicionarGrupo(relEditar, dadosRelatorio);

                rel.Alterar(relEditar.Id, relEditar);
            }

            return relEditar;
        }
    }
}
