/*
 * Builds and prints a receipt for installment payments from a dynamic, string-keyed payload. It
 * reads the first local PDV record and the company and location it points to, then builds a list
 * of spooler lines: header, client ID, a per-installment table with prorated interest and fine,
 * totals, change, date, cash register and operator. Depending on the payment form's integration
 * type, card receipt copies go into separate store and client lists or are appended to the main
 * receipt. Company parameters then decide how many copies of the main receipt are printed, and the
 * separate card copies follow once each.
 */
using Ionic.Crc;
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Entidades.TEF;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Forms;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.Util;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        /// <summary>
        /// Expects dadosPagamento to expose "cliente", "parcelas", "formaPagamento",
        /// "condicaoPagamento", "valorDesconto", "valorTotalJuros", "valorTotalMulta", "valorPago"
        /// and "integrapgto". Because the parameter is dynamic, a missing key or a wrong type only
        /// fails at run time, partway through building the receipt.
        /// </summary>
        public void ImprimirComprovantePagamento(dynamic dadosPagamento)
        {
            // The factor is multiplied and then divided out again, so the proration reduces to
            // juros / prc_valor * valorPago. For example, juros 10, prc_valor 200 and pago 100
            // give 10*100/200 = 5, then 5/100 = 0.05, then 0.05*100 = 5.00.
            var fatorMoeda = 100;

            var configPdvBll = new MelbeTro.Data.Local.Repositorios.RepositorioBase<MelbeTro.Data.Local.Entidades.Pdv>(new MelbeTro.Data.Local.BancoDados());
            var localEmpresaBll = new MelbeTro.Data.Local.Repositorios.RepositorioBase<MelbeTro.Data.Local.Entidades.LocaisEmpresa>(new MelbeTro.Data.Local.BancoDados());
            var empresaBll = new MelbeTro.Data.Local.Repositorios.RepositorioBase<MelbeTro.Data.Local.Entidades.Empresa>(new MelbeTro.Data.Local.BancoDados());


            // First() throws InvalidOperationException when the PDV table is empty, so a PDV
            // record must exist before any receipt can print.
            var pdv = configPdvBll.ListarTodos().First();
            // The location and the company both come from the PDV record's loc_id and emp_id, so
            // the header shows the data of the register's own store.
            var localEmpresa = localEmpresaBll.BuscarPorId(pdv.loc_id);
            var empresa = empresaBll.BuscarPorId(pdv.emp_id);
            var cnpj = new CNPJ(localEmpresa.loc_cnpj);

            var linhasItens = new List<LinhaImpressaoSpooler>();

            // The logo is the first line, so it prints at the top above the company name.
            var imagem = _pdvAppService.retornarLogomarca();
            linhasItens.Add(new LinhaImpressaoSpooler(imagem));
            linhasItens.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));
            linhasItens.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
            linhasItens.Add(new LinhaImpressaoSpooler(" Rua: " + localEmpresa.loc_logradouro + ", Numero: " + localEmpresa.loc_numeroestabelecimento + ", " + localEmpresa.loc_complemento));
            linhasItens.Add(new LinhaImpressaoSpooler(" Bairro: " + localEmpresa.loc_bairro + " Cidade: " + localEmpresa.loc_cidade + " - " + localEmpresa.loc_uf));
            linhasItens.Add(new LinhaImpressaoSpooler(" Fone: " + localEmpresa.loc_telefone));
            linhasItens.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
            linhasItens.Add(new LinhaImpressaoSpooler());

            linhasItens.Add(new LinhaImpressaoSpooler("COMPROVANTE DE RECEBIMENTO"));
            linhasItens.Add(new LinhaImpressaoSpooler("Cliente: " + dadosPagamento["cliente"]["pes_nome"], null, System.Drawing.StringFormatFlags.DisplayFormatControl));

            // A CPF is shown in preference to a CNPJ. When both are null or empty, no document
            // line is added and the receipt goes straight to the separator.
            if ((!string.IsNullOrEmpty(dadosPagamento["cliente"]["pef_cpf"])))
            {
                var cpf = new CPF(dadosPagamento["cliente"]["pef_cpf"]);
                linhasItens.Add(new LinhaImpressaoSpooler("CPF: " + cpf.RetornaCpfFormatado(), null, System.Drawing.StringFormatFlags.DisplayFormatControl));
            }
            else if ((!string.IsNullOrEmpty(dadosPagamento["cliente"]["pej_cnpj"])))
            {
                var cnpjCliente = new CNPJ(dadosPagamento["cliente"]["pej_cnpj"]);
                linhasItens.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpjCliente.RetornaCnpjFormatado(), null, System.Drawing.StringFormatFlags.DisplayFormatControl));
            }

            linhasItens.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));

            var parcelas = new List<ContaPagarReceberParcelaPdvDTO>();

            // Each installment must be a Dictionary<string, dynamic>, or the cast throws.
            // Serializing it to JSON and reading it back maps the loose keys onto the DTO's typed
            // fields.
            foreach (Dictionary<string, dynamic> procItem in dadosPagamento["parcelas"])
            {
                parcelas.Add(JsonConvert.DeserializeObject<ContaPagarReceberParcelaPdvDTO>(JsonConvert.SerializeObject(procItem)));
            }

            var valorPagto = 0.00m;
            decimal valorJuroTotal = 0.00m;
            decimal valorMultaTotal = 0.00m;

            // The column headers and the table are added only when there are installments. With
            // none, the three totals stay at zero and only the payload's own totals reach the
            // summary.
            if (parcelas.Count() > 0)
            {
                // The header numbers 42, 59 and 75 match the numbers passed to the value lines
                // below, so each heading lines up with its column. Only the last heading sets
                // temTokenQuebraLinha.
                linhasItens.Add(new LinhaImpressaoSpooler("Doc/Nº", null, System.Drawing.StringFormatFlags.DisplayFormatControl, StringAlignment.Near, StringAlignment.Near, null, false));
                linhasItens.Add(new LinhaImpressaoSpooler("Juros", null, System.Drawing.StringFormatFlags.DirectionRightToLeft, System.Drawing.StringAlignment.Near, StringAlignment.Near, 42));
                linhasItens.Add(new LinhaImpressaoSpooler("Multa", null, System.Drawing.StringFormatFlags.DirectionRightToLeft, System.Drawing.StringAlignment.Near, StringAlignment.Near, 59));
                linhasItens.Add(new LinhaImpressaoSpooler("Vlr Liq", null, System.Drawing.StringFormatFlags.DirectionRightToLeft, System.Drawing.StringAlignment.Near, StringAlignment.Near, 75));
                linhasItens.Add(new LinhaImpressaoSpooler("Vlr Total", null, System.Drawing.StringFormatFlags.DirectionRightToLeft, System.Drawing.StringAlignment.Near, StringAlignment.Near, 100, temTokenQuebraLinha: true));

                // Installments with nothing paid are skipped entirely: they print no row and add
                // nothing to any total.
                foreach (var parc in parcelas.Where(p => p.valorPago > 0))
                {
                    var valJuro = 0.00m;
                    var valMulta = 0.00m;
                    var valDesconto = 0.00m;

                    // total
                    var total = parc.valorPago;

                    // juros
                    if (parc.valorJuros > 0)
                    {
                        // Interest is prorated by the share of the installment that was paid,
                        // rounded to two places. prc_valor must be nonzero here, because decimal
                        // division by zero throws DivideByZeroException.
                        valJuro = ValorHelper.Arredondar((parc.valorJuros * fatorMoeda / parc.prc_valor) / fatorMoeda * parc.valorPago, 2).Value;
                        total = total - valJuro;
                    }

                    // multa
                    if (parc.valorMulta > 0)
                    {
                        // The fine uses the same proration as interest. For example, multa 4,
                        // prc_valor 200 and pago 100 give 2.00.
                        valMulta = ValorHelper.Arredondar((parc.valorMulta * fatorMoeda / parc.prc_valor) / fatorMoeda * parc.valorPago, 2).Value;
                        total = total - valMulta;
                    }

                    // desconto
                    if (parc.valorDesconto > 0)
                    {
                        valDesconto = parc.valorDesconto.Value;
                        total = total + valDesconto; ;
                    }

                    // The net value removes the prorated interest and fine and adds back the
                    // discount. For example, pago 100, juro 5, multa 2 and desconto 1 give 94.
                    var valorLiquidoPago = parc.valorPago - valJuro - valMulta + valDesconto;

                    // The net value of each installment is summed here. This sum is what prints as
                    // VALOR PARCELAS, and later the payload totals are added to it.
                    valorPagto = valorPagto + (parc.valorPago - valJuro - valMulta + (parc.valorDesconto ?? 0));
                    // These sums come only from the prorated values of the printed rows. They
                    // print as the interest and fine totals, separate from the payload's
                    // valorTotalJuros and valorTotalMulta.
                    valorJuroTotal += valJuro;
                    valorMultaTotal += valMulta;


                    // Each row starts with document number and installment number joined by a
                    // slash, followed by interest, fine, net and paid values in the same columns
                    // as the header.
                    linhasItens.Add(new LinhaImpressaoSpooler(parc.cpr_numerodocumento + "/" + parc.prc_numeroparcela, null, System.Drawing.StringFormatFlags.DisplayFormatControl, StringAlignment.Near, StringAlignment.Near, null, false));
                    linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valJuro, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft, 42));
                    linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valMulta, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft, 59));
                    linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valorLiquidoPago, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft, 75));
                    linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(parc.valorPago, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
                }

                linhasItens.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
            }

            linhasItens.Add(new LinhaImpressaoSpooler("Forma de Pagamento:", null, StringFormatFlags.DisplayFormatControl, null, false));
            var dadosFormaPagto = dadosPagamento["formaPagamento"];
            // The payment form's description prints right-aligned beneath its label.
            linhasItens.Add(new LinhaImpressaoSpooler(dadosFormaPagto["fpg_descricao"], null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            // The payment condition block is optional and is added only when the payload carries a
            // condicaoPagamento.
            if (dadosPagamento["condicaoPagamento"] != null)
            {
                linhasItens.Add(new LinhaImpressaoSpooler("Condição de Pagamento:", null, StringFormatFlags.DisplayFormatControl, null, false));
                linhasItens.Add(new LinhaImpressaoSpooler(dadosPagamento["condicaoPagamento"]["cpg_descricao"], null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
            }

            linhasItens.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));

            linhasItens.Add(new LinhaImpressaoSpooler("VALOR PARCELAS R$:", null, StringFormatFlags.DisplayFormatControl, null, false));
            linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valorPagto, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            linhasItens.Add(new LinhaImpressaoSpooler("VALOR JUROS R$:", null, StringFormatFlags.DisplayFormatControl, null, false));
            linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valorJuroTotal, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            linhasItens.Add(new LinhaImpressaoSpooler("VALOR MULTA R$:", null, StringFormatFlags.DisplayFormatControl, null, false));
            linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valorMultaTotal, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            linhasItens.Add(new LinhaImpressaoSpooler("VALOR DESCONTOS R$:", null, StringFormatFlags.DisplayFormatControl, null, false));
            // The discount shown comes from the payload, not from the per-installment discounts
            // summed above.
            linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado((decimal)dadosPagamento["valorDesconto"], 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            // The payload's interest and fine totals are added to the net sum. For example, net 94
            // plus juros 5 plus multa 2 gives 101, and a payload discount of 1 then makes
            // valorTotalCupom 100.
            valorPagto = valorPagto + (decimal)dadosPagamento["valorTotalJuros"] + (decimal)dadosPagamento["valorTotalMulta"];

            var valorTotalCupom = valorPagto - (decimal)dadosPagamento["valorDesconto"];

            var valorRecebido = (decimal)dadosPagamento["valorPago"];

            linhasItens.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));

            linhasItens.Add(new LinhaImpressaoSpooler("VALOR PAGO R$:", null, StringFormatFlags.DisplayFormatControl, null, false));
            linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valorRecebido, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            // Change prints only when the amount received exceeds the receipt total. For example,
            // with valorRecebido 120 and a total of 100, TROCO shows 20.00.
            if (valorTotalCupom < valorRecebido)
            {
                var valorTroco = valorRecebido - (valorPagto - (decimal)dadosPagamento["valorDesconto"]);
                if (valorTroco > 0)
                {
                    linhasItens.Add(new LinhaImpressaoSpooler("TROCO R$:", null, StringFormatFlags.DisplayFormatControl, null, false));
                    linhasItens.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valorTroco, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
                }
            }

            linhasItens.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));

            linhasItens.Add(new LinhaImpressaoSpooler("Data/Hora:", null, StringFormatFlags.DisplayFormatControl, null, false));
            // The timestamp is taken when the receipt is built, not from the payment payload.
            linhasItens.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaDataHoraInvertida(DateTime.Now), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            linhasItens.Add(new LinhaImpressaoSpooler("Caixa Nº:", null, StringFormatFlags.DisplayFormatControl, null, false));
            linhasItens.Add(new LinhaImpressaoSpooler(pdv.NroCaixa.ToString(), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            linhasItens.Add(new LinhaImpressaoSpooler("Operador do Caixa:", null, StringFormatFlags.DisplayFormatControl, null, false));
            // The operator name comes from the login data held by Program.
            linhasItens.Add(new LinhaImpressaoSpooler(Program.DadosLogin.nome, null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            linhasItens.Add(new LinhaImpressaoSpooler());


            // The store and client card copies are kept apart from the main receipt so that each
            // is printed as its own job after it.
            var comprovanteTEFLoja = new List<LinhaImpressaoSpooler>();
            var comprovanteTEFCliente = new List<LinhaImpressaoSpooler>();

            // The integration type is compared with the enum's integer values. Only four types add
            // card receipt text, and any other type adds nothing.
            if (dadosFormaPagto["fpg_tipointegracao"] == (int)FormaPagtoTipoIntegracao.VIVACompraSegura)
            {
                
                var integraPagto = dadosPagamento["integrapgto"];

                comprovanteTEFLoja.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Loja"));
                // The payload's receipt text is split into lines by TextoHelper.QuebrarLinha, and
                // each value becomes one printed line under a "Via Loja" title.
                foreach (KeyValuePair<int, string> linha in TextoHelper.QuebrarLinha((string)integraPagto["shopTextReceipt"]))
                {
                    comprovanteTEFLoja.Add(new LinhaImpressaoSpooler(linha.Value));
                }

                comprovanteTEFCliente.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Cliente"));
                foreach (KeyValuePair<int, string> linha in TextoHelper.QuebrarLinha((string)integraPagto["customerTextReceipt"]))
                {
                    comprovanteTEFCliente.Add(new LinhaImpressaoSpooler(linha.Value));
                }

            }else if (dadosFormaPagto["fpg_tipointegracao"] == (int)FormaPagtoTipoIntegracao.StonePos)
            {

                var integraPagto = dadosPagamento["integrapgto"];
                // For this type, imp_json is a JSON string inside the integration payload, read
                // into RetornoIntegraPagtoPosDTO with JavaScriptSerializer.
                var imp_json = new JavaScriptSerializer().Deserialize<RetornoIntegraPagtoPosDTO>(integraPagto["imp_json"]);

                comprovanteTEFLoja.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Loja"));
                foreach (KeyValuePair<int, string> linha in TextoHelper.QuebrarLinha(imp_json.comprovante))
                {
                    comprovanteTEFLoja.Add(new LinhaImpressaoSpooler(linha.Value));
                }

                comprovanteTEFCliente.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Cliente"));
                // There is only one receipt text here. The client copy is made from it by
                // replacing every "LOJA" with "CLIENTE", and then split into lines.
                foreach (KeyValuePair<int, string> linha in TextoHelper.QuebrarLinha(imp_json.comprovante.Replace("LOJA", "CLIENTE")))
                {
                    comprovanteTEFCliente.Add(new LinhaImpressaoSpooler(linha.Value));
                }

            } else if (dadosFormaPagto["fpg_tipointegracao"] == (int)FormaPagtoTipoIntegracao.CreditoVia)
            {
                var integraPagto = dadosPagamento["integrapgto"];
                // The store copy goes into linhasItens instead of its own list, so it is repeated
                // with every copy of the main receipt. The client copy is printed once.
                var imp_json = new JavaScriptSerializer().Deserialize<TEF>(integraPagto["imp_json"]);
                comprovanteTEFCliente.Add(new LinhaImpressaoSpooler(imp_json.viaCliente));
                linhasItens.Add(new LinhaImpressaoSpooler(imp_json.viaLoja));

            } else if (dadosFormaPagto["fpg_tipointegracao"] == (int)FormaPagtoTipoIntegracao.Stone)
            {
                var integraPagto = dadosPagamento["integrapgto"];
                if (integraPagto != null)
                {
                    var integraPagtoRepositorio = new MelbeTro.Data.Local.Repositorios.RepositorioBase<MelbeTro.Data.Local.Entidades.IntegraPagto>(new MelbeTro.Data.Local.BancoDados());
                    MelbeTro.Data.Local.Entidades.IntegraPagto integraPagtoSalvo = integraPagtoRepositorio.BuscarPorId(integraPagto["id"]);
                }

                // The store copy is built with ImpressaoComprovantePagto.Loja and the client copy
                // with the method's default. As with the previous type, the store copy joins the
                // main receipt.
                var comprovanteLoja = MontarComprovanteStone(integraPagto, ImpressaoComprovantePagto.Loja);
                var comprovanteCliente = MontarComprovanteStone(integraPagto);
                comprovanteTEFCliente.Add(new LinhaImpressaoSpooler(comprovanteCliente));
                linhasItens.Add(new LinhaImpressaoSpooler(comprovanteLoja));
            }

            var imprimir = new ImpressaoNaoFiscalSpooler();

            var parametrosEmpresaAppService = new ParametrosEmpresaAppService();
            var parametrosEmpresa = parametrosEmpresaAppService.RetornaDadosParametrosEmpresa();

            // Without company parameters or a print setting, the main receipt and each non-empty
            // card copy are printed once.
            if (parametrosEmpresa == null || parametrosEmpresa.par_impressaorecbtoparcela == null)
            {
                imprimir.Imprimir(linhasItens);
                if (comprovanteTEFLoja.Any())
                {
                    imprimir.Imprimir(comprovanteTEFLoja);
                }
                if (comprovanteTEFCliente.Any())
                {
                    imprimir.Imprimir(comprovanteTEFCliente);
                }
            }
            else
            {
                // The number of copies defaults to 1. A value of zero or less prints no main
                // receipt, although the card copies still print.
                var vias = parametrosEmpresa.par_viasimpressaorecbtoparcela ?? 1;
                // Setting values other than the two cases below print nothing at all.
                switch ((ImpressaoComprovantes)parametrosEmpresa.par_impressaorecbtoparcela)
                {
                    case ImpressaoComprovantes.Imprimir:
                        // Only the main receipt is repeated "vias" times. The separate store and
                        // client card copies are printed once each after it.
                        for (var i = 1; i <= vias; i++)
                        {
                            imprimir.Imprimir(linhasItens);
                        }

                        if (comprovanteTEFLoja.Any())
                        {
                            imprimir.Imprimir(comprovanteTEFLoja);
                        }

                        if (comprovanteTEFCliente.Any())
                        {
                            imprimir.Imprimir(comprovanteTEFCliente);
                        }

                        break;
                    // This case runs the same steps as Imprimir: it prints the copies of the main
                    // receipt and then each non-empty card copy once.
                    case ImpressaoComprovantes.PerguntarAoUsuario:
                        for (var i = 1; i <= vias; i++)
                        {
                            imprimir.Imprimir(linhasItens);
                        }

                        if (comprovanteTEFLoja.Any())
                        {
                            imprimir.Imprimir(comprovanteTEFLoja);
                        }

                        if (comprovanteTEFCliente.Any())
                        {
                            imprimir.Imprimir(comprovanteTEFCliente);
                        }

                        break;
                }
            }
        }
    }
}
