/*
 * Records a customer or supplier advance as an entry in the open cash register, and for cheque
 * payments also records each cheque tied to that entry. GerarEntradaCaixa turns the movement data
 * into a DTO and builds a dynamic movement from it, the logged-in user and the open register. It
 * saves that movement first, because the saved record's Id is needed to link every cheque built
 * afterwards.
 */
using System;
using System.Dynamic;
using System.Web.Script.Serialization;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class AntecipacaoClienteFornecedorAppService
    {

        /// <summary>
        /// Gera o lançamento de valores antecipados de clientes e fornecedores no caixa conforme as formas de pagamento utilizadas
        /// <param name="dadosMovimento">Objeto com dados do movimento</param>
        /// <param name="formaPgto">Forma de Pagamento utilizada na operação</param>
        /// </summary>
        public MovimentoCaixa GerarEntradaCaixa(dynamic dadosMovimento, FormaPagamento formaPgto, int? idValePresente)
        {
            // JavaScriptSerializer.Deserialize takes a string, so dadosMovimento must hold the
            // movement as JSON text at runtime.
            AntecipacaoClienteFornecedorPdvDTO dtoMovimento = new JavaScriptSerializer().Deserialize<AntecipacaoClienteFornecedorPdvDTO>(dadosMovimento);
              var servMovimentoCaixa = new MovimentoCaixaAppService();
            var servPdv = new PdvAppService();
            servPdv.RetornaDadosPdv();
            //Popula os dados de movimentos
            var serviceControleCaixa = new ControleCaixaAppService();
            var ctlCaixa = new ControleCaixa();
            ctlCaixa = serviceControleCaixa.RetornaDadosCaixaAberto();
            dynamic movimento = new ExpandoObject();
            movimento.usu_id = Program.DadosLogin.codigo;
            movimento.mvx_datahoramovimento = dtoMovimento.acf_datalancamento;
            // The entry is booked against the register that RetornaDadosCaixaAberto reports as
            // open.
            movimento.ctx_id = (long)ctlCaixa.Id;
            movimento.mvx_operacaomovimento = (int)MovimentoCaixa.Operacao.ENTRADA;
            movimento.mvx_tipomovimento = (int)MovimentoCaixa.TipoMovimento.OUTROS;
            movimento.mvx_valormovimento = dtoMovimento.acf_valor;
            movimento.notaFiscalId = null;
            movimento.parcelaId = null;
            movimento.fpg_id = dtoMovimento.fpg_id;
            movimento.cpg_id = dtoMovimento.cpg_id;
            movimento.ntf_id = null;
            movimento.prc_id = null;
            // Every entry gets the same fixed observation, whatever payment method is used.
            movimento.mvx_observacao = "Vale Presente";
            movimento.id_valepresente = idValePresente;
            // Saved before any cheque so that retorno.Id exists to link cheques to.
            var retorno = servMovimentoCaixa.Incluir(movimento);
            // Only cheque payments create cheque records; any other method returns just the
            // movement.
            if (formaPgto.fpg_tipopagamento == (int)FormaPagamento.tipopagamento.Cheque)
            {
                dynamic chequeEmitido = new ExpandoObject();
                chequeEmitido = dtoMovimento.cheques;
                foreach (var cheque in chequeEmitido)
                {
                    DateTime dataBomPara = Convert.ToDateTime(cheque.chq_dataemissao);
                    // Falls back to the current time when the cheque has no chq_bompara value.
                    DateTime dataPrevistaCredito = DateTime.Now;
                    DateTime? dataLancamentoExtrato = null;
                    int? mesAnoLancamentoExtrato = null;
                    if (cheque.chq_bompara != null)
                    {
                        dataPrevistaCredito = Convert.ToDateTime(cheque.chq_bompara);
                        dataPrevistaCredito = dataPrevistaCredito.ToLocalTime();
                    }
                    // A null or empty chq_emissorclientedesde leaves both extract values null, so
                    // the cheque is saved without that field.
                    if (!string.IsNullOrEmpty((string)cheque.chq_emissorclientedesde))
                    {
                        dataLancamentoExtrato = Convert.ToDateTime(cheque.chq_emissorclientedesde);
                        dataLancamentoExtrato = dataLancamentoExtrato.Value.ToLocalTime();
                        // Month is an int added to a string, which concatenates the two. March
                        // 2021 gives "32021", stored as 32021, and November 2021 gives 112021; the
                        // month is not zero-padded.
                        mesAnoLancamentoExtrato = Convert.ToInt32(dataLancamentoExtrato.Value.Month + dataLancamentoExtrato.Value.Year.ToString());

                    }

                    ChequeAppService servCheque = new ChequeAppService();
                    dynamic cheq = new ExpandoObject();
                    cheq.pes_id = (long)cheque.pes_id;
                    cheq.ban_id = (string)cheque.ban_id;
                    cheq.chq_agencia = (string)cheque.chq_agencia;
                    cheq.chq_c1 = (string)cheque.chq_c1;
                    cheq.chq_c2 = (string)cheque.chq_c2;
                    cheq.chq_c3 = (string)cheque.chq_c3;
                    cheq.chq_codigocompensacao = (string)cheque.chq_codigocompensacao;
                    cheq.chq_contacorrente = (string)cheque.chq_contacorrente;
                    // The emission date is converted to local time here, while the credit date was
                    // converted when it was read.
                    cheq.chq_dataemissao = dataBomPara.ToLocalTime();
                    cheq.chq_bompara = dataPrevistaCredito;
                    cheq.chq_numero = (string)cheque.chq_numero;
                    cheq.chq_serie = (string)cheque.chq_serie;
                    cheq.chq_valor = (decimal)cheque.chq_valor;
                    cheq.chq_nomeemissor = (string)cheque.chq_nomeemissor;
                    cheq.chq_cpfcnpjemissor = (string)cheque.chq_cpfcnpjemissor;
                    cheq.chq_telefoneemissor = (string)cheque.chq_telefoneemissor;
                    cheq.chq_emissorclientedesde = mesAnoLancamentoExtrato;
                    cheq.chq_observacao = (string)cheque.chq_observacao;
                    cheq.chq_cmc7 = (string)cheque.chq_cmc7;

                    cheq.ClienteId = (long)cheque.ClienteId;
                    // Links the cheque to the movement saved above.
                    cheq.MovimentoCaixaId = retorno.Id;
                    cheq.mcc_id = null;
                    servCheque.IncluirChequePdv(cheq, true);
                }
            }

            // The movement is returned whether or not cheques were added.
            return retorno;
        }
    }
}
