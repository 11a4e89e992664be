/*
 * Holds the reply to the NFe service-status query. The base class receives the sent, returned and
 * full strings with the result, and Retorno keeps it typed as retConsStatServ.
 */
using MelbeTro.Domain.Entities.NFe.Servicos.Status;

namespace MelbeTro.Agents.NFe.Retorno
{
    public class RetornoNfeStatusServico : RetornoBasico
    {
        public RetornoNfeStatusServico(string envioStr, string retornoStr, string retornoCompletaStr, retConsStatServ retorno)
            : base(envioStr, retornoStr, retornoCompletaStr, retorno)
        {
            Retorno = retorno;
        }

        public retConsStatServ Retorno { get; set; }
    }
}
