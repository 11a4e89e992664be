/*
 * Prints payment receipts for each payment of a fiscal note that went through a payment
 * integration. For each such payment it loads the payment method and its stored integration
 * record, then picks a layout by the method's integration type. It turns the record's JSON into a
 * store copy and a customer copy and sends each non-empty copy to the spooler. Stone receipts are
 * composed as text by MontarComprovanteStone, while Payer, PayGo and TEF reuse receipt text
 * already present in the JSON.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.DTO.Payer;
using MelbeTro.PDV.Desktop.DTO.Stone;
using MelbeTro.PDV.Desktop.Entidades;
using MelbeTro.PDV.Desktop.Entidades.TEF;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class CarneAppService
    {
        /// <summary>
        /// Prints the store and customer copies for every integrated payment of the note with the
        /// given id, one print job per copy.
        /// </summary>
        public void ImprissaoComprovanteIntegracaoPagamentos(int idNotaFiscal)
        {
            ImpressaoNaoFiscalSpooler _impressao = new ImpressaoNaoFiscalSpooler();
            List<LinhaImpressaoSpooler> viaLoja = new List<LinhaImpressaoSpooler>();
            List<LinhaImpressaoSpooler> viaCliente = new List<LinhaImpressaoSpooler>();
            // Each repository is built on its own new BancoDados instance.
            var integraPagtoRepositoy = new RepositorioBase<IntegraPagto>(new BancoDados());

            var formaPagtoRepository = new RepositorioBase<FormaPagamento>(new BancoDados());

            var notaFiscalFormaPgto = _notaFiscalFrmaPgtoRepositoy.Consultar<NotaFiscalFormaPgto>(n => n.NotaFiscalId == idNotaFiscal);

            // Payments with a null IntegraPagtoId are skipped.
            foreach (NotaFiscalFormaPgto fPgto in notaFiscalFormaPgto.Where(c => c.IntegraPagtoId != null))
            {
                // Fresh lists per payment keep one payment's lines out of the next payment's print
                // jobs.
                viaLoja = new List<LinhaImpressaoSpooler>();
                viaCliente = new List<LinhaImpressaoSpooler>();
                var formaPgto = formaPagtoRepository.BuscarPorId(fPgto.fpg_id);
                var integraPgto = integraPagtoRepositoy.BuscarPorId(fPgto.IntegraPagtoId);

                // When the type matches none of the four branches, both lists stay empty and
                // nothing is printed for that payment.
                if (formaPgto.fpg_tipointegracao == (int)TipoIntegracaoPagamentoEnum.Payer)
                {
                    PayerResponse retornoPayer = new JavaScriptSerializer().Deserialize<PayerResponse>(integraPgto.imp_json);

                    viaLoja.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Loja"));
                    // Payer supplies separate shop and customer texts; splitting on "\n" turns
                    // each text line into one spooler line.
                    foreach (var item in TextoHelper.QuebrarLinha(retornoPayer.shopTextReceipt, "\n"))
                    {
                        viaLoja.Add(new LinhaImpressaoSpooler(item.Value));
                    }
                    viaCliente.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Cliente"));
                    foreach (var item in TextoHelper.QuebrarLinha(retornoPayer.customerTextReceipt, "\n"))
                    {
                        viaCliente.Add(new LinhaImpressaoSpooler(item.Value));
                    }
                }
                else if (formaPgto.fpg_tipointegracao == (int)TipoIntegracaoPagamentoEnum.PayGo)
                {
                    RetornoIntegraPagtoPosDTO retornoPayGO = new JavaScriptSerializer().Deserialize<RetornoIntegraPagtoPosDTO>(integraPgto.imp_json);

                    viaLoja.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Loja"));
                    foreach (var item in TextoHelper.QuebrarLinha(retornoPayGO.comprovante, "\n"))
                    {
                        viaLoja.Add(new LinhaImpressaoSpooler(item.Value));
                    }
                    viaCliente.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Cliente"));
                    // PayGo returns a single receipt, so the customer copy is derived by replacing
                    // every "LOJA" with "CLIENTE", for example "VIA LOJA" becomes "VIA CLIENTE".
                    foreach (var item in TextoHelper.QuebrarLinha(retornoPayGO.comprovante.Replace("LOJA", "CLIENTE"), "\n"))
                    {
                        viaCliente.Add(new LinhaImpressaoSpooler(item.Value));
                    }
                }
                else if(formaPgto.fpg_tipointegracao== (int)TipoIntegracaoPagamentoEnum.TEF)
                {
                    // TEF copies are added as one spooler line each, without splitting on line
                    // breaks.
                    TEF integraTeF = new JavaScriptSerializer().Deserialize<TEF>(integraPgto.imp_json);
                    
                    viaCliente.Add(new LinhaImpressaoSpooler(integraTeF.viaCliente));
                    viaLoja.Add(new LinhaImpressaoSpooler(integraTeF.viaLoja));
                }
                else if (formaPgto.fpg_tipointegracao == (int)TipoIntegracaoPagamentoEnum.Stone)
                {
                    // The Stone text is built twice, once per copy. When the stored JSON is blank
                    // or deserializes to null, the result is null, yet a line is still added, so
                    // the Count checks below still pass.
                    var comprovanteLoja = MontarComprovanteStone(integraPgto, ImpressaoComprovantePagto.Loja);
                    var comprovanteCliente = MontarComprovanteStone(integraPgto, ImpressaoComprovantePagto.Cliente);

                    viaCliente.Add(new LinhaImpressaoSpooler(comprovanteCliente));
                    viaLoja.Add(new LinhaImpressaoSpooler(comprovanteLoja));
                }

                // The store copy is printed before the customer copy.
                if (viaLoja.Count > 0)
                {
                    _impressao.Imprimir(viaLoja);
                }
                if (viaCliente.Count > 0)
                {
                    _impressao.Imprimir(viaCliente);
                }
            }
        }

        /// <summary>
        /// Returns null when the record's JSON is blank or deserializes to null; otherwise it
        /// returns a multi-line text that only differs between copies in its header.
        /// </summary>
        private string MontarComprovanteStone(IntegraPagto integraPgto, ImpressaoComprovantePagto tipoVia = ImpressaoComprovantePagto.Cliente)
        {
            if (string.IsNullOrWhiteSpace(integraPgto.imp_json))
                return null;

            // Stone JSON is read with Newtonsoft.Json, while the other branches use
            // JavaScriptSerializer.
            var retorno = Newtonsoft.Json.JsonConvert
                .DeserializeObject<StoneResponseDTO>(integraPgto.imp_json);

            if (retorno == null)
                return null;

            var sb = new StringBuilder();

            sb.AppendLine("======== COMPROVANTE ========");
            sb.AppendLine(tipoVia == ImpressaoComprovantePagto.Loja
                ? "         VIA LOJA"
                : "       VIA CLIENTE");
            sb.AppendLine("=============================");
            sb.AppendLine();

            sb.AppendLine("ADQUIRENTE : STONE");
            sb.AppendLine();

            // Date, value and installments come from the integration record, not from the Stone
            // response.
            sb.AppendLine($"DATA/HORA : {integraPgto.imp_datainclusao:dd/MM/yyyy HH:mm:ss}");
            sb.AppendLine();

            sb.AppendLine("FORMA PGTO: " + retorno.TIPO);
            sb.AppendLine("BANDEIRA  : " + retorno.BANDEIRA);
            // N2 formats with two decimals using the current culture's separators.
            sb.AppendLine($"VALOR     : R$ {integraPgto.imp_valor:N2}");

            // With 3 installments this prints "PARCELAS  : 3x"; null, 0 or 1 print "À VISTA".
            if (integraPgto.imp_qtdeparcelas.HasValue && integraPgto.imp_qtdeparcelas > 1)
                sb.AppendLine($"PARCELAS  : {integraPgto.imp_qtdeparcelas}x");
            else
                sb.AppendLine("PARCELAS  : À VISTA");

            sb.AppendLine();

            sb.AppendLine("NSU       : " + retorno.NSU);
            sb.AppendLine("AUTORIZ.  : " + retorno.AUTORIZACAO);

            // The card line appears only when RAW exists and its pan is not blank.
            if (!string.IsNullOrWhiteSpace(retorno?.RAW?.pan))
                sb.AppendLine("CARTÃO    : " + retorno.RAW.pan);

            sb.AppendLine();
            sb.AppendLine("Transação aprovada.");

            return sb.ToString();
        }



    }
}
