/*
 * Holds the reply to an NFe event submission. The base class takes the sent, returned and full
 * strings plus the retEnvEvento result, which Retorno keeps typed, alongside the procEventoNFe
 * list.
 */
using System.Collections.Generic;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;

namespace MelbeTro.Agents.NFe.Retorno
{
    public class RetornoRecepcaoEvento : RetornoBasico
    {
        public RetornoRecepcaoEvento(string envioStr, string retornoStr, string retornoCompletaStr, retEnvEvento retorno, List<procEventoNFe> procEventosNFe)
            : base(envioStr, retornoStr, retornoCompletaStr, retorno)
        {
            Retorno = retorno;
            // Stored exactly as passed in, with no copy or null check.
            ProcEventosNFe = procEventosNFe;
        }

        public retEnvEvento Retorno { get; set; }
        public List<procEventoNFe> ProcEventosNFe { get; set; }
    }
}
