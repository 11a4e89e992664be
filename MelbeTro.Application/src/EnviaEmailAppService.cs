/*
 * Sends e-mail either through the SMTP account a store has set up for a given purpose, or through
 * a central agent when no such account applies. The public entry points that take a store id first
 * call ConfiguraContaEnvioEmail, which writes the shared SmtpClient settings and
 * EnderecoEmailEnvio. RealizarEnvioEmail then reads that state to build and send a MailMessage.
 * EnviaEmailSistema skips configuration, so it sends with whatever a previous call on the same
 * instance left in place, or through the central agent if nothing was set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text;
using MelbeTro.Agents.MailGun;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using System.IO;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class EnviaEmailAppService : IEnviaEmailAppService
    {
        /// <summary>
        /// Sender address of the configured store account. Null or empty makes RealizarEnvioEmail
        /// hand the message to the central agent.
        /// </summary>
        string EnderecoEmailEnvio;
        /// <summary>
        /// One client per service instance. Its host, port, SSL flag and credentials keep the
        /// values from the last successful account lookup until a later lookup replaces them.
        /// </summary>
        SmtpClient client = new SmtpClient();

        public EnviaEmailAppService()
        {

        }


        /// <summary>
        /// Looks up the active account of the store flagged for the given purpose. When none
        /// matches, EnderecoEmailEnvio is cleared, so a send then uses the central agent.
        /// </summary>
        private void ConfiguraContaEnvioEmail(long localId, FinalidadeEnvioEmail finalidadeEnvio)
        {
            ContasEmailLocal conta = null;
            ContasEmailLocalRepository rep = new ContasEmailLocalRepository(new MelbeTroContext());
            // Any purpose without a case here leaves conta null, so the else branch clears the
            // sender address.
            switch (finalidadeEnvio)
            {
                case FinalidadeEnvioEmail.Nfe:
                    conta = rep.Buscar(c => c.loc_id == localId && c.cel_nfe == true && c.cel_ativo == true);
                    break;

                case FinalidadeEnvioEmail.Boleto:
                    conta = rep.Buscar(c => c.loc_id == localId && c.cel_boleto == true && c.cel_ativo == true);
                    break;

                case FinalidadeEnvioEmail.Cobranca:
                    conta = rep.Buscar(c => c.loc_id == localId && c.cel_cobranca == true && c.cel_ativo == true);
                    break;

                case FinalidadeEnvioEmail.Promocao:
                    conta = rep.Buscar(c => c.loc_id == localId && c.cel_promocao == true && c.cel_ativo == true);
                    break;

                case FinalidadeEnvioEmail.VctoParcela:
                    conta = rep.Buscar(c => c.loc_id == localId && c.cel_vencimentoparcela == true && c.cel_ativo == true);
                    break;
            }


            if (conta != null)
            {
                long provedorId = conta.pem_id;

                ProvedorEmailRepository rep2 = new ProvedorEmailRepository(new MelbeTroContext());
                ProvedorEmail provedorEmail = rep2.BuscarPorId(provedorId);

                // Server settings come from the provider record linked to the account, while the
                // login and sender address come from the account itself.
                client.Host = provedorEmail.pem_enderecoservidor;
                client.Port = provedorEmail.pem_portaservidor;
                client.EnableSsl = provedorEmail.pem_utilizassl;

                EnderecoEmailEnvio = conta.cel_enderecoemail.Endereco;

                NetworkCredential SMTPUserInfo = new NetworkCredential(conta.cel_enderecoemail.Endereco, conta.cel_senha);
                client.Credentials = SMTPUserInfo;
            }
            else
            {
                EnderecoEmailEnvio = null;
            }
        }


        private bool RealizarEnvioEmail(int? empresaId, List<string> emailDestinatario, MailPriority prioridade, string tituloEmail, string textoEmail = "", bool conteudoHtml = true, List<ArquivoAnexoEmail> anexos = null)
        {

            // In the fallback path the empresaId and prioridade arguments are not passed on, and
            // neither the SMTP client nor the company lookup is used.
            if (String.IsNullOrEmpty(EnderecoEmailEnvio))
            {
                return EnviarEmailMelbeTro(tituloEmail, textoEmail, conteudoHtml, emailDestinatario, anexos);
            }



            EmpresaRepository empRepository = new EmpresaRepository(new MelbeTroContext());

            MailMessage email = new MailMessage();

            if (anexos != null)
            {
                foreach (ArquivoAnexoEmail anexo in anexos)
                {
                    // Each attachment wraps its byte array in a memory stream and carries the
                    // stored name and MIME type.
                    Attachment attach = new Attachment(new MemoryStream(anexo.Conteudo), anexo.Nome, anexo.Tipo);
                    email.Attachments.Add(attach);
                }
            }

            // Default display name, replaced by the company's trade name whenever an empresaId is
            // supplied.
            string remetente = "Gestor Web - Solução Inteligente em Gestão do Varejo";

            if (empresaId.HasValue)
            {
                remetente = empRepository.BuscarPorId(empresaId.Value).emp_nomefantasia;
            }


            // MailAddress throws a FormatException if the configured address is malformed.
            email.From = new MailAddress(EnderecoEmailEnvio, remetente);


            // The repository is only needed for the name lookup, so it is disposed before the
            // message is sent.
            empRepository.Dispose();



            foreach (string destino in emailDestinatario)
            {
                email.To.Add(new MailAddress(destino));
            }

            email.Subject = tituloEmail;

            email.Body = @textoEmail;

            email.IsBodyHtml = conteudoHtml;

            email.Priority = prioridade;

            // Subject and body are both encoded as ISO-8859-1 rather than the framework default.
            email.SubjectEncoding = Encoding.GetEncoding("ISO-8859-1");

            email.BodyEncoding = Encoding.GetEncoding("ISO-8859-1");

            try
            {
                client.Send(email);

                return true;
            }
            catch (Exception ex)
            {
                // Any send failure is rethrown, so on this path the method either returns true or
                // throws and never returns false.
                throw ex;
            }



        }


        public bool EnviaEmail(long localId, FinalidadeEnvioEmail finalidadeEnvio, dynamic dadosEnvioEmail, MailPriority prioridade = MailPriority.Normal)
        {

            // Must run first, because it sets the client and sender address that
            // RealizarEnvioEmail relies on.
            ConfiguraContaEnvioEmail(localId, finalidadeEnvio);

            LocalRepository repLoja = new LocalRepository(new MelbeTroContext());
            int empresaId = repLoja.BuscarPorId(localId).emp_id;

            // dadosEnvioEmail is dynamic, and its entries are read through an indexer and their
            // Value property.
            string tituloEmail = dadosEnvioEmail["titulo"].Value;
            string textoEmail = dadosEnvioEmail["conteudo"].Value;
            List<string> arquivosAnexoEmail = new List<string>();

            // Each entry of listaDestinatarios is converted to string, and arquivosAnexoEmail
            // collects these recipient addresses.
            foreach (string email in dadosEnvioEmail.listaDestinatarios)
            {
                arquivosAnexoEmail.Add(email);
            }


            List<ArquivoAnexoEmail> anexos = new List<ArquivoAnexoEmail>();

            foreach (var arq in dadosEnvioEmail.anexos)
            {
                string conteudoBase64 = arq["conteudo"].Value;
                ArquivoAnexoEmail anexoEmail = new ArquivoAnexoEmail();
                anexoEmail.Nome = arq["nome"].Value;
                // The helper takes the MIME type from the attachment string, and the remaining
                // Base64 text is decoded below. Convert.FromBase64String throws a FormatException
                // if that text is not valid Base64.
                anexoEmail.Tipo = Base64Helper.GetMimeTypeFromBase64String(conteudoBase64);

                anexoEmail.Conteudo = Convert.FromBase64String(Base64Helper.GetFileContentFromBase64String(conteudoBase64));

                anexos.Add(anexoEmail);
            }
            
            repLoja.Dispose();
            // HTML body is forced here, whatever the content.
            return RealizarEnvioEmail(empresaId, arquivosAnexoEmail, prioridade, tituloEmail, textoEmail,true,anexos);
        }

        public bool EnviaEmail(long localId, List<string> emailDestinatario, FinalidadeEnvioEmail finalidadeEnvio, List<ArquivoAnexoEmail> anexos, MailPriority prioridade = MailPriority.Normal)
        {
            // Configuration and the company lookup run as in the dynamic overload, but here the
            // recipients and attachments arrive already built.
            ConfiguraContaEnvioEmail(localId, finalidadeEnvio);

            LocalRepository repLoja = new LocalRepository(new MelbeTroContext());
            int empresaId = repLoja.BuscarPorId(localId).emp_id;
            repLoja.Dispose();

            // The subject and body passed on are fixed strings, not taken from any argument.
            return RealizarEnvioEmail(empresaId, emailDestinatario, prioridade,"Teste","Texto do E-mail",true, anexos);
        }

        public bool EnviaEmailSistema(int? empresaId, List<string> emailDestinatario, string tituloEmail, string conteudoEmail, List<ArquivoAnexoEmail> anexos, bool conteudoHtml = true, MailPriority prioridade = MailPriority.Normal)
        {
            return RealizarEnvioEmail(empresaId,emailDestinatario, prioridade, tituloEmail, conteudoEmail,conteudoHtml,anexos);
        }

        public bool EnviarEmailMelbeTro(string titulo, string corpoEmail, bool emailEmHtml, List<string> emailDestinatario, List<ArquivoAnexoEmail> anexos = null)
        {
            // A new agent is created for each call, and its result is returned unchanged.
            EnvioEmailMelbeTro agenteEnvioEmail = new EnvioEmailMelbeTro();

            return agenteEnvioEmail.EnviarEmail(titulo, corpoEmail, emailEmHtml, emailDestinatario, anexos);
        }
    }
}
