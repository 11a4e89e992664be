/*
 * Builds the payload for installments received at the cash register and queues it for sending to
 * the API. Each MontarDadosRecebimentoViaCaixaParaApi call appends one MovimentacaoCaixaDTO to the
 * shared RecebimentoParcelasCaixaDTO, copying values from the local cash movement, the
 * installment, the PDV and the payment form. EnviaRecebimentoViaCaixaParaApi is called afterwards:
 * it adds customer, amount, receipt and document data to that same DTO, serializes it to JSON,
 * stores it as a pending sync record and sends it. registraObservacao builds the text label for an
 * installment.
 */
using System.Collections.Generic;
using MelbeTro.Data.Local.Entidades;
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        private void EnviaRecebimentoViaCaixaParaApi(RecebimentoParcelasCaixaDTO _movimentacaoCaixa, Recibo _recibo = null, ControleDocumentoEletronico _ctrl = null, Cliente _cliente = null, decimal? _valorPago = 0)
        {
            // If no movement was ever appended, the list is still null and nothing is queued or
            // sent.
            if (_movimentacaoCaixa.movimentoCaixa != null)
            {
                SincronizaDadosAppService syncApp = new SincronizaDadosAppService();
                SincronizacaoDadosPendentes _syncPend = new SincronizacaoDadosPendentes();
                _movimentacaoCaixa.pes_id = _cliente.pes_id;
                _movimentacaoCaixa.pes_nome = _cliente.pes_nome;
                _movimentacaoCaixa.valorPago = _valorPago;
                _movimentacaoCaixa.recibo = _recibo;
                _movimentacaoCaixa.controleDocumentoEletronico = _ctrl;

                // The whole DTO, including every appended movement, becomes one JSON body, so all
                // installments gathered before this call go out in a single POST.
                var movimentoCaixa = JsonConvert.SerializeObject(_movimentacaoCaixa);
                long idMovimento = 0;
                _syncPend = new SincronizacaoDadosPendentes("ContasPagarReceber/RecebimentoParcelasPDVNew", "POST", movimentoCaixa, "MovimentoCaixa", idMovimento, "mcc_id");
                // The record is stored first and then sent by its Id, so the send works from the
                // stored record.
                syncApp.Incluir(_syncPend);
                syncApp.Enviar(_syncPend.Id);
            }
        }

        private RecebimentoParcelasCaixaDTO MontarDadosRecebimentoViaCaixaParaApi(MovimentoCaixa movimentoCaixa, ContaPagarReceberParcelaPdvDTO parcela,
                                                                                  Pdv pdv, FormaPagamento formapgto, RecebimentoParcelasCaixaDTO _movimentacaoCaixa)
        {
            // The list is created only on the first call and reused after that, so repeated calls
            // add to the same list.
            if (_movimentacaoCaixa.movimentoCaixa == null)
            {
                _movimentacaoCaixa.movimentoCaixa = new List<MovimentacaoCaixaDTO>();
            }

            var movCaixa = new MovimentacaoCaixaDTO();

            movCaixa.dataPagamentoRecebimento = movimentoCaixa.mvx_datahoramovimento;
            movCaixa.prc_id = movimentoCaixa.prc_id;
            movCaixa.fpg_id = movimentoCaixa.fpg_id;
            movCaixa.cpg_id = movimentoCaixa.cpg_id;
            movCaixa.mcc_valor = movimentoCaixa.mvx_valormovimento;
            // The PDV's account is the default, and the payment-type check below may replace it.
            movCaixa.ctc_id = pdv.ctc_id;
            movCaixa.ctg_id = movimentoCaixa.ctg_id;
            movCaixa.prc_codigobarras = parcela.prc_codigobarras;
            movCaixa.mcc_valorjuros = movimentoCaixa.mvx_valorjuros;
            movCaixa.mcc_valormulta = movimentoCaixa.mvx_valormulta;
            movCaixa.mcc_valordesconto = movimentoCaixa.mvx_valordesconto;
            movCaixa.ntf_id = movimentoCaixa.ntf_id;
            movCaixa.mcc_complemento = movimentoCaixa.mvx_observacao;
            movCaixa.cpr_numerodocumento = parcela.cpr_numerodocumento;
            movCaixa.pes_id = parcela.pes_id;
            movCaixa.prc_status = parcela.prc_status;
            movCaixa.gerarEntrada = false;
            movCaixa.movimentoCaixaId = (int)movimentoCaixa.Id;

            // gerarEntrada becomes true only for payment types 1, 2, 16, 17, 18 and 20; other
            // types, such as 3 and 4, leave it false.
            if (formapgto.fpg_tipopagamento == 1 || formapgto.fpg_tipopagamento == 2 || formapgto.fpg_tipopagamento == 17 ||
                formapgto.fpg_tipopagamento == 20 || formapgto.fpg_tipopagamento == 16 || formapgto.fpg_tipopagamento == 18)
            {
                movCaixa.gerarEntrada = true;
            }

            // For types 16, 17, 18 and 20, the payment form's account replaces the PDV's when it
            // is set. For example, a type 17 form with ctc_id 5 sends 5, but with a null ctc_id it
            // sends the PDV's account.
            if (formapgto.fpg_tipopagamento == 17 || formapgto.fpg_tipopagamento == 20 || formapgto.fpg_tipopagamento == 16 || formapgto.fpg_tipopagamento == 18) {

                if (formapgto.ctc_id != null) {
                    movCaixa.ctc_id = formapgto.ctc_id;
                }
            }

            _movimentacaoCaixa.movimentoCaixa.Add(movCaixa);
            return _movimentacaoCaixa;
        }

        /// <summary>
        /// Puts a label for the payment type in front of "Parcela Nº:document/number". Type 17 with
        /// "123" and 2 gives "(Pix) Parcela Nº:123/2". Any type without a case, including 20, gets
        /// no label.
        /// </summary>
        private string registraObservacao(int fpg_tipopagamento, string cpr_numerodocumento, int prc_numeroparcela)
        {
            switch (fpg_tipopagamento)
            {
                case 1:
                    return "(Dinheiro) Parcela Nº:" + cpr_numerodocumento + "/" + prc_numeroparcela.ToString();
                case 2:
                    return "(Cheque) Parcela Nº:" + cpr_numerodocumento + "/" + prc_numeroparcela.ToString();
                case 3:
                    return "(Cartão Crédito) Parcela Nº:" + cpr_numerodocumento + "/" + prc_numeroparcela.ToString();
                case 4:
                    return "(Cartão Débito) Parcela Nº:" + cpr_numerodocumento + "/" + prc_numeroparcela.ToString();
                case 16:
                    return "(Depósito) Parcela Nº:" + cpr_numerodocumento + "/" + prc_numeroparcela.ToString();
                case 17:
                    return "(Pix) Parcela Nº:" + cpr_numerodocumento + "/" + prc_numeroparcela.ToString();
                case 18:
                    return "(Transferência Bancária) Parcela Nº:" + cpr_numerodocumento + "/" + prc_numeroparcela.ToString();
                default:
                    return "Parcela Nº:" + cpr_numerodocumento + "/" + prc_numeroparcela.ToString();
            }
        }
    }
}
