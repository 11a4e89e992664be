/*
 * Stores, lists and deletes per-user notifications in a MongoDB collection through
 * MongoDbRepository<Notificacao>, and builds warning notifications about a location's NF-e
 * certificate expiry and about invoice numbers that can be made void (inutilização). Every method
 * creates its own repository instance, so the class keeps no state between calls and its methods
 * can be called in any order. The listing methods filter by user, optionally by location, and in
 * the "day" variants by a window from midnight today up to the moment of the call, sorting newest
 * first. The two private generators read configuration, location and company data from other
 * services and repositories, may e-mail the location, and then insert a notification.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace MelbeTro.Application
{
    public class NotificacaoAppService : INotificacaoAppService
    {
        /// <summary>
        /// Each field is read from the dynamic argument by name, so a missing or mistyped member
        /// fails only when the call runs, not at compile time. usu_id is cast explicitly to long,
        /// and a null or empty not_acao is stored as null rather than as an empty string. The
        /// method has no path that returns false; it returns true once the repository insert comes
        /// back.
        /// </summary>
        public bool Incluir(dynamic notificacao)
        {
            MongoDbRepository<Notificacao> mongoDbHelper = new MongoDbRepository<Notificacao>();

            var novaNotificacao = new Notificacao
            {
                usu_id = (long)notificacao.usu_id,
                loc_id = notificacao.loc_id,
                not_descricao = notificacao.not_descricao,
                not_datahora = notificacao.not_datahora,
                not_tipo = notificacao.not_tipo,
                not_icone = notificacao.not_icone,
                not_acao = string.IsNullOrEmpty(notificacao.not_acao) ? null : notificacao.not_acao
            };

            mongoDbHelper.Incluir(novaNotificacao);
            return true;
        }

        /// <summary>
        /// Inserts the given entity as it is, with no field normalisation, unlike the dynamic
        /// overload, which turns an empty not_acao into null.
        /// </summary>
        public bool Incluir(Notificacao notificacao)
        {
            MongoDbRepository<Notificacao> mongoDbHelper = new MongoDbRepository<Notificacao>();

            mongoDbHelper.Incluir(notificacao);
            return true;
        }

        /// <summary>
        /// codigoUsuario is an int here but is compared with the long usu_id, while ListarTodos
        /// takes a long.
        /// </summary>
        public IQueryable<Notificacao> ListarDoDia(int codigoUsuario, long? codigoLocal)
        {
            MongoDbRepository<Notificacao> mongoDbHelper = new MongoDbRepository<Notificacao>();
            // Both ends of the window are exclusive, so a notification stamped exactly at midnight
            // or exactly at the captured DateTime.Now is left out. A call at 14:30 returns items
            // with not_datahora strictly between 00:00 and 14:30 today, and anything dated later
            // today is not returned.
            DateTime dataInicial = DateTime.Today;
            DateTime dataFinal = DateTime.Now;

            IList<Notificacao> notificacoes = new List<Notificacao>();
            if (codigoLocal.HasValue)
            {
                notificacoes = mongoDbHelper.BuscarPor(n => n.usu_id == codigoUsuario
                                                && n.loc_id == codigoLocal
                                                && n.not_datahora > dataInicial
                                                && n.not_datahora < dataFinal).OrderByDescending(n => n.not_datahora).ToList();
            }
            else
            {
                notificacoes = mongoDbHelper.BuscarPor(n => n.usu_id == codigoUsuario
                                                && n.not_datahora > dataInicial
                                                && n.not_datahora < dataFinal).OrderByDescending(n => n.not_datahora).ToList();
            }

            // AsQueryable wraps the materialised list, so any further filtering or paging by the
            // caller runs in memory rather than as a new database query.
            return notificacoes.AsQueryable();
        }

        /// <summary>
        /// With no location, the user's notifications from every location are returned; with one,
        /// only that location's. No date limit applies, and the newest come first.
        /// </summary>
        public IQueryable<Notificacao> ListarTodos(long codigoUsuario, long? codigoLocal)
        {
            MongoDbRepository<Notificacao> mongoDbHelper = new MongoDbRepository<Notificacao>();

            IList<Notificacao> notificacoes = new List<Notificacao>();
            if (codigoLocal.HasValue)
            {
                notificacoes = mongoDbHelper.BuscarPor(n => n.usu_id == codigoUsuario && n.loc_id == codigoLocal).OrderByDescending(n => n.not_datahora).ToList();
            }
            else
            {
                notificacoes = mongoDbHelper.BuscarPor(n => n.usu_id == codigoUsuario).OrderByDescending(n => n.not_datahora).ToList();
            }
            return notificacoes.AsQueryable();
        }

        /// <summary>
        /// Loads the document by its Guid and passes the loaded entity to the repository's Excluir,
        /// then returns true once that call comes back.
        /// </summary>
        public bool Excluir(Guid codigoNotificacao)
        {
            MongoDbRepository<Notificacao> mongoDbHelper = new MongoDbRepository<Notificacao>();
            Notificacao notificacao = mongoDbHelper.RetornarPorId(codigoNotificacao);
            mongoDbHelper.Excluir(notificacao);
            return true;
        }

        /// <summary>
        /// Deletes the user's notifications one by one, with one repository call per document. An
        /// empty result skips the loop and still returns true.
        /// </summary>
        public bool ExcluirTodos(long codigoUsuario)
        {
            MongoDbRepository<Notificacao> mongoDbHelper = new MongoDbRepository<Notificacao>();
            IList<Notificacao> notificacoes = new List<Notificacao>();

            notificacoes = mongoDbHelper.BuscarPor(n => n.usu_id == codigoUsuario).ToList();
            if (notificacoes.Count > 0)
            {
                for (int i = 0; i < notificacoes.Count; i++)
                {
                    mongoDbHelper.Excluir(notificacoes[i]);
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same midnight-to-now window as ListarDoDia and deletes each match individually,
        /// oldest first. Notifications outside the window are kept, including any dated later
        /// today.
        /// </summary>
        public bool ExcluirTodosDia(long codigoUsuario)
        {
            MongoDbRepository<Notificacao> mongoDbHelper = new MongoDbRepository<Notificacao>();
            DateTime dataInicial = DateTime.Today;
            DateTime dataFinal = DateTime.Now;
            IList<Notificacao> notificacoes = new List<Notificacao>();

            notificacoes = mongoDbHelper.BuscarPor(n => n.usu_id == codigoUsuario
                                                && n.not_datahora > dataInicial
                                                && n.not_datahora < dataFinal).OrderBy(n => n.not_datahora).ToList();
            if (notificacoes.Count > 0)
            {
                for (int i = 0; i < notificacoes.Count; i++)
                {
                    mongoDbHelper.Excluir(notificacoes[i]);
                }
            }

            return true;
        }

        public void GerarNotificacoesDoDia(long usuarioId, DateTime? ultimoLogin)
        {
            // Runs only when there is no recorded last login or when it fell on an earlier
            // calendar day. A last login yesterday at 23:59 passes this check, but one today at
            // 00:01 does not, because .Date drops the time of day.
            if (!ultimoLogin.HasValue || ultimoLogin.Value.Date < DateTime.Now.Date)
            {
                UsuarioAppService usuarioAppService = new UsuarioAppService();
                IList<Local> locais = usuarioAppService.ListaUsuarioLocal(usuarioId).ToList();
                foreach (Local local in locais)
                {
                }
            }
        }

        //Notificação do certificado
        private void GerarNotificacaoCertificadoDigitalEmpresa(long usuarioId, long codigoLocal)
        {
            // The NF-e configuration, the location and the company are all loaded before the
            // configuration is checked. The company is found through the location's emp_id, and
            // each repository gets its own new MelbeTroContext.
            MongoDbRepository<Notificacao> mongoDbHelper = new MongoDbRepository<Notificacao>();
            LocalConfigNFe localConfigNFe = new LocalConfigNfeAppService().RetornaConfiguracaoNfe(codigoLocal);
            Local local = new LocalRepository(new MelbeTroContext()).BuscarPorId(codigoLocal);
            Empresa emp = new EmpresaRepository(new MelbeTroContext()).BuscarPorId(local.emp_id);
            if (localConfigNFe != null)
            {
                if (localConfigNFe.lcn_certificadoa1 != null || string.IsNullOrEmpty(localConfigNFe.lcn_senhacertificado))
                {
                    // Any exception inside this block, such as failing to open the certificate
                    // with the stored password, is caught and discarded, so that run produces
                    // neither an e-mail nor a notification.
                    try
                    {
                        //Certificado A1
                        X509Certificate2 x509 = new X509Certificate2(localConfigNFe.lcn_certificadoa1, localConfigNFe.lcn_senhacertificado);
                        // The expiry is read as text and parsed back with Convert.ToDateTime, so
                        // the parse follows the current culture's date format.
                        string dataVencimento = x509.GetExpirationDateString();
                        DateTime data = Convert.ToDateTime(dataVencimento).ToLocalTime();

                        // This branch covers a certificate whose expiry has already passed, so
                        // intervalo here is the time since expiry, zero or positive.
                        if (data <= DateTime.Now.ToLocalTime())
                        {
                            TimeSpan intervalo = DateTime.Now.ToLocalTime() - data;

                            // The e-mail goes only to the location's single address, and only when
                            // that address is present and the location is active. The notification
                            // below is inserted regardless of either condition.
                            if (!string.IsNullOrEmpty(local.loc_email.Endereco) && local.loc_ativo)
                            {
                                EnviaEmailAppService enviaMail = new EnviaEmailAppService();
                                List<string> strPara = new List<string>();
                                strPara.Add(local.loc_email.Endereco);
                                string strMsgCertificadoA1 = String.Format("O certificado digital de sua empresa (e-CNPJ) está vencido {0} dias. \r\n" +
                                                        "                                                        Desta forma não é possível realizar emissão de notas fiscais. <br />\r\n" +
                                                        "                                                        Nome Fantasia: {1}<br />\r\n" +
                                                        "                                                        Razão Social: {2}<br />\r\n" +
                                                        "                                                        Local: {3}<br />\r\n" +
                                                        "                                                        CNPJ: {4}<br />\r\n" +
                                                        "                                                        Data do Vencimento: {5}", intervalo.Days, emp.emp_nomefantasia, emp.emp_razaosocial, local.loc_descricao, local.loc_cnpj.Numero, localConfigNFe.lcn_validadecertificado);
                                enviaMail.EnviarEmailMelbeTro("Vencimento Certificado Digital!", strMsgCertificadoA1, true, strPara);
                            }

                            // Nothing checks for an existing "expired" notification for this
                            // location, so each call adds another one. intervalo.Days counts whole
                            // days only: an expiry 2 days and 20 hours ago reads as 2.
                            var notificacao = new Notificacao
                            {
                                loc_id = codigoLocal,
                                not_datahora = DateTime.Now,
                                not_icone = "zmdi-alert-circle",
                                not_tipo = 1,
                                usu_id = usuarioId,
                                not_descricao = "O certificado digital de sua empresa (e-CNPJ) está vencido a " + intervalo.Days + " dias. Desta forma não é possível realizar emissão de notas fiscais.",
                                not_acao = "melbetro.configuracaoEnvioNfe-manutencao"
                            };
                            mongoDbHelper.Incluir(notificacao);
                        }
                        else
                        {
                            // The expiry is still ahead here, so intervalo is positive. Days
                            // truncates, so 7 days and 23 hours left gives 7.
                            TimeSpan intervalo = data - DateTime.Now.ToLocalTime();
                            // With less than a full day left, Days is 0, so no warning is produced
                            // in the final day before expiry.
                            if (intervalo.Days > 0)
                            {
                                // Warnings fire at exactly 30 and 15 days out and on each day from
                                // 7 down to 1; at 20 or 8 days nothing happens. For example, an
                                // expiry 15 days and 3 hours away gives Days 15, which sends the
                                // e-mail and stores the notification.
                                if (intervalo.Days == 30 || intervalo.Days == 15 || intervalo.Days <= 7)
                                {
                                    //Enviar E-mail para clientes
                                    if (!string.IsNullOrEmpty(local.loc_email.Endereco) && local.loc_ativo)
                                    {
                                        EnviaEmailAppService enviaMail = new EnviaEmailAppService();
                                        List<string> strPara = new List<string>();
                                        strPara.Add(local.loc_email.Endereco);//Principal
                                        string strMsgCertificadoA1 = String.Format("O certificado digital de sua empresa (e-CNPJ) irá vencer em {0} dias. \r\n" +
                                                        "                                                        Desta forma não é possível realizar emissão de notas fiscais. <br />\r\n" +
                                                        "                                                        Nome Fantasia: {1}<br />\r\n" +
                                                        "                                                        Razão Social: {2}<br />\r\n" +
                                                        "                                                        Local: {3}<br />\r\n" +
                                                        "                                                        CNPJ: {4}<br />\r\n" +
                                                        "                                                        Data do Vencimento: {5}", intervalo.Days, emp.emp_nomefantasia, emp.emp_razaosocial, local.loc_descricao, local.loc_cnpj.Numero, localConfigNFe.lcn_validadecertificado);
                                        enviaMail.EnviarEmailMelbeTro("Vencimento Certificado Digital!", strMsgCertificadoA1, true, strPara);
                                    }
                                    //Gerar notificação muro
                                    var notificacao = new Notificacao
                                    {
                                        loc_id = codigoLocal,
                                        not_datahora = DateTime.Now,
                                        not_icone = "zmdi-alert-circle",
                                        not_tipo = 1,
                                        usu_id = usuarioId,
                                        not_descricao = "O certificado digital de sua empresa (e-CNPJ) irá vencer em " + intervalo.Days + " dias.",
                                        not_acao = "melbetro.configuracaoEnvioNfe-manutencao"
                                    };
                                    // Stored even when no e-mail was sent. Unlike the expired
                                    // case, its text carries only the day count.
                                    mongoDbHelper.Incluir(notificacao);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void GerarNotificacaoInutilizacao(long usuarioId, long localId)
        {
            MongoDbRepository<Notificacao> mongoDbHelper = new MongoDbRepository<Notificacao>();

            //Verificar se está dentro do prazo de inutilização (Legislação diz que dia 10, se for 07/04 a data final é 17/04)
            if (DateTime.Now.Day <= 10)
            {
                // Reached only on days 1 to 10 of the month; from day 11 onward nothing is counted
                // or stored.
                NotaFiscalAppService notaFiscalAppService = new NotaFiscalAppService();

                int qtdeNotasPossiveisInutilizacao = 0;
                //Listar notas do padrão rejeitadas
                qtdeNotasPossiveisInutilizacao = notaFiscalAppService.ListarRejeitadasInutilizacao(localId).Count();
                //Listar notas em digitação
                //A) Buscar até 30 dias atrás - Legislação informa que deve buscar além dos 30 dias em digitação
                DateTime dataRetroativa = DateTime.Today;
                dataRetroativa = dataRetroativa.AddDays(-30);
                // Both calls pass the same cutoff date, once as the second argument and once as
                // the third. Their counts are added to the rejected count, and the total is the
                // number shown in the message.
                qtdeNotasPossiveisInutilizacao += notaFiscalAppService.ListarNfEmDigitacaoInutilizacao(localId, dataRetroativa, null).Count();
                //B) Buscar mais de 30 dias atrás
                qtdeNotasPossiveisInutilizacao += notaFiscalAppService.ListarNfEmDigitacaoInutilizacao(localId, null, dataRetroativa).Count();

                // When the total is zero, no notification is created.
                if (qtdeNotasPossiveisInutilizacao > 0)
                {
                    //Gerar notificação já especificando a cor que a notificação deverá exibir (amarelo / critico)
                    string notificacao_mensagem = "Existem " + qtdeNotasPossiveisInutilizacao.ToString() + " números de NF-e/NFC-e que podem ser Inutilizados, o prazo legal termina ";
                    // Counts the days left until the 10th: on day 7 the text ends with "em 3
                    // dias.", while on day 10 the difference is 0 and it ends with " HOJE!"
                    // instead.
                    if ((10 - DateTime.Now.Day) > 0)
                    {
                        notificacao_mensagem = notificacao_mensagem + " em " + (10 - DateTime.Now.Day).ToString() + " dias.";
                    }
                    else
                    {
                        notificacao_mensagem = notificacao_mensagem + " HOJE!";
                    }

                    // Same icon and not_tipo as the certificate warnings, but with a different
                    // not_acao key.
                    var notificacao = new Notificacao
                    {
                        loc_id = localId,
                        not_datahora = DateTime.Now,
                        not_icone = "zmdi-alert-circle",
                        not_tipo = 1,
                        usu_id = usuarioId,
                        not_descricao = notificacao_mensagem,
                        not_acao = "melbetro.inutilizacao-nfe"
                    };

                    mongoDbHelper.Incluir(notificacao);
                }
            }
        }
    }
}
