/*
 * Opening tickets and adding comments go through a SistemaHelpDesk value and return
 * RetornoAberturaChamadoDTO. Listing is scoped by location, with optional dates, status, paging,
 * ordering, filter and user.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IHelpDeskAppService
    {
        /// <summary>
        /// Abrir chamados no HelpDesk
        /// </summary>
        RetornoAberturaChamadoDTO AbrirChamado(SistemaHelpDesk sistemaHelpDesk, AberturaChamadoDTO dadosTicket);

        /// <summary>
        /// Consultar chamados no HelpDesk
        /// </summary>
        IQueryable<HelpDeskDTO> ListaChamadosUsuarioLogado(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, string status, int? pagina = null, 
                    int? nroRegistros = null, string ordem = null, string filtro = null, long? codigoUsuario = null);

        /// <summary>
        /// Comment data arrives as dynamic, so its members are bound only at run time.
        /// </summary>
        RetornoAberturaChamadoDTO AdicionarComentario(SistemaHelpDesk sistemaHelpDesk, dynamic dadosComentario, int empresa, long usuario);

        /// <summary>
        /// Counts by codigoLocal alone, without the date, status or filter arguments that the
        /// listing takes.
        /// </summary>
        int TotalRegistros(long codigoLocal);

        ListaChamadosDTO ListarComentariosChamados(SistemaHelpDesk sistemaHelpDesk, long numeroChamado);
    }
}
