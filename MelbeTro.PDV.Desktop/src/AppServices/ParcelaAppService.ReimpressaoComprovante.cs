/*
 * Rebuilds and prints a payment receipt for a single installment, using the dynamic dadosPagamento
 * data. The method reads the first PDV record to get the company and location for the header. It
 * loads the installment and its parent account by id and, when that account exists, the customer.
 * The amounts printed come from the keys valorJuros, valorMulta, valordescontos and valorQuitado
 * in dadosPagamento, not from the stored installment. Lines are collected in print order and
 * handed to the non-fiscal spooler at the end, so the order of the Add calls is the layout of the
 * receipt.
 */
namespace MelbeTro.PDV.Desktop.AppServices
{
    using MelbeTro.Data.Local;
    using MelbeTro.Data.Local.Entidades;
    using MelbeTro.Data.Local.Repositorios;
    using MelbeTro.Domain.ValueObjects;
    using MelbeTro.Helpers;
    using MelbeTro.PDV.Desktop.Enums;
    using MelbeTro.PDV.Desktop.Util;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    public partial class ParcelaAppService
    {
        /// <summary>
        /// dadosPagamento must be indexable by string keys. prc_id may be any value Convert.ToInt64
        /// accepts, while each money key is cast to decimal at runtime through the dynamic binder.
        /// </summary>
        public void ReImprimirComprovantePagamento(dynamic dadosPagamento)
        {
            // Each repository gets its own BancoDados instance, so no database object is shared
            // between the lookups below.
            var pdvRepositorioBase = new RepositorioBase<Pdv>(new BancoDados());
            var repositorioLocaisEmpresa = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var repositorioEmpresa = new RepositorioBase<Empresa>(new BancoDados());

            // The first PDV row stands for this terminal. First throws InvalidOperationException
            // when the table is empty, and then nothing is printed.
            var pdv = pdvRepositorioBase.ListarTodos().First();
            var local = repositorioLocaisEmpresa.BuscarPorId(pdv.loc_id);

            var empresa = repositorioEmpresa.BuscarPorId(pdv.emp_id);
            // The header CNPJ comes from the location record and the company name from the Empresa
            // record, so both the location and the company must exist for the PDV's ids.
            var cnpj = new CNPJ(local.loc_cnpj);

            var repositorioBaseParcela = new RepositorioBase<Parcela>(new BancoDados());

            long idParcela = Convert.ToInt64(dadosPagamento["prc_id"]);
            // The installment's cpr_id links it to the account read next, and its fpg_id and
            // cpg_id decide whether the payment sections are printed further down.
            var parcela = repositorioBaseParcela.Buscar(prc => prc.prc_id == idParcela);

            var repositorioBaseContaPagarReceber = new RepositorioBase<ContaPagarReceber>(new BancoDados());
            var contaPagarReceber = repositorioBaseContaPagarReceber.Buscar(cpr => cpr.cpr_id == parcela.cpr_id);

            var linhasImpressao = new List<LinhaImpressaoSpooler>();

            var logomarca = _pdvAppService.retornarLogomarca();

            // Header block: logo, company name, formatted CNPJ, address and phone, closed by a
            // separator.
            linhasImpressao.Add(new LinhaImpressaoSpooler(logomarca));
            linhasImpressao.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));
            linhasImpressao.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
            linhasImpressao.Add(new LinhaImpressaoSpooler(" Rua: " + local.loc_logradouro + ", Numero: " + local.loc_numeroestabelecimento + ", " + local.loc_complemento));
            linhasImpressao.Add(new LinhaImpressaoSpooler(" Bairro: " + local.loc_bairro + " Cidade: " + local.loc_cidade + " - " + local.loc_uf));
            linhasImpressao.Add(new LinhaImpressaoSpooler(" Fone: " + local.loc_telefone));
            linhasImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
            linhasImpressao.Add(new LinhaImpressaoSpooler());

            linhasImpressao.Add(new LinhaImpressaoSpooler("COMPROVANTE DE RECEBIMENTO"));

