/*
 * Declares the abstract contract for a help-desk integration. It covers checking support for a
 * SistemaHelpDesk, opening tickets, fetching open tickets, and adding or listing comments. It
 * holds no fields or shared logic.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Application
{
    public abstract class HelpDesk
    {
        public abstract bool SistemaHelpDesk(SistemaHelpDesk sistema);
        public abstract RetornoAberturaChamadoDTO AbrirChamado(AberturaChamadoDTO dadosTicket);
        public abstract object RetornaChamadosAbertos(long numeroOctaDesk);
        /// <summary>
        /// The comment payload is typed as object, so each implementation decides what shape it
        /// accepts.
        /// </summary>
        public abstract RetornoAberturaChamadoDTO AdicionarComentariosChamado (object dadosComentario);
        public abstract ListaChamadosDTO ListarComentariosChamados(long numeroChamado);
    }
}
