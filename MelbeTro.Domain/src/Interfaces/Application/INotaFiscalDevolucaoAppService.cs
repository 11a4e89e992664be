/*
 * Declares Devolucao operations on NotaFiscal: creating one from dynamic input, listing a client's
 * notes and their items, saving two kinds of adjustment note, checking for a total Devolucao, and
 * cancelling its referenced data.
 */
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotaFiscalDevolucaoAppService
    {
        NotaFiscal IncluirDevolucao(int codigoEmpresa, long codigoLocal, dynamic notaFiscal);
        NotaFiscal IncluirDevolucaoNew(int codigoEmpresa, long codigoLocal, dynamic notaFiscal);

        /// <summary>
        /// tipoOperacao and docFiscal are required; filtro and listaNfeSelecionada default to null.
        /// </summary>
        IQueryable<NotaFiscalDTO> ListarDevolucao(long codigoLocal, long clienteId, int tipoOperacao, bool docFiscal,
                                                  string filtro = null, string listaNfeSelecionada = null);

        NotaFiscalDTO ListarNotaFiscalDevolucao(long codigoLocal, long codigoNotaFiscal);
        IQueryable<NotaFiscalItemDTO> ListarItemDevolucao(long codigoLocal, long notaId);

        NotaFiscal SalvarNotaAjusteAdjudicacao(dynamic notaFiscal);
        NotaFiscal SalvarNotaAjusteRessarcimento(dynamic notaFiscal);
        bool VerificaDevolucaoTotal(long notaFiscalId);

        NotaFiscalDTO ListarNotaFiscalDevolucaoPdvWeb(long codigoLocal, long codigoNotaFiscal);

        /// <summary>
        /// Returns a list of NfeCteReferenciada for the given local and note.
        /// </summary>
        List<NfeCteReferenciada> CancelarDadosDevolucao(long codigoLocal,long notaFiscalId);
    }
}
