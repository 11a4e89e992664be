/*
 * Updates a stored help-desk ticket from a dynamic payload. The ticket is loaded by id, and each
 * field is copied from the payload through its setter. Named status, classification and priority
 * values are turned into enum keys. Attachment URLs are gathered into one JSON string. The ticket
 * is then saved and committed, and a notification is raised for it.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.ComponentModel;

using MelbeTro.Helpers;

using MelbeTro.Domain.Interfaces.Application;


using System.Collections;
using Newtonsoft.Json;

namespace MelbeTro.Application
{
    public partial class HelpDeskAppService : IHelpDeskAppService
    {
        public bool Editar(dynamic dadosHelpDesk, long idHelpDesk)
        {
            // The repository gets its own new context, so the lookup, edit and commit below all
            // run on that one context.
            HelpDeskRepository hlpRepository = new HelpDeskRepository(new MelbeTroContext());
            var helpDesk = hlpRepository.BuscarPorId(idHelpDesk);
            // When no ticket has this id, nothing is changed or notified.
            if(helpDesk != null)
            {
                var enumApp = new EnumAppService();

                helpDesk.Set_hlpAmbiente((string)dadosHelpDesk.CustomField.ambiente);
                helpDesk.Set_hlpAssunto((string)dadosHelpDesk.TopicName);
                helpDesk.Set_hlpCanalOrigem((string)dadosHelpDesk.ChannelName);
                // TopicGroupName fills both the category here and the group further down.
                helpDesk.Set_hlpCategoriaAssunto((string)dadosHelpDesk.TopicGroupName);
                // The status name is looked up by enum type name and cast to the enum, and the
                // same is done for classification and priority.
                helpDesk.Set_hlpStatus((StatusHelpDesk)enumApp.RetornaKeyEnum("StatusHelpDesk", Convert.ToString(dadosHelpDesk.CurrentStatusName)));
                helpDesk.Set_hlpClassificacao((ClassificacaoHelpDesk)enumApp.RetornaKeyEnum("ClassificacaoHelpDesk", Convert.ToString(dadosHelpDesk.TypeName)));
                helpDesk.Set_hlpDataConclusao((DateTime?)dadosHelpDesk.dataConclusao);
                helpDesk.Set_hlpDescricaoTicket((string)dadosHelpDesk.Description);
                helpDesk.Set_hlpEmailusuario((string)dadosHelpDesk.RequesterMail);
                helpDesk.Set_hlpEmpresaSelecionada((string)dadosHelpDesk.Interactions[0].PropertiesChanges.Empresa);
                helpDesk.Set_hlpGrupo((string)dadosHelpDesk.TopicGroupName);
                helpDesk.Set_hlpIdTicketOctaDesk((string)dadosHelpDesk.Id);
                helpDesk.Set_hlpNomeUsuario((string)dadosHelpDesk.RequesterName);
                helpDesk.Set_hlpNumeroTicket((long)dadosHelpDesk.Number);
                helpDesk.Set_hlpOrganizacao((string)dadosHelpDesk.OrganizationName);
                helpDesk.Set_hlpOrigemTicket((string)dadosHelpDesk.CustomField.origem_ticket);
                helpDesk.Set_hlpPrioridade((PrioridadeHelpDesk)enumApp.RetornaKeyEnum("PrioridadeHelpDesk", Convert.ToString(dadosHelpDesk.PriorityName)));
                helpDesk.Set_hlpTelefone((string)dadosHelpDesk.telefone);
                helpDesk.Set_hlpTitulolTicket((string)dadosHelpDesk.FirstInteraction.InternalComment.Title);
                helpDesk.Set_hlpUrlPagina((string)dadosHelpDesk.CustomField.url);

                // Collects the URLs from every interaction. For example, interactions holding one
                // and two attachments give three URLs.
                var listaURLsAnexos = new ArrayList();
                foreach (var attach in dadosHelpDesk.Interactions)
                    foreach(var anexo in attach.Attachments)
                        listaURLsAnexos.Add(anexo.Url);
                // The URL list is stored as a JSON array string, so an empty list is stored as
                // "[]".
                helpDesk.Set_hlpLinksanexos(Newtonsoft.Json.JsonConvert.SerializeObject(listaURLsAnexos));

                // The changes reach the store only once Commit runs, so Editar must come first.
                hlpRepository.Editar(helpDesk);
                hlpRepository.Commit();

                GerarNotificacaoAberturaChamado(helpDesk.loc_id, helpDesk.usu_id, helpDesk.hlp_numeroticket.ToString(), true);

            }
            // Returns true both when the ticket was updated and when no ticket was found.
            return true;
        }

    }
}
