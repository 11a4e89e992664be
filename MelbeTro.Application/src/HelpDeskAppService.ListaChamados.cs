/*
 * Builds the help-desk ticket list for one location and user. It runs a raw SQL query on the
 * HelpDesk table, then refreshes each row from an external help-desk system when the row has a
 * ticket number and that system returns a ticket. The SQL text is built in stages: fixed columns
 * with location and user filters, a date range bound as {0} and {1}, an optional status list, an
 * optional text or ticket-number filter bound as {2}, and ordering with optional paging. Rows the
 * external lookup does not return are copied from the database as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Collections;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public partial class HelpDeskAppService: IHelpDeskAppService
    {
        /// <summary>
        /// The status argument is a comma-separated list. The ordem argument's first character sets
        /// the sort direction and the rest names the column.
        /// </summary>
        public IQueryable<HelpDeskDTO> ListaChamadosUsuarioLogado(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, string status, int? pagina = null, int? nroRegistros = null, string ordem = null, string filtro = null, long? codigoUsuario = null)
        {
            var _repoDash = new RepositoryBase<HelpDeskDTO>(new MelbeTroContext());
            var retorno = new List<HelpDeskDTO>();
            var parans = new List<object>();

            // The order of parans matters. Index 0 fills {0}, index 1 fills {1}, and a later
            // filter pattern fills {2}.
            parans.Add(dataInicial);

            // A missing end date becomes now, so the range runs up to the current day.
            if (dataFinal == null)
                dataFinal = DateTime.Now;

            parans.Add(dataFinal);

            var comando = @"Select hlp_id, hlp_descricaoticket, hlp_dataabertura, hlp_idticketoctadesk, hlp_tituloticket, hlp_status, hlp_numeroticket,  hlp_empresaselecionada, 
                            hlp_categoriaassunto, hlp_ambiente, hlp_assunto, hlp_linksanexos from HelpDesk " + 
                            " where loc_id = "+codigoLocal.ToString()+" and usu_id = "+codigoUsuario.ToString();

            // Casting to Date compares only the day part, so a ticket opened late on the end day
            // still matches.
            comando += " and cast(hlp_dataabertura as Date) between {0} and {1}";

            if (!string.IsNullOrEmpty(status))
            {
                string auxStatus = null;

                // For example, "1,3," keeps the digits of each non-empty piece, giving "1,3,". The
                // Substring then drops the trailing comma, giving "in(1,3)".
                foreach (var sts in status.Split(','))
                {
                    if (!string.IsNullOrEmpty(sts))
                        auxStatus = auxStatus + TextoHelper.RetornaNumeros(sts)+",";
                }

                comando = comando + " and hlp_status in(" + auxStatus.Substring(0,auxStatus.Length - 1) + ")";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
              // If the filter holds any digit, those digits are taken as a ticket number. For
              // example, "abc12" becomes an exact match on ticket 12, while a filter with no
              // digits becomes a case-insensitive "%text%" search.
              var ticket = !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) : "";

              if (ticket == "")
              {
                // This pattern is the third parameter, so all three ilike conditions share {2}.
                parans.Add("%" + filtro + "%");
                comando = comando + " and (hlp_descricaoticket ilike {2}";
                comando = comando + " or hlp_categoriaassunto ilike {2}";
                comando = comando + " or hlp_nomeusuario ilike {2})";
              }
              else
              {
                comando = comando + " and hlp_numeroticket = " + ticket;
              }

            }

            if (!string.IsNullOrEmpty(ordem))
            {
                // "+hlp_id" gives "ORDER BY hlp_id ASC", and any other first character gives DESC.
                // The column part keeps only word characters and dots. Paging is applied only
                // here, and pages start at 1: page 3 with 20 rows gives OFFSET 40 ROWS FETCH NEXT
                // 20.
                comando = comando + " ORDER BY " + Regex.Replace(ordem.Substring(1,ordem.Length - 1), @"[^\w\.]", "") + " " + (ordem[0] == '+' ? "ASC" : "DESC");
                if (pagina != null && nroRegistros != null)
                    comando = comando + " OFFSET " + ((pagina - 1) * nroRegistros).ToString() + " ROWS FETCH NEXT " + nroRegistros.ToString() + " ROWS ONLY";
            }
            else
                comando += " order by hlp_id desc";

            var result = _repoDash.ComandoSql(comando, parans).ToList();

            var retornoHelpDesk = new List<HelpDeskDTO>();
            var arrayAnexos = new ArrayList();
            var anexos = "";

            foreach (var item in result){

                dynamic helpDesk = null;
                var help = new HelpDeskDTO();
                // The attachment list and string are shared across iterations, so they are reset
                // for each row.
                arrayAnexos.Clear();
                anexos = "";

                // A ticket number of 0 skips the external lookup, so the row falls through to the
                // database copy below.
                if(item.hlp_numeroticket != 0)
                   helpDesk = _helpDesk.Find(e => e.SistemaHelpDesk(Domain.Enuns.SistemaHelpDesk.OctaDesk)).RetornaChamadosAbertos(item.hlp_numeroticket);

                if (helpDesk != null)
                {
                    // Fields are filled only when Editar returns true. Otherwise help keeps its
                    // default values but is still added to the result.
                    if (Editar(helpDesk, item.hlp_id) == true)
                    {
                        help.hlp_id = item.hlp_id;

                        var _app = new EnumAppService();
                        help.hlp_numeroticket = helpDesk.Number;
                        help.hlp_descricaoticket = helpDesk.Description;
                        help.hlp_dataabertura = helpDesk.OpenDate;
                        help.hlp_idticketoctadesk = helpDesk.Id;

                        // The external status and priority names are mapped to local enum keys
                        // through RetornaKeyEnum.
                        help.hlp_status = _app.RetornaKeyEnum("StatusHelpDesk", Convert.ToString(helpDesk.CurrentStatusName));help.hlp_descricaostatus = Convert.ToString(helpDesk.CurrentStatusName);
                        help.usu_id = item.usu_id;help.hlp_nomeusuario = helpDesk.RequesterName;
                        // The company, environment, channel, priority and URL come from the first
                        // interaction's property changes.
                        help.hlp_empresaselecionada = helpDesk.Interactions[0].PropertiesChanges.Empresa;
                        help.hlp_categoriaassunto = helpDesk.TopicGroupName;

                        help.hlp_ambiente = helpDesk.Interactions[0].PropertiesChanges.Ambiente;
                        help.hlp_assunto = helpDesk.TopicName;
                        help.hlp_canalOrigem = helpDesk.Interactions[0].PropertiesChanges.ChannelName;
                        help.hlp_origemticket = helpDesk.CustomField.origem_ticket;
                        help.hlp_prioridade = _app.RetornaKeyEnum("PrioridadeHelpDesk", Convert.ToString(helpDesk.Interactions[0].PropertiesChanges.PriorityName));
                        help.hlp_descricaoprioridade = ((MelbeTro.Domain.Enuns.PrioridadeHelpDesk)help.hlp_prioridade).retornaDescricao();
                        help.hlp_classificacao = (int)_app.RetornaKeyEnum("ClassificacaoHelpDesk", Convert.ToString(helpDesk.TypeName));
                        help.hlp_descricaoclassificacao = Convert.ToString(helpDesk.TypeName);
                        help.hlp_urlpagina = helpDesk.Interactions[0].PropertiesChanges.URL;

                        // Attachment URLs are serialized as a JSON array string. With no
                        // attachments, the field stays an empty string.
                        if (helpDesk.Interactions[0].Attachments != null)
                        {
                            foreach (var chave in helpDesk.Interactions[0].Attachments)
                            {
                                arrayAnexos.Add(chave.Url);
                            }

                            anexos = JsonConvert.SerializeObject(arrayAnexos);
                        }

                        help.hlp_linksanexos = anexos;

                    }
                }
                else
                {
                    help.hlp_id = item.hlp_id;
                    help.hlp_numeroticket = item.hlp_numeroticket;
                    help.hlp_descricaoticket = item.hlp_descricaoticket;
                    help.hlp_dataabertura = item.hlp_dataabertura;
                    help.hlp_idticketoctadesk = item.hlp_idticketoctadesk;
                    help.hlp_status = item.hlp_status;
                    // The status description comes from the local enum value stored in the row.
                    help.hlp_descricaostatus = (((Domain.Enuns.StatusHelpDesk)item.hlp_status).retornaDescricao());
                    help.usu_id = item.usu_id;
                    help.hlp_nomeusuario = item.hlp_nomeusuario;
                    help.hlp_empresaselecionada = item.hlp_empresaselecionada;
                    help.hlp_categoriaassunto = item.hlp_categoriaassunto;
                    help.hlp_ambiente = item.hlp_ambiente;
                    help.hlp_assunto = item.hlp_assunto;
                    help.hlp_canalOrigem = item.hlp_canalOrigem;
                    help.hlp_origemticket = item.hlp_origemticket;
                    help.hlp_prioridade = item.hlp_prioridade;
                    help.hlp_urlpagina = item.hlp_urlpagina;
                    help.hlp_linksanexos =item.hlp_linksanexos;
                }

                retornoHelpDesk.Add(help);

            }
            // The list is already materialized, so any further query operators run in memory.
            return retornoHelpDesk.AsQueryable();
        }
    }
}
