/*
 * Prints an installment-sale statement for the current sale, with a barcode line for each
 * installment. It reads the first PDV record, then the branch and company it points to, for the
 * header. The body uses notaFiscal, contaPagarReceber, the client repository and the PDV service's
 * logo. Each payment entry of the note whose payment type is 5 gets an installment table built
 * from the Parcela rows of the receivable. If an installment falls due today, a payment receipt is
 * printed on the spot through ImprimirComprovantePagamento. The line list is then printed through
 * ImpressaoNaoFiscalSpooler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class CarneAppService
    {
        public void ModeloNaoFiscal()
        {
            // Each repository is given its own new BancoDados instance rather than a shared one.
            var pdvRepo = new RepositorioBase<Pdv>(new BancoDados());
            var localRepo = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var empresaRepo = new RepositorioBase<Empresa>(new BancoDados());
            // First() throws InvalidOperationException when the Pdv table is empty. Only that
            // row's loc_id and emp_id pick the branch and company used in the header.
            var pdv = pdvRepo.ListarTodos().First();
            var local = localRepo.BuscarPorId(pdv.loc_id);
            var empresa = empresaRepo.BuscarPorId(pdv.emp_id);
            // The branch CNPJ is wrapped once here and formatted again in both header blocks
            // below.
            var cnpj = new CNPJ(local.loc_cnpj);

					{
						
						var Impressao = new ImpressaoNaoFiscalSpooler();
						var linhas = new List<LinhaImpressaoSpooler>();

						// The logo is fetched once and reused as the first line of the second
						// layout, so changing it here changes both.
						System.Drawing.Image logomarca = _pdvAppService.retornarLogomarca();
						linhas.Add(new LinhaImpressaoSpooler(logomarca));
						linhas.Add(new LinhaImpressaoSpooler(""));
						linhas.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));
						// The branch trade name takes precedence; the company trade name is used
						// only when the branch one is null or empty.
						if (!string.IsNullOrEmpty(local.loc_nomefantasia))
						{
							linhas.Add(new LinhaImpressaoSpooler(local.loc_nomefantasia));
						}
						else
						{
							linhas.Add(new LinhaImpressaoSpooler(empresa.emp_nomefantasia));
						}
						linhas.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
						linhas.Add(new LinhaImpressaoSpooler("Rua: " + local.loc_logradouro + ", Numero: " + local.loc_numeroestabelecimento + ", " + local.loc_complemento));
						linhas.Add(new LinhaImpressaoSpooler(" Bairro: " + local.loc_bairro + " Cidade: " + local.loc_cidade + " - " + local.loc_uf));
						linhas.Add(new LinhaImpressaoSpooler(" Fone: " + local.loc_telefone));
						linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
		
						
						linhas.Add(new LinhaImpressaoSpooler("DEMONSTRATIVO DE VENDA A PRAZO"));
						linhas.Add(new LinhaImpressaoSpooler("Nº da NFC-e: " + notaFiscal.ntf_numero.ToString(), displayFormatFlags: StringFormatFlags.DisplayFormatControl));
						// Two-column rows pair a DisplayFormatControl label on the left with one
						// or more DirectionRightToLeft cells. In this method, addPalavra takes the
						// values 50 and 100 on those cells, and addLinha: true appears only on the
						// last cell of some rows.
						linhas.Add(new LinhaImpressaoSpooler("Série: " + notaFiscal.ntf_serie.ToString(), displayFormatFlags: StringFormatFlags.DirectionRightToLeft, addPalavra: 100, addLinha: true));						
						linhas.Add(new LinhaImpressaoSpooler("Data/Hora de Emissão:", displayFormatFlags: StringFormatFlags.DisplayFormatControl));
						linhas.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaDataHoraInvertida(notaFiscal.ntf_dataemissao), displayFormatFlags: StringFormatFlags.DirectionRightToLeft));
						
						linhas.Add(new LinhaImpressaoSpooler("Valor Total R$:", displayFormatFlags: StringFormatFlags.DisplayFormatControl));
						linhas.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(notaFiscal.ntf_valortotal), displayFormatFlags: StringFormatFlags.DirectionRightToLeft));
						linhas.Add(new LinhaImpressaoSpooler("Valor à Receber R$:", displayFormatFlags: StringFormatFlags.DisplayFormatControl));
						linhas.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(contaPagarReceber.cpr_valorpagarreceber), displayFormatFlags: StringFormatFlags.DirectionRightToLeft));
						
						// These start from the values stored on the note and are overridden below
						// by the registered client's data when one is found.
						var cpfCnpjDest = notaFiscal.ntf_cnpjcpfdest;
						var nomeDest = notaFiscal.ntf_nomedest;
						Cliente cliente = null;
						// The client lookup runs only when the note carries a pes_id, and a
						// missing client leaves both values as the note had them.
						if (notaFiscal.pes_id != null)
						{
							cliente = _clienteRepositoy.Buscar(c => c.pes_id == notaFiscal.pes_id);
							if (cliente != null)
							{
								// A registered CPF wins over a registered CNPJ, and either
								// replaces the document stored on the note; if both are empty, the
								// note's document stays.
								if (!string.IsNullOrEmpty(cliente.pef_cpf))
								{
									cpfCnpjDest = cliente.pef_cpf;
								}
								else if (!string.IsNullOrEmpty(cliente.pej_cnpj))
								{
									cpfCnpjDest = cliente.pej_cnpj;
								}
								if (string.IsNullOrEmpty(nomeDest))
								{
									nomeDest = cliente.pes_nome;
								}
							}
						}



					// With a registered client the text is "Cliente: <cli_codigo> - <name on the
					// note>"; otherwise it is "Cliente: " followed by the name on the note alone.
					var dadosCliente = cliente != null ? string.Format("Cliente: {0} - {1}", cliente.cli_codigo, notaFiscal.ntf_nomedest) : "Cliente: " + notaFiscal.ntf_nomedest;										
						var clienteQuebra = DataHelpers.QuebrarPalavras(dadosCliente);
						
						if(!string.IsNullOrEmpty(cpfCnpjDest))
						{
							// The document type is chosen purely by length: 11 characters prints
							// as CPF, 14 as CNPJ, and any other length, such as a masked
							// 18-character CNPJ, prints no document line.
							if(cpfCnpjDest.Length == 11)
							{
						    	linhas.Add(new LinhaImpressaoSpooler("CPF: " + new CPF(cpfCnpjDest).RetornaCpfFormatado(), displayFormatFlags: StringFormatFlags.DisplayFormatControl));
							}	   
							
							if(cpfCnpjDest.Length == 14)
							{
						    	linhas.Add(new LinhaImpressaoSpooler("CNPJ: " + new CNPJ(cpfCnpjDest).RetornaCnpjFormatado(), displayFormatFlags: StringFormatFlags.DisplayFormatControl));
							}	   
						}
						
						var repoNotaFormaPgto = new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados());
						// Every payment entry of this note is visited, and each one looks up its
						// FormaPagamento with a fresh repository.
						var notasFormasPgto = repoNotaFormaPgto.Consultar<NotaFiscalFormaPgto>(f => f.NotaFiscalId == notaFiscal.Id).ToList();
						foreach (var notaFiscalFormaPgto in notasFormasPgto)
						{
							var repoFormaPgto = new RepositorioBase<FormaPagamento>(new BancoDados());
							var formaPgto = repoFormaPgto.Buscar(f => f.fpg_id == notaFiscalFormaPgto.fpg_id);
							// Only entries whose payment type equals 5 produce the installment
							// table, the due-today receipts and the final print; other entries add
							// nothing.
							if (formaPgto.fpg_tipopagamento == 5)
							{
								linhas.Add(new LinhaImpressaoSpooler("Forma de Pagamento: " + notaFiscalFormaPgto.fpg_descricao, displayFormatFlags: StringFormatFlags.DisplayFormatControl));
								linhas.Add(new LinhaImpressaoSpooler("Cond. de Pagamento: " + notaFiscalFormaPgto.cpg_descricao, displayFormatFlags: StringFormatFlags.DisplayFormatControl));
								linhas.Add(new LinhaImpressaoSpooler("Vencimento", displayFormatFlags: StringFormatFlags.DisplayFormatControl));
								linhas.Add(new LinhaImpressaoSpooler("Parcela", displayFormatFlags: StringFormatFlags.DirectionRightToLeft, addPalavra: 50));
								linhas.Add(new LinhaImpressaoSpooler("Valor", displayFormatFlags: StringFormatFlags.DirectionRightToLeft, addPalavra: 100, addLinha: true));
								
								linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));

								var repoParcela = new RepositorioBase<Parcela>(new BancoDados());
								// Installments are first matched through ContaPagarReceberId
								// against the receivable's Id.
								var parcelas = repoParcela.Consultar<Parcela>(p => p.ContaPagarReceberId == contaPagarReceber.Id).ToList();
								
								// When that match returns nothing, the query is repeated on
								// cpr_id, so installments linked only by that column are still
								// found.
								if(parcelas.Count == 0)
								{
									parcelas = repoParcela.Consultar<Parcela>(p => p.cpr_id == contaPagarReceber.cpr_id).ToList();
								}
								
								// Rows are sorted by installment number, whatever order the query
								// returned.
								foreach (var parcela in parcelas.OrderBy(p => p.prc_numeroparcela))
								{
									linhas.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaData(parcela.prc_datavencimento).ToString(), displayFormatFlags: StringFormatFlags.DisplayFormatControl));
									// The installment column shows number over total, for example
									// installment 2 of a 3-installment receivable prints "2/3".
									linhas.Add(new LinhaImpressaoSpooler(parcela.prc_numeroparcela.ToString() + "/" + contaPagarReceber.cpr_numeroparcelas.ToString(), displayFormatFlags: StringFormatFlags.DirectionRightToLeft, addPalavra: 50));
									linhas.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(parcela.prc_valor), displayFormatFlags: StringFormatFlags.DirectionRightToLeft));
									
									// The comparison uses only the date part, so an installment
									// due at any time today qualifies and triggers a receipt for
									// it.
									if (Convert.ToDateTime(parcela.prc_datavencimento).Date == DateTime.Today)
									{
										// The receipt data goes into an ExpandoObject, so
										// ImprimirComprovantePagamento reads these members by name
										// at run time and a misspelled name fails only then.
										dynamic comprovantePagamento = new ExpandoObject();
										comprovantePagamento.cpr_numerodocumento = contaPagarReceber.cpr_numerodocumento;
										comprovantePagamento.prc_numeroparcela = parcela.prc_numeroparcela;
										comprovantePagamento.cliente = notaFiscal.ntf_nomedest;
										comprovantePagamento.cpf = notaFiscal.ntf_cnpjcpfdest;
										// Both the cpf and cnpj members receive the same document
										// from the note, whichever kind it is.
										comprovantePagamento.cnpj = notaFiscal.ntf_cnpjcpfdest;
										comprovantePagamento.formaPagamento = notaFiscalFormaPgto.fpg_descricao;
										comprovantePagamento.condicaoPagamento = notaFiscalFormaPgto.cpg_descricao;
										// Interest and discount are fixed at zero, so the amount
										// paid is exactly the installment value.
										comprovantePagamento.valorTotalJuros = 0;
										comprovantePagamento.valorDesconto = 0;
										comprovantePagamento.valorPago = parcela.prc_valor;
										comprovantePagamento.prc_valor = parcela.prc_valor;
										// Each receipt is printed inside the loop, before the
										// statement itself is sent to the printer.
										ImprimirComprovantePagamento(comprovantePagamento);
									}
								}
                                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));
                            
                                // A new line list starts here for the second layout, which repeats
                                // the company header and then lists the installments with
                                // barcodes.
                                linhas = new List<LinhaImpressaoSpooler>();
                                linhas.Add(new LinhaImpressaoSpooler(logomarca));
                                linhas.Add(new LinhaImpressaoSpooler(""));
                                linhas.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));
                                if (!string.IsNullOrEmpty(local.loc_nomefantasia))
                                {
                                    linhas.Add(new LinhaImpressaoSpooler(local.loc_nomefantasia));
                                }
                                else
                                {
                                    linhas.Add(new LinhaImpressaoSpooler(empresa.emp_nomefantasia));
                                }
                                linhas.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
                                linhas.Add(new LinhaImpressaoSpooler("Rua: " + local.loc_logradouro + ", Numero: " + local.loc_numeroestabelecimento + ", " + local.loc_complemento));
                                linhas.Add(new LinhaImpressaoSpooler(" Bairro: " + local.loc_bairro + " Cidade: " + local.loc_cidade + " - " + local.loc_uf));
                                linhas.Add(new LinhaImpressaoSpooler(" Fone: " + local.loc_telefone));
                                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));

                                // This header omits the "DEMONSTRATIVO DE VENDA A PRAZO" title
                                // and, unlike the first one, has no space after the colon in the
                                // NFC-e label.
                                linhas.Add(new LinhaImpressaoSpooler("Nº da NFC-e:" + notaFiscal.ntf_numero.ToString(), displayFormatFlags: StringFormatFlags.DisplayFormatControl));
                                linhas.Add(new LinhaImpressaoSpooler("Série: " + notaFiscal.ntf_serie.ToString(), displayFormatFlags: StringFormatFlags.DirectionRightToLeft, addPalavra: 100, addLinha: true));
                                linhas.Add(new LinhaImpressaoSpooler("Data/Hora de Emissão:", displayFormatFlags: StringFormatFlags.DisplayFormatControl));
                                linhas.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaDataHoraInvertida(notaFiscal.ntf_dataemissao), displayFormatFlags: StringFormatFlags.DirectionRightToLeft));
                                linhas.Add(new LinhaImpressaoSpooler("Valor Total R$:", displayFormatFlags: StringFormatFlags.DisplayFormatControl));
                                linhas.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(notaFiscal.ntf_valortotal), displayFormatFlags: StringFormatFlags.DirectionRightToLeft));
                                linhas.Add(new LinhaImpressaoSpooler("Valor à Receber R$:", displayFormatFlags: StringFormatFlags.DisplayFormatControl));
                                linhas.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(contaPagarReceber.cpr_valorpagarreceber), displayFormatFlags: StringFormatFlags.DirectionRightToLeft));

                                // Here payment form and payment condition share one line,
                                // separated by " - ".
                                linhas.Add(new LinhaImpressaoSpooler("Forma de Pagamento: " + notaFiscalFormaPgto.fpg_descricao + " - " + notaFiscalFormaPgto.cpg_descricao, displayFormatFlags: StringFormatFlags.DisplayFormatControl));

                                // The client text is split by QuebrarPalavras and each piece's
                                // Value is printed as its own line, so long names wrap instead of
                                // being cut off.
                                var clienteQuebra1 = DataHelpers.QuebrarPalavras(dadosCliente);
                                foreach (var c in clienteQuebra1)
                                {
                                    linhas.Add(new LinhaImpressaoSpooler(c.Value, displayFormatFlags: StringFormatFlags.DisplayFormatControl));
                                }

                                if (!string.IsNullOrEmpty(cpfCnpjDest))
                                {
                                    if (cpfCnpjDest.Length == 11)
                                    {
                                        linhas.Add(new LinhaImpressaoSpooler("CPF: " + new CPF(cpfCnpjDest).RetornaCpfFormatado(), displayFormatFlags: StringFormatFlags.DisplayFormatControl));
                                    }

                                    if (cpfCnpjDest.Length == 14)
                                    {
                                        linhas.Add(new LinhaImpressaoSpooler("CNPJ: " + new CNPJ(cpfCnpjDest).RetornaCnpjFormatado(), displayFormatFlags: StringFormatFlags.DisplayFormatControl));
                                    }
                                }

                                // Columns here run Parcela, Vencimento, Valor, with the
                                // installment number on the left and the due date in the middle.
                                linhas.Add(new LinhaImpressaoSpooler("Parcela", displayFormatFlags: StringFormatFlags.DisplayFormatControl));
                                linhas.Add(new LinhaImpressaoSpooler("Vencimento", displayFormatFlags: StringFormatFlags.DirectionRightToLeft, addPalavra: 50));
                                linhas.Add(new LinhaImpressaoSpooler("Valor", displayFormatFlags: StringFormatFlags.DirectionRightToLeft, addPalavra: 100, addLinha: true));

                                foreach (var parcela in parcelas.OrderBy(p => p.prc_numeroparcela))
                                {
                                    // A horizontal rule goes before every installment, so each one
                                    // prints as its own separated block.
                                    linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.LinhaHorizontal));

                                    linhas.Add(new LinhaImpressaoSpooler(parcela.prc_numeroparcela.ToString() + "/" + contaPagarReceber.cpr_numeroparcelas.ToString(), displayFormatFlags: StringFormatFlags.DisplayFormatControl));
                                    linhas.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaData(parcela.prc_datavencimento).ToString(), displayFormatFlags: StringFormatFlags.DirectionRightToLeft, addPalavra: 50));
                                    linhas.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(parcela.prc_valor), displayFormatFlags: StringFormatFlags.DirectionRightToLeft));

                                    // The installment's stored prc_codigobarras is printed as a
                                    // Code 128 barcode under its row.
                                    linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.BarCode128, parcela.prc_codigobarras));
                                }

                                // This call sits inside the payment-entry loop, so one print job
                                // is sent for each entry of type 5.
                                Impressao.Imprimir(linhas);
                            }
							
						}					
					}
        }

    }
				
}
