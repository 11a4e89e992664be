/*
 * Prints a credit-sale statement for one invoice, so nothing is printed unless a receivable linked
 * to that invoice is found. The invoice is loaded, then its receivable, then the customer's name
 * and CPF/CNPJ. A shared header is built once from the first PDV's location and company. Each
 * store-credit payment line on the invoice then adds an installment table, an optional promissory
 * note and a signature block before the list is printed. After each print the list is cut back to
 * the header, so the next payment line starts from the same header. Any installment due today also
 * triggers a separate payment receipt while the table is being built.
 */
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

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class CarneAppService
    {
        /// <summary>
        /// Builds every spooler line in memory and hands the list to
        /// ImprimirNaoFiscalSpooler.Imprimir once per store-credit payment line, so one invoice can
        /// produce several printouts.
        /// </summary>
        public void ImprimirDemonstrativo(int idNotaFiscal)
        {
            // The lookup on the next line reads notaFiscal.Id, so this invoice must exist.
            var notaFiscal = _notaFiscalRepositoy.BuscarPorId(idNotaFiscal);
            // First attempt matches the receivable through its NotaFiscalId link. If neither this
            // nor the fallback finds a row, the whole printout below is skipped.
            var contaPagarReceber = _contaPagarReceberRepositoy.Buscar(c => c.NotaFiscalId == notaFiscal.Id);

            /* Testa o outro número caso o primeiro não encontre. */
            if (contaPagarReceber == null)
            {
                contaPagarReceber = _contaPagarReceberRepositoy.Buscar(c => c.ntf_id == notaFiscal.ntf_id);
            }

            // Defaults come from the invoice's recipient fields. A linked customer record can
            // override the document and fill in a missing name.
            var cpfCnpjCliente = notaFiscal.ntf_cnpjcpfdest;
            var nomeCliente = notaFiscal.ntf_nomedest;
            
            Cliente cliente = null;
            if (notaFiscal.pes_id.HasValue)
            {
                cliente = _clienteRepositoy.Buscar(c => c.pes_id == notaFiscal.pes_id);

                if (cliente != null)
                {
                    // The customer's CPF takes precedence over its CNPJ. If both are empty, the
                    // invoice's ntf_cnpjcpfdest is kept.
                    if (!string.IsNullOrEmpty(cliente.pef_cpf))
                    {
                        cpfCnpjCliente = cliente.pef_cpf;
                    }
                    else if (!string.IsNullOrEmpty(cliente.pej_cnpj))
                    {
                        cpfCnpjCliente = cliente.pej_cnpj;
                    }

                    // The invoice name wins whenever it is present. The customer's pes_nome is
                    // used only when the invoice name is empty.
                    if (string.IsNullOrEmpty(nomeCliente))
                    {
                        nomeCliente = cliente.pes_nome;
                    }
                }
            }
            
            if (contaPagarReceber != null)
            {
                // Each repository is given its own new BancoDados instance.
                var repPdv = new RepositorioBase<Pdv>(new BancoDados());
                var repLocal = new RepositorioBase<LocaisEmpresa>(new BancoDados());
                var repEmpresa = new RepositorioBase<Empresa>(new BancoDados());

                // First() throws when the Pdv table is empty. The first PDV row decides which
                // location and company appear in the header.
                var pdv = repPdv.ListarTodos().First();
                var local = repLocal.BuscarPorId(pdv.loc_id);
                var empresa = repEmpresa.BuscarPorId(pdv.emp_id);

                // The CNPJ printed in the header comes from the location, not from the company
                // record.
                var cnpj = new CNPJ(local.loc_cnpj);

                var docsCarne = new ImpressaoNaoFiscalSpooler();
                var lsDocsCarne = new List<LinhaImpressaoSpooler>();

                var logomarca = _pdvAppService.retornarLogomarca();
                lsDocsCarne.Add(new LinhaImpressaoSpooler(logomarca));
                lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                lsDocsCarne.Add(new LinhaImpressaoSpooler($"{empresa.emp_razaosocial}"));

                // The location's trade name is preferred, and the company's trade name is used
                // only when the location's is empty.
                if (!string.IsNullOrEmpty(local.loc_nomefantasia))
                {
                    lsDocsCarne.Add(new LinhaImpressaoSpooler($"{local.loc_nomefantasia}"));
                }
                else
                {
                    lsDocsCarne.Add(new LinhaImpressaoSpooler($"{empresa.emp_nomefantasia}"));
                }

                lsDocsCarne.Add(new LinhaImpressaoSpooler($"CNPJ: {cnpj.RetornaCnpjFormatado()}"));

                lsDocsCarne.Add(new LinhaImpressaoSpooler($"Rua: {local.loc_logradouro}, Numero: {local.loc_numeroestabelecimento}, {local.loc_complemento}"));
                lsDocsCarne.Add(new LinhaImpressaoSpooler($" Bairro: {local.loc_bairro} Cidade: {local.loc_cidade} - {local.loc_uf}"));
                lsDocsCarne.Add(new LinhaImpressaoSpooler($" Fone: {local.loc_telefone}"));
                lsDocsCarne.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
                lsDocsCarne.Add(new LinhaImpressaoSpooler("DEMONSTRATIVO DE VENDA A PRAZO"));
                // From here on, labels and values are added as separate lines. Each value line
                // carries DirectionRightToLeft, unlike its label.
                lsDocsCarne.Add(new LinhaImpressaoSpooler($"Nº da NFC-e: {notaFiscal.ntf_numero}", null, StringFormatFlags.DisplayFormatControl));
                lsDocsCarne.Add(new LinhaImpressaoSpooler($"Série: {notaFiscal.ntf_serie}", null, StringFormatFlags.DirectionRightToLeft, tamanho: 100, quebrarLinha: true));
                lsDocsCarne.Add(new LinhaImpressaoSpooler("Data/Hora de Emissão:"));
                lsDocsCarne.Add(new LinhaImpressaoSpooler($"{notaFiscal.ntf_dataemissao.RetornaDataHoraInvertida()}", null, StringFormatFlags.DirectionRightToLeft));
                lsDocsCarne.Add(new LinhaImpressaoSpooler("Valor Total R$:"));
                lsDocsCarne.Add(new LinhaImpressaoSpooler($"{notaFiscal.ntf_valortotal.RetornarFormatado()}", null, StringFormatFlags.DirectionRightToLeft));
                lsDocsCarne.Add(new LinhaImpressaoSpooler("Valor à Receber R$:"));
                lsDocsCarne.Add(new LinhaImpressaoSpooler($"{contaPagarReceber.cpr_valorpagarreceber.RetornarFormatado()}", null, StringFormatFlags.DirectionRightToLeft));


                // The customer code prefix appears only when a customer record was found. For
                // example, code 15 and name Ana give "Cliente: 15 - Ana". QuebrarPalavras splits
                // the text, and each piece is added as its own line.
                var quebraNomeLinha = (cliente != null) ? string.Format("Cliente: {0} - {1}", cliente.cli_codigo, nomeCliente) : $"Cliente: {nomeCliente}";
                foreach (var item in quebraNomeLinha.QuebrarPalavras())
                {
                    lsDocsCarne.Add(new LinhaImpressaoSpooler(item.Value));
                }

                // The document type is chosen purely by length: 11 characters prints as CPF and 14
                // as CNPJ. Any other length prints no document line in the header.
                if (!string.IsNullOrEmpty(cpfCnpjCliente) && cpfCnpjCliente.Length == 11)
                {
                    lsDocsCarne.Add(new LinhaImpressaoSpooler($"CPF: {new CPF(cpfCnpjCliente).RetornaCpfFormatado()}"));
                }
                else if (!string.IsNullOrEmpty(cpfCnpjCliente) && cpfCnpjCliente.Length == 14)
                {
                    lsDocsCarne.Add(new LinhaImpressaoSpooler($"CNPJ: {new CNPJ(cpfCnpjCliente).RetornaCnpjFormatado()}"));
                }

                var repNotaFiscalFormaPgto = new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados());
                var formasPagamento = repNotaFiscalFormaPgto.Consultar(f => f.NotaFiscalId == notaFiscal.Id).ToList();
                // Records where the shared header ends, so the RemoveRange after each print can
                // cut the list back to exactly this point.
                var totalLinhasCabecalho = lsDocsCarne.Count;

                // A FormaPagamento row is looked up for every payment line. Only the CreditoLoja
                // type adds lines or prints anything.
                foreach (var notaFiscalFormaPgto in formasPagamento)
                {
                    var repFormaPagamento = new RepositorioBase<FormaPagamento>(new BancoDados());
                    var formaPagamento = repFormaPagamento.Buscar(f => f.fpg_id == notaFiscalFormaPgto.fpg_id);
                    if (formaPagamento.fpg_tipopagamento == (int)FormaPagamento.tipopagamento.CreditoLoja)
                    {
                        lsDocsCarne.Add(new LinhaImpressaoSpooler($"Forma de Pagamento: {notaFiscalFormaPgto.fpg_descricao}", null, StringFormatFlags.DisplayFormatControl));
                        lsDocsCarne.Add(new LinhaImpressaoSpooler($"Cond. de Pagamento: {notaFiscalFormaPgto.cpg_descricao}", null, StringFormatFlags.DisplayFormatControl));
                        // These three lines form the column headings. The installment rows below
                        // use the same flags, with size 50 and no break on the middle column.
                        lsDocsCarne.Add(new LinhaImpressaoSpooler($"Vencimento", null, StringFormatFlags.DisplayFormatControl));
                        lsDocsCarne.Add(new LinhaImpressaoSpooler($"Parcela", null, StringFormatFlags.DirectionRightToLeft, tamanho: 50, quebrarLinha: false));
                        lsDocsCarne.Add(new LinhaImpressaoSpooler($"Valor", null, StringFormatFlags.DirectionRightToLeft, tamanho: 100, quebrarLinha: true));
                        lsDocsCarne.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));

                        var repParcela = new RepositorioBase<Parcela>(new BancoDados());
                        // Follows the same two-key fallback used for the receivable:
                        // ContaPagarReceberId first, then cpr_id when nothing matched.
                        var parcelas = repParcela.Consultar(p => p.ContaPagarReceberId == contaPagarReceber.Id).ToList();

                        if (parcelas.Count==0)
                        {
                            parcelas = repParcela.Consultar(p => p.cpr_id == contaPagarReceber.cpr_id).ToList();
                        }

                        // Rows are sorted by installment number. The denominator comes from the
                        // receivable's cpr_numeroparcelas, not from the count of rows loaded, so
                        // installment 2 of a 3-installment account prints "2/3".
                        foreach (var parcela in parcelas.OrderBy(p => p.prc_numeroparcela))
                        {
                            lsDocsCarne.Add(new LinhaImpressaoSpooler(parcela.prc_datavencimento.RetornaData().ToString(), null, StringFormatFlags.DisplayFormatControl));
                            lsDocsCarne.Add(new LinhaImpressaoSpooler($"{parcela.prc_numeroparcela}/{contaPagarReceber.cpr_numeroparcelas}", null, StringFormatFlags.DirectionRightToLeft, 50, false));
                            lsDocsCarne.Add(new LinhaImpressaoSpooler($"{parcela.prc_valor.RetornarFormatado()}", null, StringFormatFlags.DirectionRightToLeft));

                            // An installment due today produces a receipt through
                            // ImprimirComprovantePagamento. This happens while the table is still
                            // being built, so the receipt comes out before this statement is
                            // printed.
                            if (Convert.ToDateTime(parcela.prc_datavencimento).Date == DateTime.Today)
                            {
                                //Gerar o comprovante de pagamento da parcela
                                dynamic jsonPagamento = new System.Dynamic.ExpandoObject();
                                // The receipt records zero interest and zero discount, with
                                // valorPago equal to the full installment value. cliente, cpf and
                                // cnpj are read from the invoice's recipient fields, not from the
                                // customer values resolved above.
                                jsonPagamento.cpr_numerodocumento = contaPagarReceber.cpr_numerodocumento;
                                jsonPagamento.prc_numeroparcela = parcela.prc_numeroparcela;
                                jsonPagamento.cliente = notaFiscal.ntf_nomedest;
                                jsonPagamento.cpf = notaFiscal.ntf_cnpjcpfdest;
                                jsonPagamento.cnpj = notaFiscal.ntf_cnpjcpfdest;
                                jsonPagamento.formaPagamento = notaFiscalFormaPgto.fpg_descricao;
                                jsonPagamento.condicaoPagamento = notaFiscalFormaPgto.cpg_descricao;
                                jsonPagamento.valorTotalJuros = 0;
                                jsonPagamento.valorDesconto = 0;
                                jsonPagamento.valorPago = parcela.prc_valor;
                                jsonPagamento.prc_valor = parcela.prc_valor;
                                ImprimirComprovantePagamento(jsonPagamento);
                            }

                        }

                        lsDocsCarne.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));

                        var repParametroEmpresa = new RepositorioBase<ParametrosEmpresa>(new BancoDados());
                        // The company parameters are selected by Program.CodigoEmpresa, not by the
                        // PDV's emp_id used for the header.
                        var slqParmetro = string.Format("SELECT * FROM ParametrosEmpresa WHERE emp_id = {0}", Program.CodigoEmpresa);

                        // DefaultIfEmpty(null) followed by FirstOrDefault returns null when no
                        // parameter row exists.
                        var parametroEmpresa = repParametroEmpresa.ComandoSql(slqParmetro).DefaultIfEmpty(null).FirstOrDefault();

                        // Without a parameter row, no promissory note and no signature block are
                        // added. The statement is printed straight after the closing rule.
                        if (parametroEmpresa != null)
                        {
                            // If promissory text is configured, the note section is added and
                            // followed by the signature block. Otherwise the signature block comes
                            // alone, after three blank lines.
                            if (!string.IsNullOrEmpty(parametroEmpresa.par_descritivopromissoria))
                            {
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler("NOTA PROMISSÓRIA"));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));

                                foreach (var textPromissoria in parametroEmpresa.par_descritivopromissoria.QuebrarPalavras())
                                {
                                    // Each piece of the promissory text uses the StringAlignment
                                    // overload with Near and Center alignment and size 98.
                                    lsDocsCarne.Add(new LinhaImpressaoSpooler(textPromissoria.Value, null, StringAlignment.Near, StringAlignment.Center, 98, quebrarLinha: true));
                                }

                                lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler("DECLARO ESTAR CIENTE"));

                                // The signature line prints the invoice's ntf_nomedest, not the
                                // nomeCliente fallback taken from the customer record.
                                foreach (var textCiente in notaFiscal.ntf_nomedest.QuebrarPalavras())
                                {
                                    lsDocsCarne.Add(new LinhaImpressaoSpooler(textCiente.Value, null, StringFormatFlags.DisplayFormatControl));
                                }
                            }
                            else
                            {
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
                                lsDocsCarne.Add(new LinhaImpressaoSpooler("DECLARO ESTAR CIENTE"));

                                foreach (var textCiente in notaFiscal.ntf_nomedest.QuebrarPalavras())
                                {
                                    lsDocsCarne.Add(new LinhaImpressaoSpooler(textCiente.Value, null, StringFormatFlags.DisplayFormatControl));
                                }
                            }

                            // Uses the same length rule as the header. This block adds a third
                            // branch that prints an empty "CPF/CNPJ: " label when the length
                            // matches neither.
                            if (!string.IsNullOrEmpty(cpfCnpjCliente) && cpfCnpjCliente.Length == 11)
                            {
                                lsDocsCarne.Add(new LinhaImpressaoSpooler($"CPF: {new CPF(cpfCnpjCliente).RetornaCpfFormatado()}"));
                            }
                            else if (!string.IsNullOrEmpty(cpfCnpjCliente) && cpfCnpjCliente.Length == 14)
                            {
                                lsDocsCarne.Add(new LinhaImpressaoSpooler($"CNPJ: {new CNPJ(cpfCnpjCliente).RetornaCnpjFormatado()}"));
                            }
                            else
                            {
                                lsDocsCarne.Add(new LinhaImpressaoSpooler($"CPF/CNPJ: "));
                            }

                            lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                            lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                            lsDocsCarne.Add(new LinhaImpressaoSpooler(""));
                        }

                        // Prints the header together with this payment line's section.
                        docsCarne.Imprimir(lsDocsCarne);
                        // Keeps only the first totalLinhasCabecalho lines. For example, with a
                        // 20-line header and 45 lines in the list, 25 lines are removed starting
                        // at index 20.
                        lsDocsCarne.RemoveRange(totalLinhasCabecalho, lsDocsCarne.Count - totalLinhasCabecalho);
                    }
                }



            }
        }
    }
}
