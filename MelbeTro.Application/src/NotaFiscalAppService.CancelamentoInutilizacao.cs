/*
 * Cancels fiscal notes, deletes imported notes, issues correction letters and voids number ranges,
 * each time by delegating to a new NfeAppService. Cancelar and ExcluirNfImp first load the note
 * through a repository with its own new context and throw if it is missing. They then pick the
 * service call from the note's fiscal flag, model and status. A successful cancellation goes on to
 * undo the note's side records: commissions, card receipts, advance movements and installments of
 * its payable/receivable account.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.DTO.NFe;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities.NFe.Servicos.Inutilizacao;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {
        public Object Cancelar(dynamic notaFiscal)
        {
            // retorno decides whether the side records are reversed; resultado is what the caller
            // gets back.
            bool retorno = false;
            object resultado;
            NotaFiscalRepository _repNotaFiscal = new NotaFiscalRepository(new Data.Context.MelbeTroContext());

            NotaFiscal notaF = _repNotaFiscal.BuscarPorId((long)notaFiscal.ntf_id);

            if (notaF == null)
            {
                throw new Exception("Nota Fiscal não encontrada na base de dados para realizar o cancelamento!");
            }

            var moduleNFe = new NfeAppService();

            if (notaF.ntf_docfiscal)
            {
                // Only notes stored with status 100 go through the event-based cancellation;
                // fiscal notes with any other status fall back to CancelarNfLS.
                if (notaF.ntf_cstat == 100)
                {
                    retEnvEvento envCancelamento = null;

                    // A model other than "55" or "65" leaves envCancelamento null, so retorno
                    // stays false and the method returns false.
                    if (notaF.ntf_modelo == "55")
                    {
                        envCancelamento = (retEnvEvento)moduleNFe.Cancelar(notaF.loc_id, notaF.ntf_chavenfe, (string)notaFiscal.justificativa, int.Parse(notaF.ntf_modelo));
                    } else if (notaF.ntf_modelo == "65")
                    {
                        envCancelamento = (retEnvEvento)moduleNFe.CancelarNfce(notaF.loc_id, notaF.ntf_chavenfe, notaF.ntf_protocolonfe, (string)notaFiscal.justificativa);
                    }

                    resultado = envCancelamento;

                    // Success needs a first event whose cStat is 135, 573 or 218; any other code,
                    // or an empty event list, counts as failure.
                    if (envCancelamento != null && envCancelamento.retEvento != null && envCancelamento.retEvento.Any() && (envCancelamento.retEvento[0].infEvento.cStat == 135 || envCancelamento.retEvento[0].infEvento.cStat == 573 || envCancelamento.retEvento[0].infEvento.cStat == 218))
                    {
                        retorno = true;
                    }
                }
                else
                {
                    retorno = moduleNFe.CancelarNfLS(notaF.loc_id, notaF.ntf_id);
                    resultado = retorno;
                }

            }
            else
            {
                retorno = moduleNFe.CancelarNfLS(notaF.loc_id, notaF.ntf_id);
                resultado = retorno;
            }

            // Reversal runs only after a confirmed cancellation, in this order: commissions, card
            // receipts, advance movements, then installments.
            if (retorno)
            {
                ComissaoAppService _comissaoAppService = new ComissaoAppService();
                _comissaoAppService.cancelarComissao(notaF.ntf_id);

                RecebimentoCartaoAppService _recebimentoCartaoAppService = new RecebimentoCartaoAppService();
                _recebimentoCartaoAppService.ExcluirPorNota(notaF.ntf_id);

                AntecipacaoMovimentoRepository _repAntecipacaoMovimento = new AntecipacaoMovimentoRepository(new Data.Context.MelbeTroContext());

                // ToList loads every matching movement before the loop edits them, and each
                // movement is committed on its own.
                foreach (var mvtAntecipacao in _repAntecipacaoMovimento.Consultar(m => m.ntf_id == notaF.ntf_id).ToList())
                {
                    mvtAntecipacao.anm_estornado = true;

                    _repAntecipacaoMovimento.Editar(mvtAntecipacao);
                    _repAntecipacaoMovimento.Commit();
                }

                ContaPagarReceberRepository _repContaPagarReceber = new ContaPagarReceberRepository(new Data.Context.MelbeTroContext());

                var contaPagarReceber = _repContaPagarReceber.Buscar(c => c.ntf_id == notaF.ntf_id);

                // With no account linked to the note, no installments are reversed.
                if (contaPagarReceber != null)
                {
                    ParcelaRepository _repParcela = new ParcelaRepository(new Data.Context.MelbeTroContext());

                    foreach (var parcela in _repParcela.Consultar(c => c.cpr_id == contaPagarReceber.cpr_id).ToList())
                    {
                        parcela.SetPrc_Estornado(true);

                        _repParcela.Editar(parcela);
                        _repParcela.Commit();
                    }
                }
            }
            else
            {
                // A failed cancellation returns false rather than the service response, so callers
                // see the retEnvEvento only on success.
                resultado = retorno;
            }

            return resultado;
        }

        public Object ExcluirNfImp(dynamic notaFiscal)
        {
            bool retorno = false;
            NotaFiscalRepository _repNotaFiscal = new NotaFiscalRepository(new Data.Context.MelbeTroContext());

            NotaFiscal notaF = _repNotaFiscal.BuscarPorId((long)notaFiscal.ntf_id);

            if (notaF == null)
            {
                throw new Exception("Nota Fiscal não encontrada na base de dados para realizar o cancelamento!");
            }

            var moduleNFe = new NfeAppService();

            // Only imported notes are deleted, meaning fiscal model "55" notes with ntf_tiponota
            // 1; every other note returns false without a call.
            if (notaF.ntf_docfiscal)
            {
                if (notaF.ntf_modelo == "55")
                {
                    if (notaF.ntf_tiponota == 1)
                    {
                        // The ids passed here come from the dynamic input, not from the loaded
                        // note.
                        retorno = moduleNFe.ExcluirNfImportada((long)notaFiscal.loc_id, (long)notaFiscal.ntf_id);
                    }
                }
            }

            return retorno;
        }

        public Object EmitirCartaCorrecao(dynamic notaFiscal)
        {
            NotaFiscalRepository _repNotaFiscal = new NotaFiscalRepository(new Data.Context.MelbeTroContext());

            NotaFiscal notaF = _repNotaFiscal.BuscarPorId((long)notaFiscal.ntf_id);

            var moduleNFe = new NfeAppService();
            string textoCorrecao = notaFiscal.textoCorrecao;

            // Line breaks in the correction text become pipes, so "a\nb" is sent as "a|b"; a "\r"
            // before each "\n" stays in the text.
            textoCorrecao = textoCorrecao.Replace("\n", "|");

            // The access key comes from the input object, and no check runs before the correction
            // letter is sent.
            return moduleNFe.EmitirCartaCorrecao((long)notaFiscal.loc_id, (string)notaFiscal.ntf_chavenfe, textoCorrecao);
        }

        public List<retInutNFe> InutilizarNumeracaoNFe(long codigoLocal, long usuarioId, List<InutilizacaoNFeDTO> dadosInutilizacao)
        {
            var moduleNFe = new NfeAppService();

            // The location, user and ranges are passed on unchanged, and the list of results comes
            // back as the service returns it.
            return moduleNFe.InutilizarNumeracao(codigoLocal, usuarioId, dadosInutilizacao);
        }
    }
}
