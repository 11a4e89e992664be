/*
 * Builds a ticket comment from dynamic request data, passes it to the help-desk backend that
 * matches the given SistemaHelpDesk value, and lists a ticket's comments through the same kind of
 * lookup. After a comment is added, the private helper records a notification marking the ticket
 * as changed.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;

namespace MelbeTro.Application
{
    public partial class HelpDeskAppService : IHelpDeskAppService
    {

        public RetornoAberturaChamadoDTO AdicionarComentario(SistemaHelpDesk sistemaHelpDesk, dynamic dadosComentario, int empresa, long usuario)
        {
            // The comment text goes in hlp_descricaoticket. loc_id is not assigned here, so the
            // notification gets whatever value the DTO or the backend call leaves in it.
            var comentario = new HelpDeskDTO
            {
                hlp_numeroticket = (long)dadosComentario.hlp_numeroticket,
                hlp_descricaoticket = (string)dadosComentario.hlp_novoComentario,
                emp_id = empresa,
                usu_id = usuario,

                anexos = new List<AnexoChamadoDTO>()
            };

            // When no attachments are sent, the list stays empty rather than null, so the backend
            // always receives a collection.
            if (dadosComentario.anexos != null)
            {
                foreach (var anexo in dadosComentario.anexos)
                {
                    // Each field is cast explicitly, so a value of another type fails when the
                    // dynamic call is bound at runtime.
                    var _anexo = new AnexoChamadoDTO
                    {
                        base64 = (string)anexo.base64,
                        nome = (string)anexo.nome,
                        tipoArquivo = (string)anexo.tipoArquivo
                    };

                    comentario.anexos.Add(_anexo);
                }
            }

            // The numeroProtocolo in the returned DTO names the ticket in the notification below.
            var retorno = _helpDesk.Find(
                x => x.SistemaHelpDesk(sistemaHelpDesk)
            ).AdicionarComentariosChamado(comentario);

            // Passing true selects the "ticket changed" message instead of the "ticket opened"
            // one.
            GerarNotificacaoAberturaChamado(
                comentario.loc_id,
                comentario.usu_id,
                retorno.numeroProtocolo,
                true
            );

            return retorno;
        }

        public ListaChamadosDTO ListarComentariosChamados(SistemaHelpDesk sistemaHelpDesk, long numeroChamado)
        {
            ListaChamadosDTO ListaComentariosChamado = _helpDesk.Find(x => x.SistemaHelpDesk(sistemaHelpDesk)).ListarComentariosChamados(numeroChamado);

            return ListaComentariosChamado;
        }

        /// <summary>
        /// The flag chooses the message text: with protocol "123" and false, it reads "Ticket 123
        /// Aberto.". The notification is stored as type 2 with a fixed icon, no action and the
        /// local time.
        /// </summary>
        private void GerarNotificacaoAberturaChamado(long? loc_id, long usu_id, string numeroProtocolo, bool isComentario)
        {

            NotificacaoAppService _notificacao = new NotificacaoAppService();

            var not_descricao = "";
            if (isComentario)
                not_descricao = "Houve mudança no Ticket " + numeroProtocolo + ".";
            else
                not_descricao = "Ticket " + numeroProtocolo + " Aberto.";

            Domain.Entities.Notificacao NotificacaoMaster = new Domain.Entities.Notificacao
            {
                loc_id = loc_id,
                usu_id = usu_id,
                not_descricao = not_descricao,
                not_datahora = DateTime.Now,
                not_tipo = 2,
                not_icone = "zmdi-alert-circle",
                not_acao = null
            };
            _notificacao.Incluir(NotificacaoMaster);
        }
    }
}
