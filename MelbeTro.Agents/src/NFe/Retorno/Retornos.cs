/*
 * Typed results of the NF-e web service calls. Each wrapper passes RetornoBasico four things: the
 * sent message, the NF-e response element taken from the SOAP Body, the whole received envelope
 * and the parsed response. It also keeps that parsed response in a Retorno property typed to its
 * own response class, so callers need no cast.
 */
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Entities.NFe.Servicos.Consulta;
using MelbeTro.Domain.Entities.NFe.Servicos.DistribuicaoDFe;
using MelbeTro.Domain.Entities.NFe.Servicos.Inutilizacao;

namespace MelbeTro.Agents.NFe.Retorno
{
    public class RetornoNFeAutorizacao : RetornoBasico
    {
        public RetornoNFeAutorizacao(string envioStr, string retornoStr, string retornoCompletaStr, retEnviNFe retorno)
            : base(envioStr, retornoStr, retornoCompletaStr, retorno)
        {
            // Retorno starts as the same object the base received; it is settable, and assigning
            // it later does not change what the base holds.
            Retorno = retorno;
        }

        public retEnviNFe Retorno { get; set; }
    }

    public class RetornoNfeConsultaProtocolo : RetornoBasico
    {
        public RetornoNfeConsultaProtocolo(string envioStr, string retornoStr, string retornoCompletaStr, retConsSitNFe retorno)
            : base(envioStr, retornoStr, retornoCompletaStr, retorno)
        {
            Retorno = retorno;
        }

        public retConsSitNFe Retorno { get; set; }
    }

    public class RetornoNfeInutilizacao : RetornoBasico
    {
        public RetornoNfeInutilizacao(string envioStr, string retornoStr, string retornoCompletaStr, retInutNFe retorno)
            : base(envioStr, retornoStr, retornoCompletaStr, retorno)
        {
            Retorno = retorno;
        }

        public retInutNFe Retorno { get; set; }
    }

    public class RetornoNfeDistDFeInt : RetornoBasico
    {
        public RetornoNfeDistDFeInt(string envioStr, string retornoStr, string retornoCompletaStr, retDistDFeInt retorno)
            : base(envioStr, retornoStr, retornoCompletaStr, retorno)
        {
            Retorno = retorno;
        }

        public retDistDFeInt Retorno { get; set; }
    }
}
