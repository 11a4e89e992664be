/*
 * Reparcels existing instalments into a newly created payable/receivable document, all within one
 * unit of work. Reparcelar takes the next "R" document number from the highest one already stored
 * and has ContasPagarReceberAppService create the new document and its parcels. Then, for each old
 * parcel, it marks the parcel Reparcelada, registers a current-account movement for its open
 * balance, and writes a Reparcelamento row linked to the new parcels. Last, it stamps the new
 * document with an observation listing the old parcel numbers and with the "R" number, then
 * commits; any exception rolls the unit of work back and is rethrown.
 */
using System;
using System.Linq;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using MelbeTro.Data.UoW;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using System.Linq.Expressions;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace MelbeTro.Application
{
public class ReparcelamentoAppService : IReparcelamentoAppService
    {
        /// <summary>
        /// dadosParcelas is dynamic, so every member read from it (parcelasAntigas, pessoa.pes_id,
        /// prc_id, cpr_id, the value fields) is bound at run time; a missing member throws inside
        /// the try and leads to the rollback.
        /// </summary>
        public bool Reparcelar(long codigoLocal,dynamic dadosParcelas)
        {
            using (var unitOfWork = new UnitOfWork())
            {
                try
                {
                    ContaPagarReceberRepository _contaPagarReceberRepository = new ContaPagarReceberRepository(unitOfWork.contexto);
                    ContasPagarReceberAppService _contasPagarReceberAppService = new ContasPagarReceberAppService(unitOfWork.contexto);
                    ContaPagarReceber doc = null;                
                    // Cleared before the new document is created; the real number is assigned near
                    // the end, once the loop has run.
                    dadosParcelas.cpr_numeroDocumento = "";
                    string cpr_Observacao = "Reparcelamento das Parcelas nº ";

                    // Runs on its own MelbeTroContext rather than the unit of work's context.
                    // Example: if the highest stored number is "R00000041", the query yields
                    // "00000041", this converts to 41, and reparc becomes 42.
                    Int64 reparc = Convert.ToInt64(RetornaUltimoReparcelamento());
                    reparc++;
                    // Differs from cpr_Observacao only by case: this one holds the document
                    // number, e.g. 42 becomes "R00000042", and the other holds the observation
                    // text.
                    string cpr_observacao = "R" + Convert.ToString(reparc).PadLeft(8, '0');

                   doc = _contasPagarReceberAppService.IncluirParcelas(codigoLocal, dadosParcelas);
                   // Stays false when IncluirParcelas returns null; the commit below still runs in
                   // that case.
                   bool retorno = false;
                    if (doc != null)
                    {
                        ParcelaRepository _parcelaRepository = new ParcelaRepository(unitOfWork.contexto);
                        // These are the parcels of the newly created document; every
                        // Reparcelamento row written in the loop is linked to all of them.
                        var todosOsReparcelamentosOriginais = _parcelaRepository.Consultar(p => p.cpr_id == doc.cpr_id).ToList();
                        foreach (dynamic v in dadosParcelas.parcelasAntigas)
                        {
                            RepositoryBase<Parcela> _parcelaRepository2 = new RepositoryBase<Parcela>(unitOfWork.contexto);
                            Parcela parcela1 = _parcelaRepository2.BuscarPorId((long)v.prc_id);
                            // Each old parcel number is followed by ", ", so parcels 3 and 4 give
                            // "Reparcelamento das Parcelas nº 3, 4, ".
                            cpr_Observacao = cpr_Observacao + parcela1.prc_numeroparcela.ToString() + ", ";
                            if (parcela1 != null)
                            {
                                DateTime data = DateTime.Now;
                               
                                ContaPagarReceberRepository _contaPagarReceberRepository2 = new ContaPagarReceberRepository(unitOfWork.contexto);
                                // The old parcel's own document; its number, ntf_id and nfp_id are
                                // copied into the movement below.
                                ContaPagarReceber doc2 = _contaPagarReceberRepository2.BuscarPorId((int)v.cpr_id);
                                parcela1.SetPrc_Status(MelbeTro.Domain.Enuns.StatusParcela.Reparcelada);
                                MelbeTro.Domain.DTO.API.MovimentoContaCorrente mcc = new MelbeTro.Domain.DTO.API.MovimentoContaCorrente();
                                mcc.cpr_numerodocumento = doc.cpr_numerodocumento;
                                mcc.ctcdestino = null;
                                mcc.ctcorigem = null;
                                mcc.mcc_datahora = null;
                                mcc.ctc_id = null;
                                mcc.ctg_id = null;
                                mcc.tpd_id = null;
                                mcc.pes_id = dadosParcelas.pessoa.pes_id;
                                mcc.prc_id = v.prc_id;
                                // The movement carries only the open balance, e.g. valorOriginal
                                // 500 with valorQuitado 200 gives 300, plus valorJuros as
                                // interest.
                                mcc.mcc_valor = v.valorOriginal - v.valorQuitado;
                                mcc.mcc_valorjuros = v.valorJuros;
                                mcc.mcc_valormulta = null;
                                mcc.mcc_valordesconto = null;
                                mcc.mcc_complemento = "Reparcelamento da Parcela nº " + parcela1.prc_numeroparcela.ToString();
                                // Assigned after the value set from doc, so the movement ends up
                                // with the old document's number.
                                mcc.cpr_numerodocumento = doc2.cpr_numerodocumento;
                                mcc.ntf_id = doc2.ntf_id;
                                mcc.nfp_id = doc2.nfp_id;
                                mcc.mcc_quitadoantecipacao = null;
                                // Marks the movement as one that does not move the cash register.
                                mcc.mcc_naomovimentacaixa = true;
                                MovimentoContaCorrenteRepository _movimentoContaCorrenteRepository = new MovimentoContaCorrenteRepository(unitOfWork.contexto);
                                MovimentoContaCorrenteAppService _movimentoContaCorrenteRepository2 = new MovimentoContaCorrenteAppService(unitOfWork.contexto);
                                _movimentoContaCorrenteRepository2.RegistrarEntradaReparcelamento(codigoLocal, mcc);

                                ParcelaRepository _parcelaRepository1 = new ParcelaRepository(unitOfWork.contexto);
                                RepositoryBase<Parcela> _parcelaRepository21 = _parcelaRepository1;
                                // Loads the parcel again through a fresh repository and sets the
                                // same status, then edits and saves it through that repository.
                                Parcela parcela = _parcelaRepository21.BuscarPorId((int)v.prc_id);
                                if (parcela != null)
                                {
                                    parcela.SetPrc_Status(MelbeTro.Domain.Enuns.StatusParcela.Reparcelada);
                                    _parcelaRepository1.Editar(parcela);
                                    _parcelaRepository1.Salvar();
                                }

                                ReparcelamentoRepository _reparcelamentoRepository = new ReparcelamentoRepository(unitOfWork.contexto);
                                // One Reparcelamento per old parcel, holding its id, the shared
                                // timestamp, its original value and valorTotalJuros.
                                Reparcelamento reparcelamento = new Reparcelamento(parcela1.prc_id, data, parcela1.prc_valor, v.valorTotalJuros);
                                _reparcelamentoRepository.Inserir(reparcelamento);
                                _reparcelamentoRepository.Salvar();
                                // rep_id is read only after Salvar and is used to reload the
                                // record, so the Parcelas collection can be loaded before links
                                // are added.
                                var idx = reparcelamento.rep_id;
                                ReparcelamentoRepository _reparcelamentoRepository2 = new ReparcelamentoRepository(unitOfWork.contexto);
                                
                                Reparcelamento reparce = _reparcelamentoRepository2.BuscarPorId(idx);
                                _reparcelamentoRepository2.carregarDadosRelacionados(reparce, "Parcelas");
                                // Links every new parcel to this reparcelamento, so two old
                                // parcels give two records that each point to the same new
                                // parcels.
                                foreach (var par in todosOsReparcelamentosOriginais)
                                {
                                    reparce.Parcelas.Add(par);
                                }

                                _reparcelamentoRepository2.Editar(reparce);
                                _reparcelamentoRepository2.Salvar();
                            }
                        }
                        // Both values go onto the new document, not the old ones.
                        doc.SetCpr_Observacao(cpr_Observacao);
                        doc.SetCpr_NumeroDocumento(cpr_observacao);
                        _contaPagarReceberRepository.Editar(doc);
                        _contaPagarReceberRepository.Salvar();
                        retorno = true;
                    }
                    unitOfWork.Commit();                   
                    return retorno;
                    
                }
                catch (Exception ex)
                {
                    // The exception is rethrown after rollback, so callers see the failure instead
                    // of a false result.
                    unitOfWork.Rollback();
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Returns the highest number among documents whose number starts with "R", with the "R"
        /// removed, or "0" when none exist.
        /// </summary>
        private string RetornaUltimoReparcelamento()
        {
            var salvarDados = new RepositoryBase<ContaPagarReceberDTO>(new MelbeTroContext());
            // max is taken over text values. The fixed eight-digit padding used above keeps text
            // order the same as numeric order.
            string query = @"select max(replace(cpr_numerodocumento,'R','') ) as cpr_numerodocumento from ContaPagarReceber
                           where Substring(cpr_numerodocumento,1,1) = 'R' ";
            var ultimo = salvarDados.ComandoSql(query).First().cpr_numerodocumento;
            return ultimo == null ? "0" : ultimo.ToString();
        }
    }
}
