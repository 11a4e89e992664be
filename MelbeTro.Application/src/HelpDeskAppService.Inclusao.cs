/*
 * Turns a dynamic help-desk ticket payload into a HelpDesk entity and stores it. Attachment URLs
 * from the first interaction are gathered into a JSON array string. Type, status and priority
 * names are mapped to enum keys through EnumAppService.RetornaKeyEnum. The entity is then inserted
 * and committed through a repository built on its own new context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Dynamic;
using System.Web;

namespace MelbeTro.Application
{
    public partial class HelpDeskAppService : IHelpDeskAppService
    {
        public bool Incluir(dynamic dadosHelpDesk, long codigoLocal, long idUsuario)
        {
            
            // A new context is created for each call, so this insert and commit use only this
            // call's repository.
            HelpDeskRepository p_repositorioHelpDesk = new HelpDeskRepository(new MelbeTroContext());
            var attachmentsUrls = new ArrayList();
            // Stays an empty string when the first interaction has no attachments; URLs "a" and
            // "b" become ["a","b"].
            string attachmentsJson = "";
            if (dadosHelpDesk.Interactions[0].Attachments != null)
            {
                foreach (dynamic attachment in dadosHelpDesk.Interactions[0].Attachments)
                {
                    attachmentsUrls.Add(attachment.Url);
                }
                attachmentsJson = JsonConvert.SerializeObject(attachmentsUrls);
            }

            var enumAppService = new EnumAppService();
            
            // Each cast on the dynamic payload is resolved at runtime, so a value of an unexpected
            // type throws here. For the three enum fields, the name is first converted to a
            // string, then its key is looked up by enum name.
            var p_chamadoHelpDesk = new Domain.Entities.HelpDesk((string)dadosHelpDesk.Id, codigoLocal, (long)dadosHelpDesk.Number, (string)dadosHelpDesk.TopicName, (string)dadosHelpDesk.ChannelName, 
                (string)dadosHelpDesk.CustomField.origem_ticket, (string)dadosHelpDesk.TopicGroupName, (string)dadosHelpDesk.TopicGroupName, (string)dadosHelpDesk.OrganizationName, 
                (string)dadosHelpDesk.Interactions[0].PropertiesChanges.Empresa, (string)dadosHelpDesk.RequesterName, (string)dadosHelpDesk.RequesterMail, (string)dadosHelpDesk.CustomField.url, 
                (string)dadosHelpDesk.CustomField.ambiente, 
                (ClassificacaoHelpDesk)enumAppService.RetornaKeyEnum("ClassificacaoHelpDesk", System.Convert.ToString(dadosHelpDesk.TypeName)),
                (StatusHelpDesk)enumAppService.RetornaKeyEnum("StatusHelpDesk", System.Convert.ToString(dadosHelpDesk.CurrentStatusName)),
                (PrioridadeHelpDesk)enumAppService.RetornaKeyEnum("PrioridadeHelpDesk", System.Convert.ToString(dadosHelpDesk.PriorityName)),
                (string)dadosHelpDesk.Description, (string)dadosHelpDesk.FirstInteraction.InternalComment.Title,
                (string)dadosHelpDesk.telefone, idUsuario, 
                (DateTime)dadosHelpDesk.OpenDate, (System.DateTime?)dadosHelpDesk.dataConclusao, Convert.ToString(attachmentsJson));

            p_repositorioHelpDesk.Inserir(p_chamadoHelpDesk);
            // Commit comes after Inserir so that the staged ticket is saved in this call.
            p_repositorioHelpDesk.Commit();
            // Returns true whenever no exception was thrown; failures reach the caller as
            // exceptions, not as false.
            return true;

        }
    }
}
