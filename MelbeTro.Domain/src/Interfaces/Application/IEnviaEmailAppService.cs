/*
 * Declares e-mail sending in three forms: per local with explicit recipients and attachments, per
 * local with a dynamic payload, or system-wide with a nullable empresa, title and content. Each
 * overload defaults priority to MailPriority.Normal, and EnviaEmailSistema sends the content as
 * HTML unless conteudoHtml is false.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IEnviaEmailAppService
    {
        bool EnviaEmail(long localId, List<string> emailDestinatario, FinalidadeEnvioEmail finalidadeEnvio, List<ArquivoAnexoEmail> anexos, System.Net.Mail.MailPriority prioridade = System.Net.Mail.MailPriority.Normal);

        bool EnviaEmail(long localId, FinalidadeEnvioEmail finalidadeEnvio, dynamic dadosEnvioEmail, System.Net.Mail.MailPriority prioridade = System.Net.Mail.MailPriority.Normal);

        bool EnviaEmailSistema(int? empresaId, List<string> emailDestinatario, string tituloEmail, string conteudoEmail, List<ArquivoAnexoEmail> anexos, bool conteudoHtml = true, System.Net.Mail.MailPriority prioridade = System.Net.Mail.MailPriority.Normal);
    }
}
