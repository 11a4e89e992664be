/*
 * Opens a ticket by picking the matching help-desk integration from a fixed list, then sends an
 * opening notification carrying the protocol number that integration returned.
 */
using System.Collections.Generic;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class HelpDeskAppService : IHelpDeskAppService
    {
        List<HelpDesk> _helpDesk;
        public HelpDeskAppService() {

            // List order matters because Find returns the first integration whose check accepts
            // the requested system.
            _helpDesk = new List<HelpDesk>();
            _helpDesk.Add(new HelpDeskOctadesk());
            _helpDesk.Add(new HelpDeskSoftdesk());
        }

        public RetornoAberturaChamadoDTO AbrirChamado(SistemaHelpDesk sistemaHelpDesk, AberturaChamadoDTO dadosTicket)
        {
            var result = _helpDesk.Find(e => e.SistemaHelpDesk(sistemaHelpDesk)).AbrirChamado(dadosTicket);

            // Runs only after the ticket is opened, since it needs the returned protocol number.
            GerarNotificacaoAberturaChamado(dadosTicket.loc_id, dadosTicket.usu_id, result.numeroProtocolo, false);

            return result;
        }
    }
}
