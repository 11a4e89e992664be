/*
 * Creates gift-voucher installments for an account payable or receivable. Each entry of
 * dadosParcela becomes a saved Parcela, with a barcode built from store, register, installment,
 * account and voucher ids when none is given. A first installment due today also records an
 * incoming cash movement on the PDV's cash control and gets status 2. Each record is reloaded
 * through a new repository, which replaces the class's shared _repositorioParcela field, and the
 * records are returned together.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System;
using System.Collections.Generic;
using System.Linq;



namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        /// <summary>
        /// Because dadosParcela is dynamic, each item must expose prc_id, prc_datavencimento,
        /// prc_numeroparcela, prc_valor and prc_codigobarras, and this is only checked at run time.
        /// </summary>
        public IQueryable<Parcela> IncluirParcelaValePresente(ContaPagarReceber contaPagarReceber, dynamic dadosParcela, int idValePresente, long? codigoFormaPagamento, long? codigoCondicaoPagamento)
        {
            PdvAppService pDVAppService = new PdvAppService();
            var pdv = pDVAppService.RetornaDadosPdv();
            var listaParcela = new List<Parcela>();
            var _repositorioSerieFiscal = new RepositorioBase<SerieFiscal>(new BancoDados());
            var _serieFiscalPdv = _repositorioSerieFiscal.BuscarPorId(pdv.ser_id);
            var _repositorioControleCaixa = new RepositorioBase<ControleCaixa>(new BancoDados());
            var controleCaixa = new ControleCaixa();
            // The cash control found for this PDV supplies the ctx_id that links any cash movement
            // below to this register.
            controleCaixa = _repositorioControleCaixa.Buscar(cx => cx.pdv_id == pdv.pdv_id);
            var _dataAtual = DateTime.Now;

            foreach (var item in dadosParcela)
            {
                Parcela Parcela = new Parcela();
                Parcela.bol_id = null;
                Parcela.cpr_id = contaPagarReceber.cpr_id;
                Parcela.prc_id = (long?)item.prc_id;
                Parcela.ContaPagarReceberId = ((int)contaPagarReceber.Id);
                Parcela.prc_datavencimento = Convert.ToDateTime(item.prc_datavencimento);
                Parcela.prc_numeroparcela = Convert.ToInt32(item.prc_numeroparcela);
                Parcela.prc_valor = Convert.ToDecimal(item.prc_valor);
                Parcela.prc_codigobarras = item.prc_codigobarras;


                if (string.IsNullOrEmpty(item.prc_codigobarras))
                {
                    // For example, loc_id 5, register 1, installment 1, account 12 and voucher 7
                    // give "00000005"+"01"+"001"+"012"+"007". PadLeft never truncates, so a longer
                    // id makes the barcode longer.
                    Parcela.prc_codigobarras = string.Concat(pdv.loc_id.ToString().PadLeft(8, '0'), pdv.NroCaixa.ToString().PadLeft(2, '0'), item.prc_numeroparcela.ToString().PadLeft(3, '0'), contaPagarReceber.Id.ToString().PadLeft(3, '0'), idValePresente.ToString().PadLeft(3, '0'));
                }

                _repositorioParcela.Incluir(Parcela);

                // Only the first installment with a due date of today is settled immediately.
                if (Convert.ToInt32(item.prc_numeroparcela) == 1)
                {
                    if (Convert.ToDateTime(item.prc_datavencimento).Date == DateTime.Today)
                    {
                        var _repositorioContaPagarReceber = new RepositorioBase<ContaPagarReceber>(new BancoDados());
                        var _ContaPagarReceber = _repositorioContaPagarReceber.Buscar(cpr => cpr.cpr_id == contaPagarReceber.cpr_id);
                        var _repositorioMovimentoCaixa = new RepositorioBase<MovimentoCaixa>(new BancoDados());
                        MovimentoCaixa moviCaixaMain = new MovimentoCaixa();
                        moviCaixaMain.usu_id = Program.DadosLogin.codigo;
                        // Unlike the Convert call above, this is a direct cast, so
                        // prc_datavencimento must already hold a DateTime here.
                        moviCaixaMain.mvx_datahoramovimento = (DateTime)item.prc_datavencimento;
                        moviCaixaMain.ctx_id = controleCaixa.ctx_id;
                        moviCaixaMain.mvx_operacaomovimento = 1;
                        moviCaixaMain.mvx_tipomovimento = 0;
                        moviCaixaMain.mvx_valormovimento = Convert.ToDecimal(item.prc_valor);
                        moviCaixaMain.notaFiscalId = null;
                        moviCaixaMain.parcelaId = null;
                        moviCaixaMain.fpg_id = codigoFormaPagamento;
                        moviCaixaMain.cpg_id = codigoCondicaoPagamento;
                        moviCaixaMain.ntf_id = null;
                        moviCaixaMain.prc_id = null;
                        _repositorioMovimentoCaixa.Incluir(moviCaixaMain);

                        // The record is reloaded by Id through a fresh repository before it is
                        // edited, which relies on Incluir having set Parcela.Id.
                        _repositorioParcela = new RepositorioBase<Parcela>(new BancoDados());
                        Parcela = _repositorioParcela.Buscar(prc => prc.Id == Parcela.Id);
                        Parcela.prc_status = 2;
                        _repositorioParcela.Editar(Parcela);
                    }
                }

                // Reloading here makes the returned item reflect the stored record, including any
                // status set above.
                _repositorioParcela = new RepositorioBase<Parcela>(new BancoDados());
                Parcela = _repositorioParcela.Buscar(prc => prc.Id == Parcela.Id);
                listaParcela.Add(Parcela);

            }

            // The result wraps an in-memory list, so queries on it run in memory and not against
            // the database.
            return listaParcela.AsQueryable();
        }
    }
}