            // Customer lines appear only when the installment's account was found, and the
            // customer is matched by that account's pes_id.
            if(contaPagarReceber != null)
            {
                var repositorioBaseCliente = new RepositorioBase<Cliente>(new BancoDados());
                var cliente = repositorioBaseCliente.Buscar(cli => cli.pes_id == contaPagarReceber.pes_id);

                linhasImpressao.Add(new LinhaImpressaoSpooler("Cliente: " + cliente.pes_nome, formatFlags: StringFormatFlags.DisplayFormatControl));

                // CPF takes precedence: a customer with both documents prints only the CPF, and a
                // customer with neither prints no document line.
                if(!string.IsNullOrEmpty(cliente.pef_cpf))
                {
                    var CPF_Cliente = new CPF(cliente.pef_cpf);
                    linhasImpressao.Add(new LinhaImpressaoSpooler("CPF: " + CPF_Cliente.RetornaCpfFormatado(), formatFlags: StringFormatFlags.DisplayFormatControl));
                }
                else if(!string.IsNullOrEmpty(cliente.pej_cnpj))
                {
                    var CNPJ_Cliente = new CNPJ(cliente.pej_cnpj);
                    linhasImpressao.Add(new LinhaImpressaoSpooler("CNPJ: " + CNPJ_Cliente.RetornaCnpjFormatado(), formatFlags: StringFormatFlags.DisplayFormatControl));
                }
            }

            linhasImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));

            var valor = 0.00m;
            var valorJuros = 0.00m;
            var valorMulta = 0.00m;

            decimal valorDescontos = 0;

            decimal valorJurosMulta;
            decimal valorTotalSemDescontos;

            linhasImpressao.Add(new LinhaImpressaoSpooler("PARCELAS"));
            valor = (decimal)dadosPagamento["prc_valor"];
            valorJuros = (decimal)dadosPagamento["valorJuros"];
            valorMulta = (decimal)dadosPagamento["valorMulta"];
            valorDescontos = (decimal)dadosPagamento["valordescontos"];
            // Worked example: valorQuitado 100.00 and valordescontos 10.00 give 90.00, which is
            // printed as Vlr Liq.
            valorTotalSemDescontos = (decimal)dadosPagamento["valorQuitado"] - valorDescontos;

            // Continuing the example, valorJuros 2.00 and valorMulta 1.00 give 93.00. Despite its
            // name, this value is the grand total, printed both as Vlr Total and as VALOR PAGO.
            valorJurosMulta = valorTotalSemDescontos + valorJuros + valorMulta;

            // The column headers sit at positionPerc null, 42, 59, 75 and 100. The value row below
            // repeats 42, 59 and 75 so that interest, fine and net value line up under their
            // headers.
            linhasImpressao.Add(new LinhaImpressaoSpooler("Doc/Nº", formatFlags: StringFormatFlags.DisplayFormatControl, textAlignment: StringAlignment.Near, lineAlignment: StringAlignment.Near, positionPerc: null, noWordWrap: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler("Juros", formatFlags: StringFormatFlags.DirectionRightToLeft, textAlignment: StringAlignment.Near, lineAlignment: StringAlignment.Near, positionPerc: 42, noWordWrap: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler("Multa", formatFlags: StringFormatFlags.DirectionRightToLeft, textAlignment: StringAlignment.Near, lineAlignment: StringAlignment.Near, positionPerc: 59, noWordWrap: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler("Vlr Liq", formatFlags: StringFormatFlags.DirectionRightToLeft, textAlignment: StringAlignment.Near, lineAlignment: StringAlignment.Near, positionPerc: 75, noWordWrap: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler("Vlr Total", formatFlags: StringFormatFlags.DirectionRightToLeft, textAlignment: StringAlignment.Near, lineAlignment: StringAlignment.Near, positionPerc: 100, noWordWrap: true));
            // The null-conditional yields null when no account was found, and concatenation treats
            // null as empty. The document column then reads, for example, "/3" instead of "123/3".
            linhasImpressao.Add(new LinhaImpressaoSpooler((string)(contaPagarReceber?.cpr_numerodocumento + "/" + dadosPagamento["prc_numeroparcela"]), formatFlags: StringFormatFlags.DisplayFormatControl, textAlignment: StringAlignment.Near, lineAlignment: StringAlignment.Near, positionPerc: null, noWordWrap: false));
            // Interest and fine are formatted straight from dadosPagamento, so they match the
            // valorJuros and valorMulta used in the total.
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: ValorHelper.RetornarFormatado((decimal)dadosPagamento["valorJuros"], qtdCasasDecimais: 2), formatFlags: StringFormatFlags.DirectionRightToLeft, positionPerc: 42, applyBold: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: ValorHelper.RetornarFormatado((decimal)dadosPagamento["valorMulta"], qtdCasasDecimais: 2), formatFlags: StringFormatFlags.DirectionRightToLeft, positionPerc: 59, applyBold: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: ValorHelper.RetornarFormatado(valorTotalSemDescontos, qtdCasasDecimais: 2), formatFlags: StringFormatFlags.DirectionRightToLeft, positionPerc: 75, applyBold: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: ValorHelper.RetornarFormatado(valorJurosMulta, qtdCasasDecimais: 2), formatFlags: StringFormatFlags.DirectionRightToLeft));
            linhasImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));

            // Payment method and condition are printed only when the installment stores them. The
            // condition block sits inside the method block, so a cpg_id without an fpg_id is never
            // printed.
            if(parcela.fpg_id != null)
            {
                linhasImpressao.Add(new LinhaImpressaoSpooler("Forma de Pagamento:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));

                var repositorioBaseFormaPagamento = new RepositorioBase<FormaPagamento>(new BancoDados());
                var formaPagamento = repositorioBaseFormaPagamento.Buscar(fpg => fpg.fpg_id == parcela.fpg_id);

                // The description is printed with the right-to-left flag, the same pattern the
                // summary below uses for its values.
                linhasImpressao.Add(new LinhaImpressaoSpooler(text: formaPagamento.fpg_descricao, formatFlags: StringFormatFlags.DirectionRightToLeft));

                if(parcela.cpg_id != null)
                {
                    var repositorioBaseCondicaoPagamento = new RepositorioBase<CondicaoPagamento>(new BancoDados());
                    var condicaoPagamento = repositorioBaseCondicaoPagamento.Buscar(cpg => cpg.cpg_id == parcela.cpg_id);

                    linhasImpressao.Add(new LinhaImpressaoSpooler("Condição de Pagamento:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));
                    linhasImpressao.Add(new LinhaImpressaoSpooler(text: condicaoPagamento.cpg_descricao, formatFlags: StringFormatFlags.DirectionRightToLeft));
                }

                linhasImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
            }

            // Each summary entry is a label line followed by a value line. VALOR PARCELAS shows
            // valorQuitado before discounts, and discounts are listed on their own line.
            linhasImpressao.Add(new LinhaImpressaoSpooler("VALOR PARCELAS R$:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: ValorHelper.RetornarFormatado((decimal)dadosPagamento["valorQuitado"], qtdCasasDecimais: 2), formatFlags: StringFormatFlags.DirectionRightToLeft));
            linhasImpressao.Add(new LinhaImpressaoSpooler("VALOR JUROS R$:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: ValorHelper.RetornarFormatado(valorJuros, qtdCasasDecimais: 2), formatFlags: StringFormatFlags.DirectionRightToLeft));
            linhasImpressao.Add(new LinhaImpressaoSpooler("VALOR MULTA R$:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: ValorHelper.RetornarFormatado(valorMulta, qtdCasasDecimais: 2), formatFlags: StringFormatFlags.DirectionRightToLeft));
            linhasImpressao.Add(new LinhaImpressaoSpooler("VALOR DESCONTOS R$:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: ValorHelper.RetornarFormatado((decimal)dadosPagamento["valordescontos"], qtdCasasDecimais: 2), formatFlags: StringFormatFlags.DirectionRightToLeft));

            // The separator divides the component amounts from the final paid value and the
            // identification lines.
            linhasImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
            linhasImpressao.Add(new LinhaImpressaoSpooler("VALOR PAGO R$:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));
            // VALOR PAGO reuses the total computed above, not valorQuitado, so it includes
            // interest and fine and excludes discounts.
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: ValorHelper.RetornarFormatado(valorJurosMulta, qtdCasasDecimais: 2), formatFlags: StringFormatFlags.DirectionRightToLeft));
            linhasImpressao.Add(new LinhaImpressaoSpooler("Data/Hora:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));
            // The timestamp is taken when the reprint runs, not from the original payment.
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: DataHelpers.RetornaDataHoraInvertida(System.DateTime.Now), formatFlags: StringFormatFlags.DirectionRightToLeft));
            linhasImpressao.Add(new LinhaImpressaoSpooler("Caixa Nº:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));
            // The cashier number comes from the same PDV record that supplied the header.
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: pdv.NroCaixa.ToString(), formatFlags: StringFormatFlags.DirectionRightToLeft));
            linhasImpressao.Add(new LinhaImpressaoSpooler("Operador do Caixa:", formatFlags: StringFormatFlags.DisplayFormatControl, positionPerc: null, applyBold: false));
            // The operator name is read from Program.DadosLogin at the time of the reprint.
            linhasImpressao.Add(new LinhaImpressaoSpooler(text: Program.DadosLogin.nome, formatFlags: StringFormatFlags.DirectionRightToLeft));

            linhasImpressao.Add(new LinhaImpressaoSpooler());

            // The list is handed over only after every lookup and cast above has succeeded, so an
            // exception earlier in the method leaves the printer untouched.
            var impressao = new ImpressaoNaoFiscalSpooler();
            impressao.Imprimir(linhasImpressao);
        }
    }
}
