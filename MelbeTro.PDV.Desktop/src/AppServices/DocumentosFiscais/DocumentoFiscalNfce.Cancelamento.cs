/*
 * Cancels an issued fiscal invoice through the remote API and, once the authority's reply is
 * accepted, reverses the sale's local effects. CancelarVenda chooses the cancel endpoint from the
 * invoice model stored locally, posts the key, protocol and justification, then reads the event
 * reply. On an accepted status it marks the invoice cancelled, reverses installments, card
 * receipts, cash and advance movements, records a cancellation event and deletes
 * referenced-document rows. Results come back as message strings, and only the success text begins
 * with "OK|".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Util;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        public override string CancelarVenda(string chave, string protocolo, string justificativa)
        {
            pdvLista = _pdvRepositoy.ListarTodos();
            // First throws when no PDV row exists, and because this runs before the try, that
            // exception reaches the caller instead of becoming a message.
            var pdv = pdvLista.First();

            var _client = new Http();
            var urlSocket = "";
            dynamic cancelar = new System.Dynamic.ExpandoObject();
            cancelar.chave = chave;
            cancelar.protocolo = protocolo;
            cancelar.justificativa = justificativa;
               

            var repNotaFiscalModelo = new RepositorioBase<NotaFiscal>(new BancoDados());
            var nf = repNotaFiscalModelo.Buscar(x => x.ntf_chavenfe == chave);
            // Model 65 goes to CancelarNfce and every other model goes to Cancelar; both send the
            // first PDV's loc_id as the location code. A missing local invoice makes nf null here,
            // also outside the try.
            if (Convert.ToInt32(TextoHelper.RetornaNumeros(nf.ntf_modelo)) == 65)
            {
                urlSocket = Program.ApiMelbeTro + "nfe/CancelarNfce?codigoLocal=" + pdv.loc_id.ToString();
            }
            else
            {
                urlSocket = Program.ApiMelbeTro + "nfe/Cancelar?codigoLocal=" + pdv.loc_id.ToString();
            }
            // The tuple carries the HTTP status in Item1 and the response body in Item2.
            var rest = _client.Post(urlSocket, cancelar);
            var notaCancelada = false;
            try
            {
                if (rest.Item1 == HttpStatusCode.OK)
                {
                    retEnvEvento retNFe = new JavaScriptSerializer().Deserialize<retEnvEvento>(rest.Item2);
                    // Only the first retEvento entry is checked. Codes 135, 573 and 218 all run
                    // the local reversal, and any other status returns the authority's xMotivo
                    // text unchanged.
                    if (retNFe.retEvento[0].infEvento.cStat == 135 || retNFe.retEvento[0].infEvento.cStat == 573 || retNFe.retEvento[0].infEvento.cStat == 218)
                    {
                        var repNotaFiscal = new RepositorioBase<NotaFiscal>(new BancoDados());
                        var notaFiscal = repNotaFiscal.Buscar(x => x.ntf_chavenfe == chave);
                        // Status 2 is written before any reversal runs. If a later step throws,
                        // the catch reports that the invoice is cancelled but the reversal is incomplete.
                        notaFiscal.ntf_status = (int)StatusNotaFiscalPdv.Cancelada;
                        repNotaFiscal.Editar(notaFiscal);
                        // From here on, any exception makes the catch report a cancelled invoice
                        // with an incomplete reversal instead of asking for a retry.
                        notaCancelada = true;

                        ContaPagarReceberAppService _contaPagarReceberAppService = new ContaPagarReceberAppService();
                        _contaPagarReceberAppService.EstornarParcelas(notaFiscal.Id.Value);

                        RecebimentoCartaoAppService _recebimentoCartaoAppService = new RecebimentoCartaoAppService();
                        _recebimentoCartaoAppService.Excluir(notaFiscal.Id, notaFiscal.ntf_id);

                        MovimentoCaixaAppService _movimentoCaixaAppService = new MovimentoCaixaAppService();
                        _movimentoCaixaAppService.Cancelar(notaFiscal.Id.Value);

                        int nSeqEvento = 0;
                        var dhEvento = DateTime.Now;

                        var repEventosNfe = new RepositorioBase<EventosNfe>(new BancoDados());
                        List<EventosNfe> eventoNfe = repEventosNfe.Consultar<EventosNfe>(e => e.evt_chavenfe == chave, null).ToList();
                        if (eventoNfe != null)
                        {
                            // The new event's sequence is the count of events already stored for
                            // this key plus one, so two earlier events give sequence 3.
                            nSeqEvento = eventoNfe.Count;
                        }
                        nSeqEvento++;
                        // dhRegEvento from the reply is parsed with Convert.ToDateTime, so a
                        // malformed value throws after the invoice is already marked cancelled.
                        EventosNfe eventosNfe = new EventosNfe(chave, MelbeTro.Data.Local.Enum.TipoRecepcaoEvento.Cancelamento, dhEvento, nSeqEvento, justificativa, Convert.ToDateTime(retNFe.retEvento[0].infEvento.dhRegEvento), protocolo);
                        repEventosNfe.Incluir(eventosNfe);

                        AntecipacaoMovimentoAppService _antecipacaoMovimentoAppService = new AntecipacaoMovimentoAppService();
                        _antecipacaoMovimentoAppService.EstornarMovimentoAntecipacao(notaFiscal.ntf_id);
 

                        var repNfceRef = new RepositorioBase<NfeCteReferenciada>(new BancoDados());
                        var repNfceItemRef = new RepositorioBase<NfeCteReferenciadaItem>(new BancoDados());
                        var nfceRef = repNfceRef.Buscar(n => n.ntf_id == notaFiscal.ntf_id);
                        List<NfeCteReferenciadaItem> nfceItemRef = repNfceItemRef.Consultar<NfeCteReferenciadaItem>(n => n.ntf_id == notaFiscal.ntf_id, null).ToList();
                        // Item rows are deleted before their header row, and only when a header
                        // exists for this invoice.
                        if (nfceRef != null)
                        {
                            if (nfceItemRef.Count > 0)
                            {
                                foreach (NfeCteReferenciadaItem nfItemRef in nfceItemRef)
                                {
                                    repNfceItemRef.Deletar(nfItemRef);
                                }
                            }
                            repNfceRef.Deletar(nfceRef);
                        }
                        return "OK|Nota Fiscal de Consumidor CANCELADA!";                    }
                    return retNFe.retEvento[0].infEvento.xMotivo;
                }
                else
                {
                    // A non-OK HTTP status leaves the local invoice untouched, so retrying is
                    // possible.
                    return "Não conseguimos cancelar esta Nota Fiscal de Consumidor! Tente Novamente";
                }
            }
            catch(Exception ex)
            {
                // notaCancelada tells apart failures before and after the status write, which
                // decides whether a retry is advised.
                if (notaCancelada)
                {
                    return "Nota Fiscal de Consumidor CANCELADA, mas houve falha ao estornar os lançamentos. Não cancele novamente: " + ex.Message;
                }
                return "Não conseguimos cancelar esta Nota Fiscal de Consumidor! Tente Novamente";
            }                       
        }
    }
}
