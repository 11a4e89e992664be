/*
 * Computes a product's unit cost after an invoice entry, once without ICMS and once with it. It
 * also undoes an invoice's stock effects and reads cost and grid data for a product. Both cost
 * methods start from a stock baseline: the latest inventory record, or failing that the latest
 * period-zeroing record. They value that baseline at its stored cost, add the invoice line total
 * as shaped by the company's tax regime, and divide by the resulting quantity. Cancellation runs
 * on a context it creates itself, unlinking each invoice item from its stock record before passing
 * that record's id to ExcluirRegistro, and then removes any generated transfer entry invoice with
 * its items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Agents;

namespace MelbeTro.Application
{
    public partial class EstoqueAppService : IEstoqueAppService
    {
        /// <summary>
        /// Returns the weighted unit cost without ICMS after quantidadeNf units enter the stock at
        /// codigoLocal. The stock lookups filter only on product, location and record type, so
        /// records of every variant of the product count.
        /// </summary>
        public decimal calcularCustoSemICMS(int codigoEmpresa, decimal quantidadeNf, decimal valorUnitario, long codigoProduto, decimal? pis, decimal? cofins, decimal? icm, decimal? ipi, long codigoLocal,
                                long? produtoGradeId, decimal? valorDesconto, decimal? valorOutros, decimal? valorFrete, decimal? valorSeguro, decimal? valorST, decimal? freteForaNota, decimal? icmsSTForaNota,
                                decimal? outrasDespesasForaNota, decimal? valorFcpST, int? regimeTributarioEmpresa = null)
        {
            var repProdutoEstoque = new RepositoryBase<ProdutoEstoque>(_contexto);

            // Only the most recent Inventario record for this product and location serves as the
            // baseline, whatever its date.
            var inventario = repProdutoEstoque.Consultar(pe => pe.loc_id == codigoLocal && pe.pro_id == codigoProduto && pe.pre_tiporegistro == (int)Domain.Enuns.TipoRegistroEstoque.Inventario)
                .OrderByDescending(or => or.pre_dataposicao).DefaultIfEmpty(null).FirstOrDefault();

            ProdutoEstoque entradaEstoqueNulo = null;

            decimal qtdEstoque = 0;
            decimal valorCustoMedio = 0;

            if (inventario == null) //Se o produto não tiver inventário
            {
                // Verificamos se no período não houve zeramento

                entradaEstoqueNulo = repProdutoEstoque.Consultar(pe => pe.loc_id == codigoLocal && pe.pro_id == codigoProduto && pe.pre_tiporegistro == (int)Domain.Enuns.TipoRegistroEstoque.ZeramentoEstoquePeriodo)
                    .OrderByDescending(or => or.pre_dataposicao).DefaultIfEmpty(null).FirstOrDefault();

                // A zeroing record supplies both quantity and cost. With neither an inventory nor
                // a zeroing record, stock starts at zero quantity and zero cost.
                if(entradaEstoqueNulo != null)
                {
                    qtdEstoque = entradaEstoqueNulo.pre_qtde;
                    // This branch reads the zeroing record's pre_custosemicms, while the inventory
                    // branches below read pre_valorcustomedio.
                    valorCustoMedio = entradaEstoqueNulo.pre_custosemicms.HasValue ? entradaEstoqueNulo.pre_custosemicms.Value : 0;
                }
                
            }
            else if (inventario.pre_dataposicao > DateTime.Now) //Se o produto teve inventário depois desta data
            {
                // When the latest inventory is dated after the current time, the baseline quantity
                // is the sum of Saida records dated on or after it, not the inventory's own
                // pre_qtde.
                qtdEstoque = repProdutoEstoque.Consultar(ep => ep.pro_id == codigoProduto && ep.loc_id == codigoLocal && ep.pre_tiporegistro == (int)Domain.Enuns.TipoRegistroEstoque.Saida
                                        && ep.pre_dataposicao >= inventario.pre_dataposicao).Sum(so => so.pre_qtde);

                valorCustoMedio = inventario.pre_valorcustomedio.Value;
            }
            else //Se o produto teve inventário até esta data
            {
                // An inventory dated up to now supplies its own quantity and average cost, and a
                // missing cost is read as zero.
                qtdEstoque = inventario.pre_qtde;
                valorCustoMedio = inventario.pre_valorcustomedio.HasValue ? inventario.pre_valorcustomedio.Value : 0;
            }
           

            //Custo médio unitário sem o produto que está sendo inserido na nota
            decimal custoMedioUnitario = valorCustoMedio * qtdEstoque;

            /////////////////////////Valores da nota

            decimal _PIS = (pis == null) ? 0 : pis.Value;
            // Every optional invoice amount becomes zero when null, so the sums below never meet a
            // null.
            decimal _COFINS = (cofins == null) ? 0 : cofins.Value;
            decimal _ICM = (icm == null) ? 0 : icm.Value;
            decimal _IPI = (ipi == null) ? 0 : ipi.Value;
            decimal valorTotalVenda=0;

            decimal FreteForaNota = (freteForaNota == null) ? 0 : freteForaNota.Value;
            decimal ICMSSTForaNota = (icmsSTForaNota == null) ? 0 : icmsSTForaNota.Value;
            decimal OutrasDespesasForaNota = (outrasDespesasForaNota == null) ? 0 : outrasDespesasForaNota.Value;
            decimal FcpST = (valorFcpST == null) ? 0 : valorFcpST.Value;
            decimal _valorST = (valorST == null) ? 0 : valorST.Value;
            decimal desconto = (valorDesconto == null) ? 0 : valorDesconto.Value;
            decimal outros = (valorOutros == null) ? 0 : valorOutros.Value;
            decimal frete = (valorFrete == null ) ? 0 : valorFrete.Value;
            decimal seguro = (valorSeguro == null) ? 0 : valorSeguro.Value;

            // The company is asked for its regime only when the caller passes none, so callers
            // that already know it avoid the lookup.
            if (!regimeTributarioEmpresa.HasValue)
            {
                EmpresaAppService _empresaAppService = new EmpresaAppService(_contexto);
                regimeTributarioEmpresa = _empresaAppService.RetornaRegimeTributarioEmpresa(codigoEmpresa);
            }

            // In regime 1, PIS and COFINS are left out. ICMSSTForaNota is added and then
            // subtracted, so it nets to nothing, and ICMS is deducted.
            if (regimeTributarioEmpresa == 1) //Simples
            {
                //Se a empresa for do simples, não compõe o valor total do item, os impostos (ICMS/PIS/COFINS)
                valorTotalVenda = ((quantidadeNf * valorUnitario) + _IPI + outros + frete + seguro + _valorST - desconto
                        + FreteForaNota + ICMSSTForaNota + OutrasDespesasForaNota + FcpST - _ICM - ICMSSTForaNota);
            }
            else
            {
                // Other regimes add PIS and COFINS and deduct both ICMS and the out-of-invoice
                // ICMS ST. For example, 5 units at 6.00 with PIS 1.00, COFINS 2.00 and ICMS 3.00
                // give 30 + 1 + 2 - 3 = 30.00.
                valorTotalVenda = ((quantidadeNf * valorUnitario) + _PIS + _COFINS + _IPI + outros + frete + seguro + _valorST - desconto
                        + FreteForaNota + OutrasDespesasForaNota + FcpST - _ICM - ICMSSTForaNota);
            }

            //Quantidade de estoque, mais quantidade inserida na nota
            decimal quantidadeTotal = qtdEstoque + quantidadeNf;

            decimal custoUnitarioNota = 0;

            // When both the stock value and the invoice total are zero, the cost stays 0 and no
            // division is made.
            if (custoMedioUnitario != 0 || valorTotalVenda != 0)
            {
                // With 10 units in stock at 5.00, the example gives (50 + 30) / 15 = 5.3333. With
                // zero or negative stock, only quantidadeNf is the divisor, so a zero quantidadeNf
                // there throws DivideByZeroException.
                if (qtdEstoque > 0)
                {
                    custoUnitarioNota = ((custoMedioUnitario + valorTotalVenda) / quantidadeTotal);
                }
                else
                {
                    custoUnitarioNota = ((custoMedioUnitario + valorTotalVenda) / quantidadeNf);
                }
            }
            return custoUnitarioNota;
        }

        /// <summary>
        /// Follows the same steps as calcularCustoSemICMS, but values a zeroing baseline at
        /// pre_custocomicms and keeps ICMS in the invoice total instead of deducting it.
        /// </summary>
        public decimal calcularCustoComICMS(int codigoEmpresa, decimal quantidadeNf, decimal valorUnitario, long codigoProduto, decimal? pis, decimal? cofins, decimal? icm, decimal? ipi, long codigoLocal,
                                long? produtoGradeId, decimal? valorDesconto, decimal? valorOutros, decimal? valorFrete, decimal? valorSeguro, decimal? valorST, decimal? freteForaNota, decimal? icmsSTForaNota,
                                decimal? outrasDespesasForaNota, decimal? valorFcpST, int? regimeTributarioEmpresa = null)
        {
            var repProdutoEstoque = new RepositoryBase<ProdutoEstoque>(_contexto);

            var inventario = repProdutoEstoque.Consultar(pe => pe.loc_id == codigoLocal && pe.pro_id == codigoProduto && pe.pre_tiporegistro == (int)Domain.Enuns.TipoRegistroEstoque.Inventario)
                .OrderByDescending(or => or.pre_dataposicao).DefaultIfEmpty(null).FirstOrDefault();

            ProdutoEstoque entradaEstoqueNulo = null;

            decimal qtdEstoque = 0;
            decimal valorCustoMedio = 0;

            if (inventario == null) //Se o produto não tiver inventário
            {
                // Verificamos se no período não houve zeramento

                entradaEstoqueNulo = repProdutoEstoque.Consultar(pe => pe.loc_id == codigoLocal && pe.pro_id == codigoProduto && pe.pre_tiporegistro == (int)Domain.Enuns.TipoRegistroEstoque.ZeramentoEstoquePeriodo)
                    .OrderByDescending(or => or.pre_dataposicao).DefaultIfEmpty(null).FirstOrDefault();

                if (entradaEstoqueNulo != null)
                {
                    qtdEstoque = entradaEstoqueNulo.pre_qtde;
                    valorCustoMedio = entradaEstoqueNulo.pre_custocomicms.HasValue ? entradaEstoqueNulo.pre_custocomicms.Value : 0;
                }
            }
            else if (inventario.pre_dataposicao > DateTime.Now) //Se o produto teve inventário depois desta data
            {
                qtdEstoque = repProdutoEstoque.Consultar(ep => ep.pro_id == codigoProduto && ep.loc_id == codigoLocal && ep.pre_tiporegistro == (int)Domain.Enuns.TipoRegistroEstoque.Saida
                                        && ep.pre_dataposicao >= inventario.pre_dataposicao).Sum(so => so.pre_qtde);

                valorCustoMedio = inventario.pre_valorcustomedio.Value;
            }
            else //Se o produto teve inventário até esta data
            {
                qtdEstoque = inventario.pre_qtde;
                valorCustoMedio = inventario.pre_valorcustomedio.HasValue ? inventario.pre_valorcustomedio.Value : 0;
            }

            //Custo médio unitário sem o produto que está sendo inserido na nota
            decimal custoMedioUnitario = valorCustoMedio * qtdEstoque;

            /////////////////////////Valores da nota
            
            decimal _PIS = (pis == null) ? 0 : pis.Value;
            decimal _COFINS = (cofins == null) ? 0 : cofins.Value;
            decimal _ICM = (icm == null) ? 0 : icm.Value;
            decimal _IPI = (ipi == null) ? 0 : ipi.Value;
            decimal valorTotalVenda = 0;

            decimal _valorST = (valorST == null) ? 0 : valorST.Value;
            decimal FreteForaNota = (freteForaNota == null) ? 0 : freteForaNota.Value;
            decimal ICMSSTForaNota = (icmsSTForaNota == null) ? 0 : icmsSTForaNota.Value;
            decimal OutrasDespesasForaNota = (outrasDespesasForaNota == null) ? 0 : outrasDespesasForaNota.Value;
            decimal FcpST = (valorFcpST == null) ? 0 : valorFcpST.Value;
            decimal desconto = (valorDesconto == null) ? 0 : valorDesconto.Value;
            decimal outros = (valorOutros == null) ? 0 : valorOutros.Value;
            decimal frete = (valorFrete == null) ? 0 : valorFrete.Value;
            decimal seguro = (valorSeguro == null) ? 0 : valorSeguro.Value;

            if (!regimeTributarioEmpresa.HasValue)
            {
                EmpresaAppService _empresaAppService = new EmpresaAppService(_contexto);
                regimeTributarioEmpresa = _empresaAppService.RetornaRegimeTributarioEmpresa(codigoEmpresa);
            }

            // In regime 1, PIS, COFINS and ICMS are left out, while ST and out-of-invoice ICMS ST
            // are both added.
            if (regimeTributarioEmpresa == 1) //Simples
            {
                //Se a empresa for do simples, não compõe o valor total do item, os impostos (ICMS/PIS/COFINS)
                valorTotalVenda = ((quantidadeNf * valorUnitario) + _IPI + outros + frete + seguro - desconto
                        + FreteForaNota + ICMSSTForaNota + OutrasDespesasForaNota + FcpST + _valorST);
            }
            else
            {
                // Here every tax and charge is added and only the discount is subtracted. The same
                // example gives 30 + 1 + 2 + 3 = 36.00, and with 10 units at 5.00 in stock the
                // cost is (50 + 36) / 15 = 5.7333.
                valorTotalVenda = ((quantidadeNf * valorUnitario) + _PIS + _COFINS + _IPI + _ICM + outros + frete + seguro - desconto
                        + _valorST + FreteForaNota + ICMSSTForaNota + OutrasDespesasForaNota + FcpST);
            }

            //Quantidade de estoque, mais quantidade inserida na nota
            decimal quantidadeTotal = qtdEstoque + quantidadeNf;


            decimal custoUnitarioNota = 0;

            if (custoMedioUnitario != 0 || valorTotalVenda != 0)
            {
                if (qtdEstoque > 0)
                {
                    custoUnitarioNota = ((custoMedioUnitario + valorTotalVenda) / quantidadeTotal);
                }
                else
                {
                    custoUnitarioNota = ((custoMedioUnitario + valorTotalVenda) / quantidadeNf);
                }
            }
            return custoUnitarioNota;
        }

        /// <summary>
        /// Returns true when every step completes and false on any exception. Each change commits
        /// on its own, so a failure partway leaves the earlier items already changed.
        /// </summary>
        public bool CancelarEstoqueNota(long idNotaFiscal)
        {

            try
            {
                // A new context is created here instead of using _contexto, so this work is saved
                // apart from the service's shared context.
                MelbeTroContext _context = new MelbeTroContext();
                var repNotaFiscal = new NotaFiscalRepository(_context);
                var repNotaFiscalItem = new NotaFiscalItemRepository(_context);
                NotaFiscal notaFiscal = repNotaFiscal.BuscarPorId(idNotaFiscal);

                foreach (NotaFiscalItem notaFiscalItem in repNotaFiscalItem.Consultar(ni => ni.ntf_id == idNotaFiscal).ToList())
                {
                    // The stock record id is kept before the item's link is cleared and committed.
                    // Only then is ExcluirRegistro called with it, for the invoice's location and
                    // the item's product. Items with no linked record are only unlinked.
                    long? idPreId = notaFiscalItem.pre_id;
                    notaFiscalItem.SetPre_Id(null);
                    repNotaFiscalItem.Editar(notaFiscalItem);
                    repNotaFiscalItem.Commit();

                    if(idPreId.HasValue)
                        ExcluirRegistro(notaFiscal.loc_id, notaFiscalItem.pro_id.Value, idPreId.Value);
                }

                NotaFiscalTransferenciaRepository notaFiscalTransferenciaRepository = new NotaFiscalTransferenciaRepository(_context);

                NotaFiscalTransferencia notaFiscalTransferencia = notaFiscalTransferenciaRepository.Buscar(nt => nt.ntf_id == idNotaFiscal);

                // Without a transfer, or with any status other than 1, nothing beyond the
                // unlinking above is done.
                if (notaFiscalTransferencia != null && notaFiscalTransferencia.nft_status == 1) // Foi gerada a nf de entrada
                {
                    repNotaFiscalItem = new NotaFiscalItemRepository(_context);

                    foreach (NotaFiscalItem notaFiscalItem in repNotaFiscalItem.Consultar(ni => ni.ntf_id == notaFiscalTransferencia.nft_entrada).ToList())
                    {
                        // The ids are copied first because the entry item is deleted and committed
                        // outright, not unlinked. Its stock record is then removed at the
                        // transfer's loc_id.
                        long? idPreId = notaFiscalItem.pre_id;
                        long? proId = notaFiscalItem.pro_id;
                        repNotaFiscalItem.Deletar(notaFiscalItem);
                        repNotaFiscalItem.Commit();

                        if (idPreId.HasValue)
                        {
                            ExcluirRegistro(notaFiscalTransferencia.loc_id, proId.Value, idPreId.Value);
                        }
                    }

                    // Once its items are gone, the entry invoice itself is loaded by nft_entrada
                    // and deleted, reusing the notaFiscal variable.
                    notaFiscal = repNotaFiscal.BuscarPorId(notaFiscalTransferencia.nft_entrada.Value);
                    repNotaFiscal.Deletar(notaFiscal);
                    repNotaFiscal.Commit();
                }

                return true;
            }
            catch(Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Returns the cost fields of the most recent stock record of any type for the product and
        /// location. Without produtoGradeId, the records of every variant compete and the latest
        /// one wins.
        /// </summary>
        public RetornoCustosProdutoDTO BuscaCustosProduto(long produtoId, long localId, long? produtoGradeId = null)
        {
            var repEstoque = new RepositoryBase<ProdutoEstoque>(_contexto);
            ProdutoEstoque estoque;

            if (!produtoGradeId.HasValue)
            {
                estoque = repEstoque.Consultar(e => e.pro_id == produtoId && e.loc_id == localId)
                                .OrderByDescending(c => c.pre_dataposicao).FirstOrDefault();
            }
            else
            {
                estoque = repEstoque.Consultar(e => e.pro_id == produtoId && e.loc_id == localId && e.prg_id == produtoGradeId)
                            .OrderByDescending(c => c.pre_dataposicao).FirstOrDefault();
            }

            RetornoCustosProdutoDTO retornoCustosProduto = new RetornoCustosProdutoDTO();

            // With no record, only the requested ids are filled, and pre_id and every cost field
            // keep the DTO's defaults.
            if (estoque == null)
            {
                retornoCustosProduto.loc_id = localId;
                retornoCustosProduto.pro_id = produtoId;
                retornoCustosProduto.prg_id = produtoGradeId;
            }
            else
            {
                retornoCustosProduto.loc_id = estoque.loc_id;
                retornoCustosProduto.pro_id = estoque.pro_id;
                retornoCustosProduto.prg_id = estoque.prg_id;
                retornoCustosProduto.pre_id = estoque.pre_id;
                retornoCustosProduto.pre_custocomicms = estoque.pre_custocomicms;
                retornoCustosProduto.pre_custosemicms = estoque.pre_custosemicms;
                retornoCustosProduto.pre_custoultimacompra = estoque.pre_custoultimacompra;
                retornoCustosProduto.pre_valorcustoinformado = estoque.pre_valorcustoinformado;
                retornoCustosProduto.pre_valorcustomedio = estoque.pre_valorcustomedio;
            }

            return retornoCustosProduto;
        }

        /// <summary>
        /// Returns pro_usagrade of the first product matched for the company, or false when nothing
        /// matches.
        /// </summary>
        public bool VerificaGradeProdutoApi(int empresaId, long? codigoProduto = null, string codigoEan = null)
        {
            ProdutoRepository produtoRepository = new ProdutoRepository(new MelbeTroContext());

            IList<Produto> resultadoProduto;
            bool retorno = false;

            string comandoSql = @"select * from Produto 
                          left join ProdutoGrade on(Produto.pro_id = ProdutoGrade.pro_id) 
                          where Produto.emp_id = " + empresaId;

            // A non-empty EAN takes priority and is matched against both the product's and a
            // variant's EAN, with single quotes doubled so it stays one string literal. Otherwise
            // codigoProduto is matched against the product id.
            if (!string.IsNullOrEmpty(codigoEan))
                comandoSql += " and '" + codigoEan.Replace("'", "''") + "' in (Produto.pro_ean, ProdutoGrade.prg_ean)";
            else
                comandoSql += " and " + codigoProduto + " in (Produto.pro_id, ProdutoGrade.pro_id)";

            resultadoProduto = produtoRepository.ComandoSql(comandoSql).ToList();

            // The left join can return one row per variant, and only the first row's pro_usagrade
            // is read.
            if (resultadoProduto != null && resultadoProduto.Any())
                retorno = resultadoProduto.First().pro_usagrade;

            return retorno;
        }
    }
}
