/*
 * Generates, removes and reports sales commissions for sellers. gerarComissao rebuilds one note's
 * Comissao rows: for a sale it uses the cash movement, receivable installments and card receipts
 * with the seller's cash and term rates, and for a return it writes negative rows copied from the
 * referenced sale's commission. recalcularComissao runs gerarComissao over a seller's authorized
 * notes in a date range. ConsultarComissaoVendedor builds per-seller totals from private raw SQL
 * sum queries, and the Lista* methods return the per-note rows behind those totals. gerarComissao
 * works through the constructor's context; every other method opens a new context of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class ComissaoAppService : IComissaoAppService
    {
        /// <summary>
        /// Context shared by every repository that gerarComissao creates, so the deletes and
        /// inserts of one run all go through the same context.
        /// </summary>
        private MelbeTroContext _contexto;
        /// <summary>
        /// Both repository fields build their own new context when the service is constructed,
        /// independent of _contexto.
        /// </summary>
        private ComissaoRepository repositorio = new ComissaoRepository(new MelbeTroContext());
        private NfItemComissaoRepository repositorioItemComissao = new NfItemComissaoRepository(new MelbeTroContext());
        /// <summary>
        /// A null argument makes the service create its own context; passing one lets a caller have
        /// gerarComissao write through a context it already holds.
        /// </summary>
        public ComissaoAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Lists the active sellers of one company and location, optionally narrowed by a text
        /// filter. The placeholders {0}, {1} and {2} are matched by position to the values added to
        /// parametros, so the filter pattern must stay the third item.
        /// </summary>
        public IQueryable<ComissaoDTO> ListaComissao(int codigoEmpresa, long codigoLocal, string filtro = null)
        {
            var parametros = new System.Collections.Generic.List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            // Local repository typed to the DTO shape; within this method it hides the class field
            // of the same name.
            var repositorio = new RepositoryBase<ComissaoDTO>(new MelbeTroContext());
            // The company filter is applied on Pessoa and the location and active flag on
            // Vendedor, so only active sellers of that location are listed.
            string query = @" select distinct Vendedor.*, Pessoa.pes_id, Pessoa.pes_nome 
                            from Vendedor 
                            inner join Pessoa on (Vendedor.pes_id = Pessoa.pes_id) 
                            where Pessoa.emp_id = {0} and Vendedor.loc_id = {1} and Vendedor.ven_ativo = true ";
            if (!string.IsNullOrEmpty(filtro))
            {
                decimal? valor = null;
                // The filter is treated as a number only when its digits add up to more than zero
                // and the whole text reads as a decimal (a name with digits does not); only then
                // are the rate comparisons added.
                if (Convert.ToInt64(Helpers.TextoHelper.RetornaNumeros(filtro)) > 0 && decimal.TryParse(filtro, out decimal numero))
                {
                    valor = numero;
                }
                // The filter is wrapped in % on both sides, so ilike finds the text anywhere in
                // the name regardless of case.
                parametros.Add("%" + filtro + "%");
                // The seller code is compared with the digits taken from the filter, so the same
                // text can match by name or by code. The parenthesis opened here is closed after
                // the optional rate tests, which keeps all OR alternatives inside the AND of
                // company, location and active flag.
                query += " and (Pessoa.pes_nome ilike {2} or Vendedor.ven_id = " + Convert.ToInt64(Helpers.TextoHelper.RetornaNumeros(filtro));

                if (valor != null)
                {
                    // The decimal is written into the SQL as text, so a comma separator from the
                    // current culture is replaced by a point: 2.5 printed as 2,5 becomes 2.5.
                    string valorString = valor.ToString().Replace(",", ".");
                    query += " or Vendedor.ven_perccomissaoavista = " + valorString + " or Vendedor.ven_perccomissaoaprazo = " + valorString ;
                }
                query += ")";

            }

            return repositorio.ComandoSql(query, parametros);
        }


        /// <summary>
        /// Applies one set of commission settings, read from the top level of the dynamic payload,
        /// to every seller in its vendedores collection. Entries with a null ven_id, or whose
        /// seller is not found, are skipped. Each seller is edited and committed separately, so if
        /// a later entry throws, the sellers before it keep their new values.
        /// </summary>
        public bool EditarComissao(dynamic vendedor)
        {
            var rep = new VendedorRepository(new MelbeTroContext());
            foreach (var item in vendedor.vendedores)
            {
                if (item.ven_id != null)
                {
                    long codigoVendedor = item.ven_id;
                    var v = rep.Buscar(x => x.ven_id == codigoVendedor);
                    if (v != null)
                    {
                        // The casts turn the dynamic values into the nullable types the setters
                        // take. A value that cannot be converted throws at run time.
                        v.SetVen_PercComissaoAVista((decimal?)vendedor.ven_perccomissaoavista);
                        v.SetVen_PercComissaoAPrazo((decimal?)vendedor.ven_perccomissaoaprazo);
                        v.SetVen_FormaCalculoComissao((int?)vendedor.ven_formacalculocomissao);
                        v.SetVen_FormulaComissao((string)vendedor.ven_formulacomissao);
                        rep.Editar(v);
                        rep.Commit();
                    }
                }
            }
            // Returns true whenever the loop finishes, including when no seller was found.
            return true;
        }


        /// <summary>
        /// Regenerates commissions for each authorized note of one seller and location whose
        /// emission date falls in the range, by calling gerarComissao for each note.
        /// </summary>
        public bool recalcularComissao(long idLocal, long idVendedor, DateTime? dataInicial, DateTime? dataFinal)
        {
            var m = new ComissaoRepository(new MelbeTroContext());

            var results = m.Consultar(x => x.loc_id == idLocal);

            bool retorno = false;
            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();
            // A null date does not mean today. It falls back to the default DateTime (year 1)
            // passed through ToLocalTime.
            parametros.Add(dataInicial != null ? dataInicial : new DateTime().ToLocalTime());
            parametros.Add(dataFinal != null ? dataFinal : new DateTime().ToLocalTime());
            RepositoryBase<NotaFiscalDTO> rep = new RepositoryBase<NotaFiscalDTO>(new Data.Context.MelbeTroContext());
            // The authorized status comes from the StatusNFe enum. The emission timestamp is cast
            // to date, so the time of day is ignored and both ends of between are inclusive.
            // Location and seller are written into the text, while the dates go through {0} and
            // {1}.
            string query = " Select * From NotaFiscal\r\n                            Where NotaFiscal.ntf_status = " +Convert.ToInt32(Domain.Enuns.StatusNFe.Autorizada).ToString()+@" and cast(NotaFiscal.ntf_dataemissao as date) between {0} and {1} " +
                " and  NotaFiscal.loc_id = " + idLocal.ToString() +" and NotaFiscal.ven_id = "+idVendedor.ToString();

            // The notes are listed in full before the loop starts calling gerarComissao.
            var records =  rep.ComandoSql(query, parametros).ToList();
            int count = 0;
            // retorno keeps only the result of the last note. With three notes where the first
            // fails and the last succeeds the method returns true, and with no notes it returns
            // false.
            foreach (NotaFiscalDTO item in records)
            {
                retorno = gerarComissao(item.ntf_id.Value);
                count++;
            }



            if (retorno)
            {
                return true;
            }

            return false;

        }


        /// <summary>
        /// Rebuilds the Comissao rows of one note. The note's existing rows are deleted first, so
        /// running it again replaces rather than duplicates them. Each insert is saved immediately
        /// through the shared _contexto.
        /// </summary>
        public bool gerarComissao(long notaFiscalId)
        {
            #region [ Instâncias ]
            ComissaoRepository rep = new ComissaoRepository(_contexto);
            VendedorRepository rfi = new VendedorRepository(_contexto);
            NotaFiscalRepository rn = new NotaFiscalRepository(_contexto);
            ParcelaRepository pr = new ParcelaRepository(_contexto);
            RecebimentoCartaoRepository rc = new RecebimentoCartaoRepository(_contexto);
            MovimentoContaCorrenteRepository cc = new MovimentoContaCorrenteRepository(_contexto);
            RepositoryBase<Domain.DTO.ComissaoDevolucaoDTO> devolucaoRepository = new RepositoryBase<Domain.DTO.ComissaoDevolucaoDTO>(_contexto);
            ContaPagarReceberRepository rcr = new ContaPagarReceberRepository(_contexto);
            FormaPagamentoRepository rfp = new FormaPagamentoRepository(_contexto);

            #endregion

            // Any exception ends the run with false. Rows already deleted or saved before the
            // exception stay as they are.
            try
            {
                var comissoes = rep.Consultar(c => c.ntf_id == notaFiscalId);
                if (comissoes.Count() > 0)
                {
                    foreach (var item in comissoes)
                        rep.Deletar(item);
                    rep.Salvar();
                }


                NotaFiscal nota = rn.BuscarPorId(notaFiscalId);

                // The note type, read through TipoNota, decides the branch. A note that is neither
                // a sale nor a return only has its old rows deleted, and the method still returns
                // true.
                if (nota.ntf_tiponota == (int)Domain.Enuns.TipoNota.Venda)
                {
                    // ToString of a null nullable long gives an empty string, so this test is a
                    // null check on the note's seller.
                    if (!string.IsNullOrEmpty(nota.ven_id.ToString()))
                    {
                        var vendedor = rfi.BuscarPorId(nota.ven_id.Value);

                        if (vendedor != null)
                        {

                            // The same empty-string test works as a null check on the cash rate,
                            // and the rate must also be positive.
                            if (!string.IsNullOrEmpty(vendedor.ven_perccomissaoavista.ToString()) && vendedor.ven_perccomissaoavista > 0)
                            {
                                // Only one movement is fetched for the note. It is used only when
                                // it is not tied to an installment (prc_id null), so installment
                                // payments are left to the term branch.
                                var movimentos = cc.Buscar(m => m.ntf_id == nota.ntf_id);

                                if (movimentos != null)
                                {
                                    if (movimentos.prc_id == null)
                                    {
                                        // The commission is the value times the rate over 100,
                                        // rounded to two places. A movement of 250.00 at a 3% cash
                                        // rate gives 7.50, stored as a cash row with no
                                        // installment or card id.
                                        var valorComissao = Helpers.ValorHelper.Arredondar((movimentos.mcc_valor * (vendedor.ven_perccomissaoavista.Value / 100)), 2);
                                        Comissao comissao = new Comissao(nota.ntf_id, null, vendedor.ven_id, nota.loc_id, nota.ntf_dataemissao, movimentos.mcc_valor, vendedor.ven_perccomissaoavista.Value, valorComissao, null, (int)Domain.Enuns.TipoFormaPagamento.AVista, false);
                                        rep.Inserir(comissao);
                                        rep.Salvar();
                                    }
                                }

                            }

                            if (!string.IsNullOrEmpty(vendedor.ven_perccomissaoaprazo.ToString()) && vendedor.ven_perccomissaoaprazo > 0)
                            {

                                // The receivables are listed before the installment queries run,
                                // and term rows are made per installment of every receivable tied
                                // to the note.
                                foreach (var contaReceber in rcr.Consultar(c => c.ntf_id == nota.ntf_id).ToList())
                                {
                                    var parcelas = pr.Consultar(p => p.cpr_id == contaReceber.cpr_id).ToList();
                                    foreach (Parcela item in parcelas)
                                    {
                                        // A first installment due on the emission date counts as
                                        // paid on the spot and takes the cash rate and cash type;
                                        // every other installment takes the term rate. A null cash
                                        // rate makes Value throw in this branch, which sends the
                                        // run to the catch.
                                        if(item.prc_numeroparcela == 1 && item.prc_datavencimento.Date == nota.ntf_dataemissao.Date)
                                        {
                                            var valorComissao = Helpers.ValorHelper.Arredondar((item.prc_valor * (vendedor.ven_perccomissaoavista.Value / 100)), 2);
                                            Comissao comissao = new Comissao(nota.ntf_id, item.prc_id, vendedor.ven_id, nota.loc_id, nota.ntf_dataemissao, item.prc_valor, vendedor.ven_perccomissaoavista.Value, valorComissao, null, (int)Domain.Enuns.TipoFormaPagamento.AVista, false);
                                            rep.Inserir(comissao);
                                            rep.Salvar();
                                        }
                                        else
                                        {
                                            // An installment of 100.00 at a 1.5% term rate gives
                                            // 1.50, saved with the installment id and the term
                                            // type.
                                            var valorComissao = Helpers.ValorHelper.Arredondar((item.prc_valor * (vendedor.ven_perccomissaoaprazo.Value / 100)), 2);
                                            Comissao comissao = new Comissao(nota.ntf_id, item.prc_id, vendedor.ven_id, nota.loc_id, nota.ntf_dataemissao, item.prc_valor, vendedor.ven_perccomissaoaprazo.Value, valorComissao, null, (int)Domain.Enuns.TipoFormaPagamento.APrazo, false);
                                            rep.Inserir(comissao);
                                            rep.Salvar();
                                        }
                                    }
                                }


                            }

                        }

                        // Card receipts are handled for every sale note with a seller id. Credit
                        // cards use the term rate and term type, debit cards use the cash rate and
                        // cash type, and other payment forms add nothing. The receipt id is stored
                        // and the installment id is left null.
                        var cartoes = rc.Consultar(r => r.ntf_id == nota.ntf_id).ToList();
                        if (cartoes.Count > 0)
                        {
                            foreach (var item in cartoes)
                            {
                                // fpg_id is read with Value, so a receipt without a payment form
                                // throws and the run returns false.
                                var formaCartao = rfp.BuscarPorId(item.fpg_id.Value);
                                decimal valorComissao = 0;
                                if(formaCartao.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.CartaoCredito)
                                {
                                    if (!string.IsNullOrEmpty(vendedor.ven_perccomissaoaprazo.ToString()) && vendedor.ven_perccomissaoaprazo > 0)
                                    {
                                         valorComissao = Helpers.ValorHelper.Arredondar((item.rcc_valor * (vendedor.ven_perccomissaoaprazo.Value / 100)), 2);
                                        Comissao comissao = new Comissao(nota.ntf_id, null, vendedor.ven_id, nota.loc_id, nota.ntf_dataemissao, item.rcc_valor, vendedor.ven_perccomissaoaprazo.Value, valorComissao, item.rcc_id, (int)Domain.Enuns.TipoFormaPagamento.APrazo, false);
                                        rep.Inserir(comissao);
                                        rep.Salvar();
                                    }
                                }

                                if (formaCartao.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.CartaoDebito)
                                {
                                   
                                    if (!string.IsNullOrEmpty(vendedor.ven_perccomissaoavista.ToString()) && vendedor.ven_perccomissaoavista > 0)
                                    {
                                        valorComissao = Helpers.ValorHelper.Arredondar((item.rcc_valor * (vendedor.ven_perccomissaoavista.Value / 100)), 2);
                                        Comissao comissao = new Comissao(nota.ntf_id, null, vendedor.ven_id, nota.loc_id, nota.ntf_dataemissao, item.rcc_valor, vendedor.ven_perccomissaoavista.Value, valorComissao, item.rcc_id, (int)Domain.Enuns.TipoFormaPagamento.AVista, false);
                                        rep.Inserir(comissao);
                                        rep.Salvar();
                                    }
                                }
                            }
                        }
                    }
                }

                // Return notes have their own test, not an else. The SQL sums each returned item
                // as quantity times unit price minus discount plus other charges, with nulls
                // counted as zero, grouped per referenced document. The NotaFiscal joined is the
                // one whose access key equals the referenced key, so ntf_id, ven_id and
                // dataDevolucao all come from that referenced note.
                if (nota.ntf_tiponota == (int)Domain.Enuns.TipoNota.Devolucao)
                {
                    var devolucoes = @"select sum((coalesce(NotaFiscalItem.nfi_qtde,0) * coalesce(NotaFiscalItem.nfi_valorunitario,0))- coalesce(NotaFiscalItem.nfi_valordesconto,0) + coalesce(NotaFiscalItem.nfi_valoroutros,0)) as valorNota, NfeCteReferenciadaItem.dfr_id,NfeCteReferenciada.dfr_chave,NotaFiscal.ntf_id,NotaFiscal.ven_id,NotaFiscal.ntf_dataemissao as dataDevolucao
                                    from NfeCteReferenciadaItem
                                    inner join NotaFiscalItem on (NotaFiscalItem.nfi_id = NfeCteReferenciadaItem.nfi_id)
                                    inner join NfeCteReferenciada on (NfeCteReferenciada.dfr_id = NfeCteReferenciadaItem.dfr_id)
                                    inner join NotaFiscal on (NotaFiscal.ntf_chavenfe = NfeCteReferenciada.dfr_chave)
                                    where NotaFiscalItem.ntf_id= " +notaFiscalId.ToString()+ @" group by NfeCteReferenciadaItem.dfr_id,NfeCteReferenciada.dfr_chave,NotaFiscal.ntf_id,NotaFiscal.ven_id,NotaFiscal.ntf_dataemissao";

                    // No parameters are passed, because the note id is written into the SQL text.
                    var retornoComissao = devolucaoRepository.ComandoSql(devolucoes);

                    foreach (Domain.DTO.ComissaoDevolucaoDTO devolucao in retornoComissao.ToList())
                    {
                        if (devolucao.ven_id != null)
                        {
                            // The rate and payment type are copied from a commission of the
                            // referenced note. If that note has no commission, no return row is
                            // written.
                            var comissaoOriginal = rep.Buscar(c => c.ntf_id == devolucao.ntf_id);
                            if (comissaoOriginal != null)
                            {
                                // Both amounts are negated. Returned items worth 100.00 against an
                                // original 5% commission give a base of -100.00 and a commission
                                // of -5.00, stored under the return note id but with the
                                // referenced note's seller and date.
                                var valorComissao = Helpers.ValorHelper.Arredondar((devolucao.valorNota * (comissaoOriginal.com_percentualcomissao / 100) * -1), 2);
                                var baseComissao = Helpers.ValorHelper.Arredondar((devolucao.valorNota * -1), 2);

                                Comissao comissao = new Comissao(nota.ntf_id, null, devolucao.ven_id.Value, nota.loc_id, devolucao.dataDevolucao, baseComissao, comissaoOriginal.com_percentualcomissao, valorComissao, null, comissaoOriginal.com_tipoavistaaprazo, false);
                                rep.Inserir(comissao);
                                rep.Salvar();
                               

                            }
                        }
                    }

                }

                return true;
            }
            catch (Exception)
            {

                return false;
            }

        }





        /// <summary>
        /// Deletes every commission row of the note in a fresh context and commits once. It returns
        /// true even when there was nothing to delete.
        /// </summary>
        public bool cancelarComissao(long notaFiscalId)
        {
            ComissaoRepository rep = new ComissaoRepository(new MelbeTroContext());
            var comissaoResult = rep.Consultar(c => c.ntf_id == notaFiscalId);
            if (comissaoResult.Count() > 0)
            {
                foreach (var item in comissaoResult)
                    rep.Deletar(item);
                rep.Commit();
            }
            return true;
        }


        /// <summary>
        /// Builds a per-seller commission summary for a period. The seller query uses only {0}, the
        /// company, and keeps sellers with a positive cash or term rate. Location, dates and seller
        /// code are applied inside the four private sum queries, and each of those returns null
        /// when nothing matches.
        /// </summary>
        public IQueryable<ConsultaComissaoDTO> ConsultarComissaoVendedor(int codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, string vendedores = null)
        {
            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(vendedores);


            var repositorio = new RepositoryBase<VendedorResumidoDTO>(new MelbeTroContext());
            string query = @"select pessoa.pes_nome, vendedor.* from vendedor
	                                inner join pessoa on(pessoa.pes_id = vendedor.pes_id)
	                                where pessoa.emp_id ={0} and (vendedor.ven_perccomissaoavista >0 or  vendedor.ven_perccomissaoaprazo >0)";
            
            if(vendedores != null)
            {
                // The comma list is trimmed, and tokens that are not whole numbers are dropped
                // before they go into the IN clause: 3, x ,7 becomes in (3,7).
                var codigosVendedores = vendedores.Split(',').Select(v => v.Trim()).Where(v => { long codigo; return long.TryParse(v, out codigo); });
                query += @" and Vendedor.ven_id in ( " + string.Join(",", codigosVendedores) + ")";
            }

            var vendedoresResult =  repositorio.ComandoSql(query, parametros);


            //Lista que armazenará as comissoes separados por vendedores.
            List<ConsultaComissaoDTO> vendedoresRetorno = new List<ConsultaComissaoDTO>();

            //Busca Individualmente por tipo de venda as comissoes de cada vendedor .
            foreach (VendedorResumidoDTO item in vendedoresResult)
            {
                // The cash and return sums are fetched for every seller; whether a term sum is
                // fetched depends on the seller's calculation mode.
                ComissaoVendedoresDTO comissaoAVista = ConsultaComissaoAvista(codigoLocal, dataInicial, dataFinal, item.ven_id);
                ComissaoVendedoresDTO comissaoDevolucao = ConsultaComissaoDevolucao(codigoLocal, dataInicial, dataFinal, item.ven_id);
                ComissaoVendedoresDTO comissaoAprazoRecebimento = null;
                ComissaoVendedoresDTO comissaoAPrazo = null;
                // ven_formacalculocomissao picks how term commission is summed. A value of 1 uses
                // the receipt-based query and 2 uses the billing-based one. Any other value leaves
                // both null, so term commission is left out for that seller.
                if(item.ven_formacalculocomissao == 1)
                {
                     comissaoAprazoRecebimento = ConsultaComissaoAPrazoRecebimento(codigoLocal, dataInicial, dataFinal, item.ven_id);
                }else if (item.ven_formacalculocomissao == 2)
                {
                     comissaoAPrazo = ConsultaComissaoAPrazoFaturamento(codigoLocal, dataInicial, dataFinal, item.ven_id);

                }


                // A seller is added to the result only when at least one of the sums exists.
                if (comissaoAVista != null || comissaoDevolucao != null ||  comissaoAprazoRecebimento != null || comissaoAPrazo != null)
                {
                    ConsultaComissaoDTO vendedorComissao = new ConsultaComissaoDTO();
                    vendedorComissao.ven_id = item.ven_id;
                    // Value requires both dates to be non-null once any seller has commission.
                    vendedorComissao.dataInicial = dataInicial.Value.ToString("yyyy-MM-dd");
                    vendedorComissao.dataFinal = dataFinal.Value.ToString("yyyy-MM-dd");
                    vendedorComissao.pes_nome = item.pes_nome;

                    // For receipt-based term commission the total uses com_valor_recebida, with
                    // null counted as zero, rather than com_valor. For example, cash 10.00,
                    // received term 4.50 and returns -2.00 give 12.50, because return amounts are
                    // negative and adding them subtracts.
                    vendedorComissao.valorTotalComissao = (comissaoAVista !=null ? comissaoAVista.com_valor :0 )  + (comissaoAPrazo != null ? comissaoAPrazo.com_valor : 0) +
                        (comissaoAprazoRecebimento != null ? (comissaoAprazoRecebimento.com_valor_recebida == null ? 0 : comissaoAprazoRecebimento.com_valor_recebida.Value) : 0) +
                        (comissaoDevolucao != null ? comissaoDevolucao.com_valor : 0);

                    // The sales total adds the bases the same way. Return bases are negative, so
                    // returns lower the total.
                    vendedorComissao.valorTotalVenda = (comissaoAVista != null ? comissaoAVista.com_basecalculo : 0) + (comissaoAPrazo != null ? comissaoAPrazo.com_basecalculo : 0) +
                       (comissaoAprazoRecebimento != null ? comissaoAprazoRecebimento.com_basecalculo : 0) +
                       (comissaoDevolucao != null ? comissaoDevolucao.com_basecalculo : 0);


                    // Each available sum becomes one detail entry tagged with its payment type.
                    // The billing-based and receipt-based entries both use the term tag.
                    if (comissaoAVista != null)
                    {
                        ComissaoVendedoresDTO comissao = new ComissaoVendedoresDTO();
                        comissao.com_basecalculo = comissaoAVista.com_basecalculo;
                        comissao.com_percentual = comissaoAVista.com_percentual;
                        comissao.com_valor = comissaoAVista.com_valor;
                        comissao.fpg_tipoavistaaprazo = (int)Domain.Enuns.TipoFormaPagamento.AVista;
                        vendedorComissao.ComissaoVendedores.Add(comissao);


                    }

                    if (comissaoAPrazo != null)
                    {
                        ComissaoVendedoresDTO comissao = new ComissaoVendedoresDTO();
                        comissao.com_basecalculo = comissaoAPrazo.com_basecalculo;
                        comissao.com_percentual = comissaoAPrazo.com_percentual;
                        comissao.com_valor = comissaoAPrazo.com_valor;
                        comissao.fpg_tipoavistaaprazo = (int)Domain.Enuns.TipoFormaPagamento.APrazo;
                        vendedorComissao.ComissaoVendedores.Add(comissao);


                    }


                    // The receipt-based entry reports the received amount as its value, read with
                    // Value.
                    if (comissaoAprazoRecebimento != null)
                    {
                        ComissaoVendedoresDTO comissao = new ComissaoVendedoresDTO();
                        comissao.com_basecalculo = comissaoAprazoRecebimento.com_basecalculo;
                        comissao.com_percentual = comissaoAprazoRecebimento.com_percentual;
                        comissao.com_valor = comissaoAprazoRecebimento.com_valor_recebida.Value;
                        comissao.fpg_tipoavistaaprazo = (int)Domain.Enuns.TipoFormaPagamento.APrazo;
                        vendedorComissao.ComissaoVendedores.Add(comissao);


                    }

                    // Return entries are tagged with type 3, which keeps them apart from the cash
                    // and term tags, and their amount is stored as value, paid and received.
                    if (comissaoDevolucao != null)
                    {
                        ComissaoVendedoresDTO comissao = new ComissaoVendedoresDTO();
                        comissao.com_valor = comissaoDevolucao.com_valor;
                        comissao.vlr_pago = comissaoDevolucao.com_valor;
                        comissao.fpg_tipoavistaaprazo = 3;
                        comissao.com_basecalculo = comissaoDevolucao.com_basecalculo;
                        comissao.com_percentual = comissaoDevolucao.com_percentual;
                        comissao.com_valor_recebida = comissaoDevolucao.com_valor;
                        vendedorComissao.ComissaoVendedores.Add(comissao);
                    }
                    vendedoresRetorno.Add(vendedorComissao);

                }


            }
          
            // The list is already in memory, so any further query operators on the result run in
            // memory, not in the database.
            return vendedoresRetorno.AsQueryable();
        }


        /// <summary>
        /// Sums the base and commission of one seller's cash rows whose inclusion date falls in the
        /// range, with the same note type, operation and status filters as the other sale queries.
        /// The percentage reported is the seller's current cash rate, not the rate stored on the
        /// rows.
        /// </summary>
        private ComissaoVendedoresDTO ConsultaComissaoAvista(long codigoLocal,DateTime? dataInicial, DateTime? dataFinal, long vendedor)
        {
            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(vendedor);
            var repositorio = new RepositoryBase<ComissaoVendedoresDTO>(new MelbeTroContext());
            string query = @"select Comissao.ven_id, Pessoa.pes_nome,
                                     sum(com_bccomissao) as com_basecalculo ,Vendedor.ven_perccomissaoavista as com_percentual, SUM(com_valorcomissao) as com_valor,
                                     Comissao.com_tipoavistaaprazo as fpg_tipoavistaaprazo
                                     from Comissao
                                     INNER join NotaFiscal on (NotaFiscal.ntf_id = Comissao.ntf_id)
                                     INNER JOIN Vendedor on (Comissao.ven_id = Vendedor.ven_id)
                                     INNER JOIN Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
                                     WHERE Comissao.loc_id = {0} and cast(com_datainclusao as date) between {1} and {2}
                                     and Comissao.com_tipoavistaaprazo = 0  and NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_tipooperacao = 1
                                     and NotaFiscal.ntf_status in (1) and Comissao.com_ignorarcomissao = false and Vendedor.ven_id ={3}
                                   GROUP BY Comissao.ven_id, Pessoa.pes_nome, Vendedor.ven_perccomissaoavista, Comissao.com_tipoavistaaprazo ORDER BY Pessoa.pes_nome ASC";


            // DefaultIfEmpty().First() yields null when no row matches, and the caller's null
            // checks depend on that.
            return repositorio.ComandoSql(query, parametros).DefaultIfEmpty().First();
        }

        /// <summary>
        /// Works like the cash sum but for term rows, grouped by the rate stored on each
        /// commission. Only the first row is returned, so when a seller's term rows carry more than
        /// one stored rate the other groups are not included.
        /// </summary>
        private ComissaoVendedoresDTO ConsultaComissaoAPrazoFaturamento(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long vendedor)
        {

            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();

            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(vendedor);
            var repositorio = new RepositoryBase<ComissaoVendedoresDTO>(new MelbeTroContext());
            string query = @"select Comissao.ven_id, Pessoa.pes_nome,
                                     sum(com_bccomissao) as com_basecalculo ,Comissao.com_percentualcomissao as com_percentual, SUM(com_valorcomissao) as com_valor,
                                     Comissao.com_tipoavistaaprazo as fpg_tipoavistaaprazo
                                     from Comissao
                                     INNER join NotaFiscal on (NotaFiscal.ntf_id = Comissao.ntf_id)
                                     INNER JOIN Vendedor on (Comissao.ven_id = Vendedor.ven_id)
                                     INNER JOIN Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
                                     WHERE Comissao.loc_id = {0} and cast(com_datainclusao as date) between {1} and {2}
                                     and Comissao.com_tipoavistaaprazo = 1  and NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_tipooperacao = 1
                                     and NotaFiscal.ntf_status in (1) and Comissao.com_ignorarcomissao = false and Vendedor.ven_id ={3}
                                   GROUP BY Comissao.ven_id, Pessoa.pes_nome, Comissao.com_percentualcomissao, Comissao.com_tipoavistaaprazo ORDER BY Pessoa.pes_nome ASC";


            return repositorio.ComandoSql(query, parametros).DefaultIfEmpty().First();
        }


        /// <summary>
        /// Receipt-based term commission. The inner UNION ALL takes installment payments by
        /// movement date, skipping reversed movements, and reconciled card receipts by
        /// reconciliation date. The outer query groups both parts by seller, name and stored rate.
        /// For payments, the received commission is the paid total times the rate over 100, so
        /// 300.00 paid at 2% gives 6.00; card rows keep their stored commission.
        /// </summary>
        private ComissaoVendedoresDTO ConsultaComissaoAPrazoRecebimento(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long vendedor)
        {
            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(vendedor);
            var repositorio = new RepositoryBase<ComissaoVendedoresDTO>(new MelbeTroContext());
            string query = @"select ven_id, pes_nome,com_percentual,SUM(vlr_pago)as vlr_pago,SUM(com_basecalculo) as com_basecalculo,SUM(com_valor)as com_valor,SUM(com_valor_recebida) as com_valor_recebida from(
                                    select Comissao.ven_id, Pessoa.pes_nome,  Comissao.com_percentualcomissao as com_percentual,sum(MovimentoContaCorrente.mcc_valor) as vlr_pago,  
                                       SUM(MovimentoContaCorrente.mcc_valor) as com_basecalculo, SUM(com_valorcomissao) as com_valor,
                                       sum(MovimentoContaCorrente.mcc_valor)* (Comissao.com_percentualcomissao / 100) as com_valor_recebida     
                                    from Comissao 
                                    LEFT join Parcela on (Parcela.prc_id = Comissao.prc_id)
                                    inner join NotaFiscal on (Comissao.ntf_id = NotaFiscal.ntf_id)
                                    INNER join ContaPagarReceber on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                                    INNER JOIN Vendedor on (Comissao.ven_id = Vendedor.ven_id)                                  
                                    INNER JOIN Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
                                    INNER JOIN MovimentoContaCorrente on (MovimentoContaCorrente.prc_id = Parcela.prc_id)
                                    WHERE Comissao.loc_id = {0} and cast(MovimentoContaCorrente.mcc_dataHora as date) between {1} and {2}
	                                and Comissao.com_tipoavistaaprazo = 1 and Comissao.com_ignorarcomissao = false
                                    and MovimentoContaCorrente.mcc_estornado = false and NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_tipooperacao = 1
                                    and NotaFiscal.ntf_status in (1) and Vendedor.ven_id ={3}
                             GROUP BY Comissao.ven_id, Pessoa.pes_nome, Comissao.com_percentualcomissao
                             UNION ALL
                                select Comissao.ven_id, Pessoa.pes_nome,  Comissao.com_percentualcomissao as com_percentual,
			                    RecebimentoCartao.rcc_valor as vlr_pago,  
			                    Comissao.com_bccomissao as com_basecalculo, 
			                    Comissao.com_valorcomissao as com_valor,
                                Comissao.com_valorcomissao as com_valor_recebida     
		                                from Comissao 
		                                inner join NotaFiscal on (Comissao.ntf_id = NotaFiscal.ntf_id)
		                                INNER JOIN Vendedor on (Comissao.ven_id = Vendedor.ven_id)
		                                INNER JOIN Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
		                                INNER JOIN RecebimentoCartao on (RecebimentoCartao.rcc_id = Comissao.rcc_id)
		                                INNER JOIN FormaPagamento on (FormaPagamento.fpg_id = RecebimentoCartao.fpg_id)
		                                INNER join recebimentocartao_historico on (recebimentocartao_historico.rcc_id = RecebimentoCartao.rcc_id )
		                                INNER join historicoConciliacaoCartao on (historicoConciliacaoCartao.hcc_id = recebimentocartao_historico.hcc_id )
		                                WHERE Comissao.loc_id = {0} 
		                                and cast(historicoConciliacaoCartao.hcc_datahoraconciliacao as date) between {1} and {2} 
		                                and RecebimentoCartao.rcc_conciliado = true
		                                and Comissao.com_tipoavistaaprazo = 1 and Comissao.com_ignorarcomissao = false
		                                and NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_tipooperacao = 1
		                                and NotaFiscal.ntf_status in (1) and Vendedor.ven_id ={3}) Resultado
	                        GROUP BY ven_id, pes_nome,com_percentual
                        ORDER BY pes_nome ASC";


            // Returns only the first grouped row, or null when there is none.
            return repositorio.ComandoSql(query, parametros).DefaultIfEmpty().First();
        }

        /// <summary>
        /// Sums return commissions by inclusion date, with no cash or term filter. The percentage
        /// column is the seller's current cash rate.
        /// </summary>
        private ComissaoVendedoresDTO ConsultaComissaoDevolucao(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long vendedor)
        {
            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(vendedor);
            var repositorio = new RepositoryBase<ComissaoVendedoresDTO>(new MelbeTroContext());
            string query = @"select Comissao.ven_id, Pessoa.pes_nome, sum(com_bccomissao) as com_basecalculo, Vendedor.ven_perccomissaoavista as com_percentual, SUM(com_valorcomissao) as com_valor                            
                                        from Comissao
                                        INNER join NotaFiscal on (NotaFiscal.ntf_id = Comissao.ntf_id)                            
                                        INNER JOIN Vendedor on (Comissao.ven_id = Vendedor.ven_id)                                      
                                        INNER JOIN Pessoa on (Vendedor.pes_id = Pessoa.pes_id)                            
                                        WHERE Comissao.loc_id = {0} and Comissao.com_ignorarcomissao = false
                                        and cast(com_datainclusao as date) between {1} and {2} 
                                        and NotaFiscal.ntf_tiponota = 4 and NotaFiscal.ntf_tipooperacao = 0
                                        and NotaFiscal.ntf_status in (1) and Vendedor.ven_id ={3}
                                    GROUP BY Comissao.ven_id, Pessoa.pes_nome, Vendedor.ven_perccomissaoavista ORDER BY Pessoa.pes_nome ASC";


            return repositorio.ComandoSql(query, parametros).DefaultIfEmpty().First();
        }


        /// <summary>
        /// Lists the individual cash commission rows behind ConsultaComissaoAvista, with note
        /// number and series. The series is a left join, so notes without one still appear. The
        /// seller filter is on the note's seller, not the commission's. ToList runs the query at
        /// once, so the returned IQueryable works in memory.
        /// </summary>
        public IQueryable<ComissaoNotasDTO> ListaComissaoAvista(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long codigoVendedor)
        {
            var repositorio = new RepositoryBase<ComissaoNotasDTO>(new MelbeTroContext());
            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(codigoVendedor);
            string query = @"select NotaFiscal.ntf_id,NotaFiscal.ntf_numero,SerieFiscal.ser_serie,NotaFiscal.ntf_dataemissao,
                             com_bccomissao as valorTotalNota ,Comissao.com_percentualcomissao as percentualComissao, com_valorcomissao as valorComissao
                             from Comissao
                             INNER join NotaFiscal on (NotaFiscal.ntf_id = Comissao.ntf_id)                            
                             INNER JOIN Vendedor on (Comissao.ven_id = Vendedor.ven_id)
                             left join SerieFiscal on (NotaFiscal.ser_id = SerieFiscal.ser_id)
                             INNER JOIN Local on (Comissao.loc_id = Local.loc_id)
                             INNER JOIN Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
                             WHERE Comissao.loc_id = {0} and cast(com_datainclusao as date)  between {1} and {2} and NotaFiscal.ven_id =  {3}
                             and Comissao.com_tipoavistaaprazo = 0 and NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_tipooperacao = 1
                             and NotaFiscal.ntf_status in (1) and Comissao.com_ignorarcomissao = false                            
                             ORDER BY NotaFiscal.ntf_id ASC";
            return repositorio.ComandoSql(query, parametros).ToList().AsQueryable();
        }

        /// <summary>
        /// Lists term commission detail: one row per non-reversed installment payment in the range,
        /// since mcc_id is part of the grouping, plus one row per reconciled card receipt. The
        /// UNION takes its column names from the first part, so the card installment number fills
        /// prc_numeroparcela and com_bccomissao fills mcc_valor. valorTotalNota comes from the
        /// database function F_ValorTotalNota.
        /// </summary>
        public IQueryable<ComissaoNotasDTO> ListaComissaoAprazo(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long codigoVendedor)
        {
            var repositorio = new RepositoryBase<ComissaoNotasDTO>(new MelbeTroContext());
            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(codigoVendedor);
            string query = @"select NotaFiscal.ntf_id,NotaFiscal.ntf_numero,SerieFiscal.ser_serie,NotaFiscal.ntf_dataemissao, Parcela.prc_numeroparcela,
                           F_ValorTotalNota(NotaFiscal.ntf_id) as valorTotalNota,Comissao.com_percentualcomissao as percentualComissao,MovimentoContaCorrente.mcc_valor,
	                       sum(MovimentoContaCorrente.mcc_valor) * (Comissao.com_percentualcomissao / 100) as valorComissao	
                                from Comissao 
                                    LEFT join Parcela on (Parcela.prc_id = Comissao.prc_id)
                                    INNER join ContaPagarReceber on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                                    Inner Join NotaFiscal on (NotaFiscal.ntf_id = Comissao.ntf_id)
                                    left join SerieFiscal on (NotaFiscal.ser_id = SerieFiscal.ser_id)
                                    INNER JOIN Vendedor on (Comissao.ven_id = Vendedor.ven_id)
                                    INNER JOIN Local on (Comissao.loc_id = Local.loc_id)
                                    INNER JOIN Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
                                    INNER JOIN MovimentoContaCorrente on (MovimentoContaCorrente.prc_id = Parcela.prc_id)
                                WHERE Comissao.loc_id = {0} and Comissao.com_tipoavistaaprazo = 1 and Comissao.com_ignorarcomissao = false  
                                and cast(MovimentoContaCorrente.mcc_dataHora as date) between {1} and {2} and NotaFiscal.ven_id = {3} and MovimentoContaCorrente.mcc_estornado = false 
                                    GROUP BY NotaFiscal.ntf_id,NotaFiscal.ntf_numero,SerieFiscal.ser_serie,NotaFiscal.ntf_dataemissao,Parcela.prc_numeroparcela, Comissao.com_percentualcomissao,MovimentoContaCorrente.mcc_id,MovimentoContaCorrente.mcc_valor
                            	        union all
		                    select NotaFiscal.ntf_id,NotaFiscal.ntf_numero,SerieFiscal.ser_serie,NotaFiscal.ntf_dataemissao, RecebimentoCartao.rcc_parcelarecebimento,
                            F_ValorTotalNota(NotaFiscal.ntf_id) as valorTotalNota,Comissao.com_percentualcomissao as percentualComissao, Comissao.com_bccomissao, Comissao.com_valorcomissao as valorComissao	
	                            from Comissao 
		                            INNER join RecebimentoCartao on (RecebimentoCartao.rcc_id = Comissao.rcc_id)
		                            Inner Join NotaFiscal on (NotaFiscal.ntf_id = Comissao.ntf_id)
		                            left join SerieFiscal on (NotaFiscal.ser_id = SerieFiscal.ser_id)
		                            INNER JOIN Vendedor on (Comissao.ven_id = Vendedor.ven_id)
		                            INNER JOIN Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
		                            inner join recebimentocartao_historico on (recebimentocartao_historico.rcc_id = RecebimentoCartao.rcc_id )
									inner join historicoConciliacaoCartao on (historicoConciliacaoCartao.hcc_id = recebimentocartao_historico.hcc_id )
		                        WHERE Comissao.loc_id = {0} 
		                        and cast(historicoConciliacaoCartao.hcc_datahoraconciliacao as date) between {1} and {2}
		                        and NotaFiscal.ven_id = {3} 
		                        and RecebimentoCartao.rcc_conciliado = true
		                        and Comissao.com_tipoavistaaprazo = 1
                                and Comissao.com_ignorarcomissao = false
		                    GROUP BY NotaFiscal.ntf_id,NotaFiscal.ntf_numero,SerieFiscal.ser_serie,NotaFiscal.ntf_dataemissao,RecebimentoCartao.rcc_parcelarecebimento,Comissao.com_percentualcomissao,
		                    Comissao.com_bccomissao,Comissao.com_valorcomissao";
            return repositorio.ComandoSql(query, parametros).ToList().AsQueryable();
        }

        /// <summary>
        /// Lists return commission rows filtered by the commission's seller, with the seller's
        /// current cash rate as the percentage. Unlike ConsultaComissaoDevolucao, this query has no
        /// operation-type filter.
        /// </summary>
        public IQueryable<ComissaoNotasDTO> ListaComissaoDevolucao(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long codigoVendedor)
        {
            var repositorio = new RepositoryBase<ComissaoNotasDTO>(new MelbeTroContext());
            System.Collections.Generic.List<object> parametros = new System.Collections.Generic.List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(codigoVendedor);
            string query = @"select NotaFiscal.ntf_id,NotaFiscal.ntf_numero,SerieFiscal.ser_serie,NotaFiscal.ntf_dataemissao,
                             com_bccomissao as valorTotalNota ,Vendedor.ven_perccomissaoavista as percentualComissao, com_valorcomissao as valorComissao
                             from Comissao
                             INNER join NotaFiscal on (NotaFiscal.ntf_id = Comissao.ntf_id)
                             INNER JOIN Vendedor on (Comissao.ven_id = Vendedor.ven_id)
                             left join SerieFiscal on (NotaFiscal.ser_id = SerieFiscal.ser_id)
                             INNER JOIN Local on (Comissao.loc_id = Local.loc_id)
                             INNER JOIN Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
                             WHERE Comissao.loc_id = {0} and cast(com_datainclusao as date)  between {1} and {2}
							 and NotaFiscal.ntf_tiponota = 4 
                             and NotaFiscal.ntf_status in (1)
                             and Comissao.ven_id = {3}
                             and Comissao.com_ignorarcomissao = false
                             ORDER BY NotaFiscal.ntf_id ASC";
            return repositorio.ComandoSql(query, parametros).ToList().AsQueryable();
        }
    }
}
