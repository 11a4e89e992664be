/*
 * Builds paper slips and sends them to a non-fiscal spooler printer: a two-copy installment
 * statement for a gift voucher sale, and the receipts of integrated payments. The voucher
 * statement reads the first PDV row, its location and company, the voucher found by code, the
 * client, the payment form and condition, and the installments of the class's contaPagarReceber
 * member. It then prints a first copy that ends in a signature area, and a second copy with a
 * barcode under each installment. The receipt code decides from the company's NFC-e print setting
 * whether to print, or reads a stored integration JSON, parses it according to the payment form's
 * integration type, and prints the store copy before the customer copy.
 */
using Ionic.Zip;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO.Payer;
using MelbeTro.PDV.Desktop.Entidades.TEF;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.Entidades;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelbeTro.PDV.Desktop.DTO;
using System.Web.Script.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using MelbeTro.Domain.Enuns;
using FormaPagamento = MelbeTro.Data.Local.Entidades.FormaPagamento;
using Newtonsoft.Json;

//- AppService para centralizar as operações de Carne de uma venda a prazo

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class CarneAppService
    {
        /// <summary>
        /// Prints two copies of an installment statement for the voucher whose code is
        /// codigoValePresente. The Pdv table must hold at least one row, and the class's
        /// contaPagarReceber member must already refer to the account whose installments belong to
        /// this voucher, since the amount due and the installment list both come from it.
        /// </summary>
        public void ModeloNaoFiscalValePresente(string codigoValePresente)
        {
            RepositorioBase<MelbeTro.Data.Local.Entidades.Pdv> objPdv = new RepositorioBase<MelbeTro.Data.Local.Entidades.Pdv>(new BancoDados());
            RepositorioBase<LocaisEmpresa> objLocaisEmpresa = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            RepositorioBase<Empresa> objEmpresa = new RepositorioBase<Empresa>(new BancoDados());

            // First() throws InvalidOperationException when the Pdv table is empty; otherwise its
            // loc_id and emp_id select the location and company whose data fills the header.
            MelbeTro.Data.Local.Entidades.Pdv pdv = objPdv.ListarTodos().First();
            LocaisEmpresa localEmpresa = objLocaisEmpresa.BuscarPorId(pdv.loc_id);
            Empresa empresa = objEmpresa.BuscarPorId(pdv.emp_id);

            // The CNPJ printed in both headers is the location's, not the company's.
            CNPJ cnpj = new CNPJ(localEmpresa.loc_cnpj);

            RepositorioBase<AntecipacaoClienteFornecedor> objAntecipacao = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
            // The voucher record supplies the issue date, total value, client (pes_id), payment
            // form (fpg_id) and condition (cpg_id) used further down.
            AntecipacaoClienteFornecedor valePresente = 
                objAntecipacao.Buscar(v => v.acf_codigovalepresente == codigoValePresente);

            ImpressaoNaoFiscalSpooler impressaoSpooler = new ImpressaoNaoFiscalSpooler();
            List<LinhaImpressaoSpooler> itensImpressao = new List<LinhaImpressaoSpooler>();

            // Holds the decoded logo only; on a decode failure it is set to null and the slip is
            // printed without a logo.
            Image logomarca;

            // Logo precedence: when the location logo is non-null it is the only candidate, so a
            // location logo of length 0 prints no logo at all and the company logo is not tried;
            // the company logo is used only when the location logo is null.
            if (localEmpresa.loc_logo != null)
            {
                if (localEmpresa.loc_logo.Length > 0)
                {
                    try
                    {
                        // Image.FromStream throws when the bytes are not a valid image; the catch
                        // keeps a bad logo from stopping the print.
                        logomarca = Image.FromStream(new MemoryStream(localEmpresa.loc_logo));
                        itensImpressao.Add(new LinhaImpressaoSpooler(logomarca));
                    }
                    catch (Exception)
                    {
                        logomarca = null;
                    }
                }
            }
            else if (empresa.emp_logo != null &&
                    empresa.emp_logo.Length > 0)
            {

                try
                {
                    logomarca = Image.FromStream(new MemoryStream(empresa.emp_logo));
                    itensImpressao.Add(new LinhaImpressaoSpooler(logomarca));
                }
                catch (Exception)
                {
                    logomarca = null;
                }
            }

            // An empty line separates the logo from the company name.
            itensImpressao.Add(new LinhaImpressaoSpooler(""));
            itensImpressao.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));

            // The location's trade name wins when it is non-empty; otherwise the company's trade
            // name is printed, even if that one is empty too.
            if (!string.IsNullOrEmpty(localEmpresa.loc_nomefantasia))
            {
                itensImpressao.Add(new LinhaImpressaoSpooler(localEmpresa.loc_nomefantasia));
            }
            else
            {
                itensImpressao.Add(new LinhaImpressaoSpooler(empresa.emp_nomefantasia));
            }

            itensImpressao.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
            itensImpressao.Add(new LinhaImpressaoSpooler("Rua: " + localEmpresa.loc_logradouro + ", Numero: "
                                                                + localEmpresa.loc_numeroestabelecimento + ", "
                                                                + localEmpresa.loc_complemento));
            itensImpressao.Add(new LinhaImpressaoSpooler(" Bairro: " + localEmpresa.loc_bairro 
                                                                + " Cidade: "  + localEmpresa.loc_cidade 
                                                                + " - "  + localEmpresa.loc_uf));
            itensImpressao.Add(new LinhaImpressaoSpooler(" Fone: " + localEmpresa.loc_telefone));
            itensImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
            itensImpressao.Add(new LinhaImpressaoSpooler("DEMONSTRATIVO DE VENDA A PRAZO"));
            // From here labels and values are added as adjacent lines: the label with
            // DisplayFormatControl and a trailing false, then its value with DirectionRightToLeft.
            itensImpressao.Add(new LinhaImpressaoSpooler("Nº do Vale Presente: " + valePresente.acf_codigovalepresente.ToString(),
                null, StringFormatFlags.DisplayFormatControl, StringAlignment.Near, StringAlignment.Near, null, false));
            itensImpressao.Add(new LinhaImpressaoSpooler(""));
            itensImpressao.Add(new LinhaImpressaoSpooler("Data/Hora de Emissão:", null, StringFormatFlags.DisplayFormatControl, null, false));
            itensImpressao.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaDataHoraInvertida(valePresente.acf_datalancamento),
                null, StringFormatFlags.DirectionRightToLeft));
            itensImpressao.Add(new LinhaImpressaoSpooler("Valor Total R$:", null, StringFormatFlags.DisplayFormatControl, null, false));
            itensImpressao.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valePresente.acf_valor,2)
                , null,StringFormatFlags.DirectionRightToLeft));
            itensImpressao.Add(new LinhaImpressaoSpooler("Valor à Receber R$:", null, StringFormatFlags.DisplayFormatControl, null, false));

            // The amount to receive comes from contaPagarReceber, not from the voucher, so it can
            // differ from the total printed just above.
            itensImpressao.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(contaPagarReceber.cpr_valorpagarreceber,2)
                , null, StringFormatFlags.DirectionRightToLeft));

            RepositorioBase<Cliente> repCliente = new RepositorioBase<Cliente>(new BancoDados());
            // The client is found through the voucher's pes_id.
            var cliente = repCliente.Buscar(cli => cli.pes_id == valePresente.pes_id);

            // QuebrarPalavras splits the text into pieces and each piece's Value becomes its own
            // line, so a long client name wraps across several lines.
            var quebraCliente = DataHelpers.QuebrarPalavras("Cliente: " + cliente.pes_nome);
            foreach (var linhaCliente in quebraCliente)
            {
                itensImpressao.Add(new LinhaImpressaoSpooler(linhaCliente.Value, null, StringFormatFlags.DisplayFormatControl));
            }

            string cpfCnpj;

            // A pes_fisicajuridica of 1 formats pef_cpf as a CPF; any other value, for example 2,
            // formats pej_cnpj as a CNPJ.
            if (cliente.pes_fisicajuridica == 1)
            {
                cpfCnpj = new CPF(cliente.pef_cpf).RetornaCpfFormatado();
            }
            else
            {
                cpfCnpj = new CNPJ(cliente.pej_cnpj).RetornaCnpjFormatado();
            }

            itensImpressao.Add(new LinhaImpressaoSpooler("CPF/CNPJ: " + cpfCnpj, null, StringFormatFlags.DisplayFormatControl));

            // Payment form and condition are looked up once here and reused by both copies.
            RepositorioBase<FormaPagamento> repFormaPagamento = new RepositorioBase<FormaPagamento>(new BancoDados());
            var formaPagamento = repFormaPagamento.Buscar(f => f.fpg_id == valePresente.fpg_id);
            RepositorioBase<CondicaoPagamento> repCondicaoPagamento = new RepositorioBase<CondicaoPagamento>(new BancoDados());
            var condicaoPagamento = repCondicaoPagamento.Buscar(c => c.cpg_id == valePresente.cpg_id);

            itensImpressao.Add(new LinhaImpressaoSpooler("Forma de Pagamento: " + formaPagamento.fpg_descricao, null, StringFormatFlags.DisplayFormatControl));
            itensImpressao.Add(new LinhaImpressaoSpooler("Cond. de Pagamento: " + condicaoPagamento.cpg_descricao, null, StringFormatFlags.DisplayFormatControl));

            // The three header cells go in the same order as the three values added for each
            // installment below (due date, number/total, amount), so changing one column order
            // means changing the other.
            itensImpressao.Add(new LinhaImpressaoSpooler("Vencimento", null, StringFormatFlags.DisplayFormatControl, StringAlignment.Near, StringAlignment.Near, null, false));
            itensImpressao.Add(new LinhaImpressaoSpooler("Parcela", null, StringFormatFlags.DirectionRightToLeft, StringAlignment.Near, StringAlignment.Near, 50, false));
            itensImpressao.Add(new LinhaImpressaoSpooler("Valor", null, StringFormatFlags.DirectionRightToLeft, StringAlignment.Near, StringAlignment.Near, 100, true));
            itensImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));



            //- Buscar parcelas a gerar carnê
            var repParcela = new RepositorioBase<Parcela>(new BancoDados());

            // Installments are filtered by the account's Id; ToList materializes them once because
            // the same list is walked for both copies. No sort is applied, so the rows print in
            // the order the repository returns them.
            var arrParcela = repParcela.Consultar<Parcela>(p => p.ContaPagarReceberId == contaPagarReceber.Id).ToList();

                foreach (var parcela in arrParcela)
                {
                    itensImpressao.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaData(parcela.prc_datavencimento).ToString(), null, StringFormatFlags.DisplayFormatControl, StringAlignment.Near, StringAlignment.Near, null, false));
                    // Prints the installment number over the account's total count, e.g.
                    // prc_numeroparcela 2 with cpr_numeroparcelas 5 gives "2/5".
                    itensImpressao.Add(new LinhaImpressaoSpooler(parcela.prc_numeroparcela.ToString() + "/" + contaPagarReceber.cpr_numeroparcelas.ToString(), null, StringFormatFlags.DirectionRightToLeft, 50, false));
                    itensImpressao.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(parcela.prc_valor, 2), null, StringFormatFlags.DirectionRightToLeft));
                }

                // When there are no installments, this rule follows the header rule directly.
                itensImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));

            // The empty lines leave room above the rule that the buyer signs on.
            itensImpressao.Add(new LinhaImpressaoSpooler(""));
            itensImpressao.Add(new LinhaImpressaoSpooler(""));
            itensImpressao.Add(new LinhaImpressaoSpooler(""));

            itensImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
            itensImpressao.Add(new LinhaImpressaoSpooler("Assinatura do Comprador"));
            itensImpressao.Add(new LinhaImpressaoSpooler(""));
            itensImpressao.Add(new LinhaImpressaoSpooler(""));
            itensImpressao.Add(new LinhaImpressaoSpooler(""));


            // The first copy is sent before the second is built; the list is then replaced so the
            // second copy starts empty instead of repeating the first.
            impressaoSpooler.Imprimir(itensImpressao);

            //IMPRIMIR 2° VIA
            itensImpressao = new List<LinhaImpressaoSpooler>();

            // Same logo precedence as in the first copy: a non-null location logo excludes the
            // company logo.
            if (localEmpresa.loc_logo != null)
            {
                if (localEmpresa.loc_logo.Length > 0)
                {
                    try
                    {
                        logomarca = Image.FromStream(new MemoryStream(localEmpresa.loc_logo));
                        itensImpressao.Add(new LinhaImpressaoSpooler(logomarca));
                    }
                    catch (Exception)
                    {
                        logomarca = null;
                    }
                }
            }
            else if (empresa.emp_logo != null &&
                    empresa.emp_logo.Length > 0)
            {

                try
                {
                    logomarca = Image.FromStream(new MemoryStream(empresa.emp_logo));
                    itensImpressao.Add(new LinhaImpressaoSpooler(logomarca));
                }
                catch (Exception)
                {
                    logomarca = null;
                }
            }

            itensImpressao.Add(new LinhaImpressaoSpooler(""));
            itensImpressao.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));

            if (!string.IsNullOrEmpty(localEmpresa.loc_nomefantasia))
            {
                itensImpressao.Add(new LinhaImpressaoSpooler(localEmpresa.loc_nomefantasia));
            }
            else
            {
                itensImpressao.Add(new LinhaImpressaoSpooler(empresa.emp_nomefantasia));
            }

            itensImpressao.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
            itensImpressao.Add(new LinhaImpressaoSpooler("Rua: " + localEmpresa.loc_logradouro + ", Numero: "
                                                                + localEmpresa.loc_numeroestabelecimento + ", "
                                                                + localEmpresa.loc_complemento));
            itensImpressao.Add(new LinhaImpressaoSpooler(" Bairro: " + localEmpresa.loc_bairro
                                                                + " Cidade: " + localEmpresa.loc_cidade
                                                                + " - " + localEmpresa.loc_uf));
            itensImpressao.Add(new LinhaImpressaoSpooler(" Fone: " + localEmpresa.loc_telefone));
            itensImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
            // The second copy has no statement title and no amount-to-receive line. It also puts
            // the form and condition on one line and the client name and CPF/CNPJ together.
            itensImpressao.Add(new LinhaImpressaoSpooler("Nº do Vale Presente: " + valePresente.acf_codigovalepresente.ToString(),
                null, StringFormatFlags.DisplayFormatControl, StringAlignment.Near, StringAlignment.Near, null, false));
            itensImpressao.Add(new LinhaImpressaoSpooler(""));
            itensImpressao.Add(new LinhaImpressaoSpooler("Data/Hora de Emissão:", null, StringFormatFlags.DisplayFormatControl, null, false));
            itensImpressao.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaDataHoraInvertida(valePresente.acf_datalancamento),
                null, StringFormatFlags.DirectionRightToLeft));
            itensImpressao.Add(new LinhaImpressaoSpooler("Valor Total R$:", null, StringFormatFlags.DisplayFormatControl, null, false));
            itensImpressao.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(valePresente.acf_valor, 2)
                , null, StringFormatFlags.DirectionRightToLeft));

            // Form and condition are joined as "form - condition".
            itensImpressao.Add(new LinhaImpressaoSpooler("Forma de Pagamento: " + formaPagamento.fpg_descricao + " - " + condicaoPagamento.cpg_descricao, 
                null, StringFormatFlags.DisplayFormatControl));
            var quebraClienteD = DataHelpers.QuebrarPalavras("Cliente:" + cliente.pes_nome + " - " + cpfCnpj);
            foreach (var linhaClienteD in quebraClienteD)
            {
                itensImpressao.Add(new LinhaImpressaoSpooler(linhaClienteD.Value, null, StringFormatFlags.DisplayFormatControl));
            }

            // In this copy the columns are installment, due date, amount, matching the order of
            // the values added per installment below.
            itensImpressao.Add(new LinhaImpressaoSpooler("Parcela", null, StringFormatFlags.DisplayFormatControl, StringAlignment.Near, StringAlignment.Near, null, false));
            itensImpressao.Add(new LinhaImpressaoSpooler("Vencimento", null, StringFormatFlags.DirectionRightToLeft, StringAlignment.Near, StringAlignment.Near, 50, false));
            itensImpressao.Add(new LinhaImpressaoSpooler("Valor", null, StringFormatFlags.DirectionRightToLeft, StringAlignment.Near, StringAlignment.Near, 100, true));

            // Each installment block opens with a rule and ends with a Code 128 barcode built from
            // prc_codigobarras, so every installment carries its own barcode.
            foreach (var parcela in arrParcela)
            {
                itensImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
                itensImpressao.Add(new LinhaImpressaoSpooler(parcela.prc_numeroparcela.ToString() + "/" + contaPagarReceber.cpr_numeroparcelas.ToString(), null, StringFormatFlags.DisplayFormatControl, StringAlignment.Near, StringAlignment.Near, null, false));
                itensImpressao.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaData(parcela.prc_datavencimento).ToString(), null, StringFormatFlags.DirectionRightToLeft, 50, false));
                itensImpressao.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(parcela.prc_valor, 2), null, StringFormatFlags.DirectionRightToLeft));

                itensImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.BarCode128, parcela.prc_codigobarras));
            }

            // The second copy prints only after the first has been handed to the spooler.
            impressaoSpooler.Imprimir(itensImpressao);

        }

        /// <summary>
        /// Imprime o comprovante da operação de pagamentos integrados com base na configuração de impressão de NFC-e
        /// </summary>
        /// <param name="idNotaFiscal"></param>
        public void ImprimirComprovanteIntegracaoPagamentos(int idNotaFiscal)
        {
            // The company parameters decide whether the integrated-payment receipt for
            // idNotaFiscal is printed.
            ParametrosEmpresaAppService paramentroAppService = new ParametrosEmpresaAppService();
            var parametrosEmpresa = paramentroAppService.RetornaDadosParametrosEmpresa();

            // With no parameters or no NFC-e print setting, the receipt is printed anyway.
            if (parametrosEmpresa == null || parametrosEmpresa.par_impressaonfce == null)
            {
                ImprissaoComprovanteIntegracaoPagamentos(idNotaFiscal);
            }
            else
            {
                // Both Imprimir and PerguntarAoUsuario lead straight to printing; any other value
                // matches no case and nothing is printed.
                switch ((ImpressaoComprovantes)parametrosEmpresa.par_impressaonfce)
                {
                    case ImpressaoComprovantes.Imprimir:
                        ImprissaoComprovanteIntegracaoPagamentos(idNotaFiscal);
                        break;
                    case ImpressaoComprovantes.PerguntarAoUsuario:
                        ImprissaoComprovanteIntegracaoPagamentos(idNotaFiscal);
                        break;
                }
            }

        }

        /// <summary>
        /// Prints the store and customer copies for one payment integration record. The class's
        /// _notaFiscalFrmaPgtoRepositoy must hold a row whose IntegraPagtoId equals
        /// idIntegracaoPagamento, because its fpg_id selects the payment form and thus how imp_json
        /// is read.
        /// </summary>
        public void ImprissaoComprovanteIntegracaoPagamentosByIntegracaoPagto(int idIntegracaoPagamento)
        {
            ImpressaoNaoFiscalSpooler impressaoSpooler = new ImpressaoNaoFiscalSpooler();
            RepositorioBase<IntegraPagto> repositorioIntegraPagto = new RepositorioBase<IntegraPagto>(new BancoDados());
            RepositorioBase<FormaPagamento> repositorioFormaPagamento = new RepositorioBase<FormaPagamento>(new BancoDados());
            // The Loja list collects the store copy and the Shop list collects the customer copy;
            // each is printed only if something was added to it.
            List<LinhaImpressaoSpooler> itensImpressaoLoja = new List<LinhaImpressaoSpooler>();
            List<LinhaImpressaoSpooler> itensImpressaoShop = new List<LinhaImpressaoSpooler>();

            var integraPagto = repositorioIntegraPagto.BuscarPorId(idIntegracaoPagamento);
            var formaPgto = repositorioFormaPagamento.BuscarPorId(_notaFiscalFrmaPgtoRepositoy.Buscar(n => n.IntegraPagtoId == idIntegracaoPagamento).fpg_id);

            // The form's fpg_tipointegracao is compared with the integer values of
            // TipoIntegracaoPagamento. A type that matches no branch leaves both lists empty, so
            // nothing prints.
            if (formaPgto.fpg_tipointegracao == (int)MelbeTro.PDV.Desktop.Enums.TipoIntegracaoPagamento.PayerQrcode)
            {
                // The Payer QR response has separate texts for each copy: the shop text goes
                // under the store heading and the customer text under the customer heading.
                PayerResponse retornoPayer = new JavaScriptSerializer().Deserialize<PayerResponse>(integraPagto.imp_json);

                itensImpressaoLoja.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Loja"));
                // QuebrarLinha splits the receipt text on "\n" and each piece's Value becomes one
                // printed line.
                var linhas = TextoHelper.QuebrarLinha(retornoPayer.shopTextReceipt, "\n");

                foreach (var item in linhas)
                {
                    itensImpressaoLoja.Add(new LinhaImpressaoSpooler(item.Value));
                }

                itensImpressaoShop.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Cliente"));
                var linhasShop = TextoHelper.QuebrarLinha(retornoPayer.customerTextReceipt, "\n");

                foreach (var item in linhasShop)
                {
                    itensImpressaoShop.Add(new LinhaImpressaoSpooler(item.Value));
                }
            }
            else if (formaPgto.fpg_tipointegracao == (int)MelbeTro.PDV.Desktop.Enums.TipoIntegracaoPagamento.PayerAprovacoesPOS)
            {
                // A POS approval stores only one receipt text, so both copies are built from it.
                RetornoIntegraPagtoPosDTO retornoPayer = new JavaScriptSerializer().Deserialize<RetornoIntegraPagtoPosDTO>(integraPagto.imp_json);

                itensImpressaoLoja.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Loja"));
                var linhas = TextoHelper.QuebrarLinha(retornoPayer.comprovante, "\n");

                foreach (var item in linhas)
                {
                    itensImpressaoLoja.Add(new LinhaImpressaoSpooler(item.Value));
                }

                itensImpressaoShop.Add(new LinhaImpressaoSpooler("COMPROVANTE DE PAGAMENTO - Via Cliente"));
                // The customer copy is the same text with every "LOJA" replaced by "CLIENTE"
                // (case-sensitive, anywhere in the text). For example, "VIA LOJA" becomes "VIA
                // CLIENTE".
                var linhasShop = TextoHelper.QuebrarLinha(retornoPayer.comprovante.Replace("LOJA","CLIENTE"), "\n");

                foreach (var item in linhasShop)
                {
                    itensImpressaoShop.Add(new LinhaImpressaoSpooler(item.Value));
                }
            }
            else if (formaPgto.fpg_tipointegracao == (int)MelbeTro.PDV.Desktop.Enums.TipoIntegracaoPagamento.TEF)
            {
                // For TEF, each copy is added as one item holding the whole text from viaCliente
                // or viaLoja, with no heading and no line splitting.
                TEF retornoTef = new JavaScriptSerializer().Deserialize<TEF>(integraPagto.imp_json);

                itensImpressaoShop.Add(new LinhaImpressaoSpooler(retornoTef.viaCliente));

                itensImpressaoLoja.Add(new LinhaImpressaoSpooler(retornoTef.viaLoja));
            }
            else if (formaPgto.fpg_tipointegracao == (int)MelbeTro.PDV.Desktop.Enums.TipoIntegracaoPagamento.Stone)
            {
                // For Stone, MontarComprovanteStone is called once per copy, with Loja and with
                // Cliente, and each result is added as one item.
                var linhasLoja = MontarComprovanteStone(integraPagto, ImpressaoComprovantePagto.Loja);
                var linhasShop = MontarComprovanteStone(integraPagto, ImpressaoComprovantePagto.Cliente);

                itensImpressaoShop.Add(new LinhaImpressaoSpooler(linhasShop));

                itensImpressaoLoja.Add(new LinhaImpressaoSpooler(linhasLoja));
            }

            // The store copy always prints first, whatever order the branches filled the lists in;
            // an empty list is skipped, so a copy with no content is never sent.
            if(itensImpressaoLoja.Count > 0)
                impressaoSpooler.Imprimir(itensImpressaoLoja);

            if(itensImpressaoShop.Count>0)
                impressaoSpooler.Imprimir(itensImpressaoShop);

        }

    }
}
