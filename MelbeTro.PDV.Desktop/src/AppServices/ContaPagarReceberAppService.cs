/*
 * Stores, updates, reverses and reports on ContaPagarReceber records in the local SQLite store
 * through RepositorioBase. The creation methods read terminal data from PdvAppService and the
 * client row, add up the installment values, insert the record, reload it and then hand the
 * installments to ParcelaAppService. The reversal methods find a record by its local NotaFiscalId
 * and set cpr_estornado, and one of them also sets it on each linked Parcela. The report methods
 * build raw SQL strings, run them through ComandoSql and return the results as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using FormaPagamento = MelbeTro.Data.Local.Entidades.FormaPagamento;
using Parcela = MelbeTro.Data.Local.Entidades.Parcela;
using Newtonsoft.Json;
using SQLite;

namespace MelbeTro.PDV.Desktop.AppServices {
    /// <summary>
    /// Most methods use the shared repositorio field. The reversal methods and the report on
    /// received installments open their own RepositorioBase instances over new BancoDados
    /// connections instead.
    /// </summary>
    public class ContaPagarReceberAppService{
        /// <summary>
        /// Built once for each service instance. Incluir, IncluirValePresente,
        /// AtualizaCodigoContaPagarReceber, RetornarContaPagarReceber,
        /// AtualizaIdNotaContaPagarReceber and RetornarContaPagarReceberCliente read and write
        /// through it.
        /// </summary>
        RepositorioBase<ContaPagarReceber> repositorio = new RepositorioBase<ContaPagarReceber>(new BancoDados());
        /// <summary>
        /// Two parcels of 50 and 70 give a record with 2 installments and a total of 120. Its base
        /// date is the earliest prc_datavencimento. codigoLocal, when given, replaces the
        /// terminal's loc_id.
        /// </summary>
        public ContaPagarReceber Incluir(int clienteId, long numeroNota, int? notaFiscalId, dynamic parcelas, long? ntf_id = null, long? pessoaAutorizadaId = null, long? codigoLocal = null) {
            var pdvService = new PdvAppService();
            var dadosPdv = pdvService.RetornaDadosPdv();
            var repClientes = new RepositorioBase<Cliente>(new BancoDados());
            var cliente = repClientes.BuscarPorId(clienteId);
            var serializer = new JavaScriptSerializer();
            // parcelas must be a JSON string at runtime, because
            // JavaScriptSerializer.Deserialize<T> takes a string.
            List<ParcelasDTO> parcelasLista = serializer.Deserialize<List<ParcelasDTO>>(parcelas);
            // First throws InvalidOperationException on an empty list, so no record is stored
            // without at least one installment.
            var parcela = parcelasLista.OrderBy(p => p.prc_datavencimento).First();
            DateTime? prazoMedioBaseCalculo = null;
            if (parcela != null) prazoMedioBaseCalculo = Convert.ToDateTime(parcela.prc_datavencimento);
            decimal valorTotalParcelas = 0;
            foreach (var prc in parcelasLista) valorTotalParcelas += prc.prc_valor;
            var localId = dadosPdv.loc_id;
            if (codigoLocal != null) localId = (long) codigoLocal;
            // cliente must exist. A null from BuscarPorId throws at cliente.pes_id before anything
            // is inserted.
            var contaPagarReceber = new ContaPagarReceber(localId, null, dadosPdv.ctc_id, ntf_id, null, parcelasLista.Count, 1, "", cliente.pes_id, null, null, prazoMedioBaseCalculo, null, DateTime.Now, null, null, valorTotalParcelas, clienteId, cliente.pes_nome, notaFiscalId, pessoaAutorizadaId);
            repositorio.Incluir(contaPagarReceber);
            // Reloads the stored row by the Id that the insert set, so the document number is
            // written onto the persisted record in a second save.
            contaPagarReceber = repositorio.BuscarPorId(contaPagarReceber.Id);
            contaPagarReceber.cpr_numerodocumento = numeroNota.ToString();
            repositorio.Editar(contaPagarReceber);
            var parcelaService = new ParcelaAppService();
            // Passes on the original JSON parcelas, not the deserialized list, with the record
            // that now carries its Id and document number.
            parcelaService.IncluirParcela(contaPagarReceber, parcelas, notaFiscalId, false);
            return contaPagarReceber;
        }

        /// <summary>
        /// The left joins copy Cliente.Id, Cliente.pes_nome and NotaFiscal.Id onto each record,
        /// matched by the shared pes_id and ntf_id codes. Records without a match still come back,
        /// with those columns null.
        /// </summary>
        public void AtualizarIdCliente() {
           using (var banco = new BancoDados()) {
                banco.BeginTransaction();

                var contasPagarReceber = repositorio.ComandoSql(@"select ContaPagarReceber.*, Cliente.Id as ClienteId, Cliente.pes_nome, NotaFiscal.Id as NotaFiscalId
                                                                                                from ContaPagarReceber 
                                                                                                left join Cliente on (ContaPagarReceber.pes_id = Cliente.pes_id)
                                                                                                left join NotaFiscal on (ContaPagarReceber.ntf_id = NotaFiscal.ntf_id)");
                
                // Writes every returned row back in one call, and the commit makes the changes
                // permanent together.
                banco.UpdateAll(contasPagarReceber);
                banco.Commit();
                banco.Close();
            }

       }

        /// <summary>
        /// Only the first record linked to the invoice is reversed. Its installments are matched by
        /// the local ContaPagarReceberId and each one is saved as it is marked. When no record
        /// matches, nothing changes.
        /// </summary>
        public void EstornarParcelas(int notaFiscalId) {
            var repo = new RepositorioBase<ContaPagarReceber>(new BancoDados());
            var repoParcela = new RepositorioBase<Parcela>(new BancoDados());
            var contaReceber = repo.Buscar(x => x.NotaFiscalId == notaFiscalId);
            if (contaReceber != null) {
                contaReceber.cpr_estornado = true;
                repo.Editar(contaReceber);

                foreach (var parcela in repoParcela.Consultar<Parcela>(p=> p.ContaPagarReceberId == contaReceber.Id)) {
                    parcela.prc_estornado = true;
                    repoParcela.Editar(parcela);
                }
            }
        }

        /// <summary>
        /// Searches by cpr_id, the external code, not by the local Id.
        /// </summary>
        public ContaPagarReceber RetornarContaPagarReceber(long cpr_id) {
            return repositorio.Buscar(c => c.cpr_id == cpr_id);
        }

        /// <summary>
        /// Stores the external code on the local row found by Id. A missing row is skipped without
        /// any error.
        /// </summary>
        public void AtualizaCodigoContaPagarReceber(int idContaPagarReceber, long cpr_id) {
            var contaPagarReceber = repositorio.BuscarPorId(idContaPagarReceber);
           if (contaPagarReceber != null) {
                contaPagarReceber.cpr_id = cpr_id;
                repositorio.Editar(contaPagarReceber);
           }
        }

        /// <summary>
        /// Unlike Incluir, parcelas here is an enumerable of Parcela objects, not JSON. The record
        /// gets the gift voucher code and no invoice or base date. The result is a DTO that holds
        /// the stored installments.
        /// </summary>
        public ContaPagarReceberDTO IncluirValePresente(int clienteId, dynamic parcelas, string codigoValePresente, int idValePresente, long? idFormaPagamento, long? idCondicaoPagamento) {
            var pdvService = new PdvAppService();
            var dadosPdv = pdvService.RetornaDadosPdv();
            var repClientes = new RepositorioBase<Cliente>(new BancoDados());
            var cliente = repClientes.BuscarPorId(clienteId);

            decimal valorTotalParcelas = 0;
            // Each element is cast to Parcela, so the elements must be Parcela instances at
            // runtime. parcelas.Count must also resolve on the runtime type.
            foreach (Parcela parcela in parcelas) {
                valorTotalParcelas += parcela.prc_valor;
            }

            // As in Incluir, a missing client throws at cliente.pes_id before anything is
            // inserted.
            var contaPagarReceber = new ContaPagarReceber(dadosPdv.loc_id, null, dadosPdv.ctc_id, null, codigoValePresente, parcelas.Count, 1, "", cliente.pes_id, null, null, null, null, DateTime.Now, null, null, valorTotalParcelas, clienteId, cliente.pes_nome, null, null);
            repositorio.Incluir(contaPagarReceber);
            contaPagarReceber = repositorio.BuscarPorId(contaPagarReceber.Id);
            var parcelaService = new ParcelaAppService();
            // The returned query is turned into a list only when the DTO is filled.
            IQueryable<Parcela> parcelasBanco = parcelaService.IncluirParcelaValePresente(contaPagarReceber, parcelas, idValePresente, idFormaPagamento, idCondicaoPagamento);

            var contaPagarReceberDTO = new ContaPagarReceberDTO {
                ClienteId = contaPagarReceber.ClienteId,
                cpr_datainclusao = contaPagarReceber.cpr_datainclusao,
                cpr_descricao = contaPagarReceber.cpr_descricao,
                cpr_id = contaPagarReceber.cpr_id,
                cpr_numerodocumento = contaPagarReceber.cpr_numerodocumento,
                cpr_numeroparcelas = contaPagarReceber.cpr_numeroparcelas,
                cpr_valorpagarreceber = contaPagarReceber.cpr_valorpagarreceber,
                parcelas = parcelasBanco.ToList()
            };

            return contaPagarReceberDTO;
        }

        /// <summary>
        /// Reverses only the account record, not its installments. It returns the edited record, or
        /// null when none is linked to the invoice.
        /// </summary>
        public ContaPagarReceber EstornarContaPagarReceber(int notaFiscalId) {
            var repo = new RepositorioBase<ContaPagarReceber>(new BancoDados());
            var contaReceber = repo.Buscar(x => x.NotaFiscalId == notaFiscalId);
            if (contaReceber != null) {
                contaReceber.cpr_estornado = true;
                repo.Editar(contaReceber);
            }
            return contaReceber;
        }

        /// <summary>
        /// Looks the account up by local Id when one is given and nonzero, and otherwise by cpr_id.
        /// It returns the linked local invoice Id, or 0 when the account is not found, has no ntf_id
        /// or the invoice is not stored locally.
        /// </summary>
        public int AtualizaIdNotaContaPagarReceber(int? idContaPagarReceber, long cpr_id) {
            var contaPagarReceber = (idContaPagarReceber != null && idContaPagarReceber != 0) ? repositorio.BuscarPorId(idContaPagarReceber) : repositorio.Buscar(cpr => cpr.cpr_id == cpr_id);
            var repositorioNota = new RepositorioBase<NotaFiscal>(new BancoDados());
            int idNota = 0;

            if (contaPagarReceber?.ntf_id != null) {
                var nota = repositorioNota.Buscar(nf => nf.ntf_id == contaPagarReceber.ntf_id);
                if (nota != null) {
                    contaPagarReceber.NotaFiscalId = nota.Id;
                    repositorio.Editar(contaPagarReceber);
                    // The lookup returns the local Id, and AtualizaIdNotaContaPagarReceber both
                    // stores it on the record and returns it.
                    idNota = nota.Id.Value;
                }
            }
            return idNota;
        }

        /// <summary>
        /// The inner join gives one row for each installment that matches, and distinct collapses
        /// these to one row per record. Only rows that match the fixed prc_status and
        /// cpr_pagarreceber codes are returned.
        /// </summary>
        public string RetornarContaPagarReceberCliente(int? idPessoa = null, string dataInicial = null, string dataFinal = null) {
            string sql = @"select distinct ContaPagarReceber.Id, ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.pes_nome, ContaPagarReceber.cpr_datainclusao,
                           ContaPagarReceber.cpr_valorpagarreceber, ContaPagarReceber.cpr_numeroparcelas, ContaPagarReceber.ntf_id, ContaPagarReceber.NotaFiscalId from ContaPagarReceber 
                           inner join parcela on(parcela.cpr_id = contapagarreceber.cpr_id)
                            where Parcela.prc_status <> 2 and ContaPagarReceber.cpr_pagarreceber = 1";
            // idPessoa is an int, so only a number can be appended here.
            if (idPessoa != null) sql += " and ContaPagarReceber.pes_id = " + idPessoa;

            // The date filter applies only when both bounds are given; one bound alone is ignored.
            // Bounds are compared as text with strftime output, so they must be in yyyy-MM-dd
            // form. Single quotes are doubled to keep them inside the SQL literal.
            if (!string.IsNullOrEmpty(dataInicial) && !string.IsNullOrEmpty(dataFinal)) {
                sql += " and strftime('%Y-%m-%d',ContaPagarReceber.cpr_datainclusao) between '" + dataInicial.Replace("'", "''") + "' and '" + dataFinal.Replace("'", "''") + "'";
            }

            var contaPagarReceber = repositorio.ComandoSql(sql).ToList();

            return JsonConvert.SerializeObject(contaPagarReceber);
        }

        /// <summary>
        /// Missing bounds default to today, so a call with no arguments lists today's receipts.
        /// Rows from cash movements and card receipts are merged and then grouped in memory by
        /// payment method.
        /// </summary>
        public string RetornarParcelasRecebidas(int? idPessoa = null, int? idTipoCobranca = null, string dataInicial = null, string dataFinal = null) {
            if (string.IsNullOrEmpty(dataInicial)) dataInicial = DateTime.Now.ToString("yyyy-MM-dd");
            if (string.IsNullOrEmpty(dataFinal)) dataFinal = DateTime.Now.ToString("yyyy-MM-dd");
            dataInicial = dataInicial.Replace("'", "''");
            dataFinal = dataFinal.Replace("'", "''");
            // In the first branch, each row's totalMovimento is movement plus fine plus interest
            // minus discount, with nulls read as 0. For example, 100 + 2 + 3 - 5 gives 100.
            // Reversed movements and other operation codes are left out.
            var query = @"select Cliente.pes_nome,FormaPagamento.fpg_id, FormaPagamento.fpg_descricao,ContaPagarReceber.cpr_numerodocumento,Parcela.prc_numeroparcela,
                            MovimentoCaixa.mvx_valormovimento as valorMovimento,
                            coalesce(MovimentoCaixa.mvx_valordesconto,0) as valorDesconto,
                            (coalesce(MovimentoCaixa.mvx_valorjuros,0) ) as valorJuros,
                            coalesce(MovimentoCaixa.mvx_valorMulta,0) as  valorMulta,
                            (MovimentoCaixa.mvx_valormovimento + coalesce(MovimentoCaixa.mvx_valorMulta,0) + coalesce(MovimentoCaixa.mvx_valorjuros,0) - coalesce(MovimentoCaixa.mvx_valordesconto,0))as totalMovimento,
                            MovimentoCaixa.mvx_datahoramovimento as dataMovimento
                                from MovimentoCaixa
                            inner join FormaPagamento on (MovimentoCaixa.fpg_id = FormaPagamento.fpg_id)
                            inner join Parcela on (MovimentoCaixa.prc_id = Parcela.prc_id)
                            inner join ContaPagarReceber on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                            inner join Cliente on (ContaPagarReceber.pes_id = Cliente.pes_id)
                            where MovimentoCaixa.mvx_estornado = 0 and strftime('%Y-%m-%d', mvx_datahoramovimento) between '" + dataInicial + "' and '" + dataFinal + "' and mvx_operacaomovimento=2";

            if (idTipoCobranca != null) query += " and MovimentoCaixa.fpg_id =" + idTipoCobranca;
            if (idPessoa != null) query += " and Cliente.pes_id =" + idPessoa;

            // The second branch sums card receipt installments per client, document, installment
            // and posting date. A receipt links to its installments either by rcc_id or by the
            // local recebimentoCartaoId.
            query += @" union
                            select Cliente.pes_nome,FormaPagamento.fpg_id,FormaPagamento.fpg_descricao,ContaPagarReceber.cpr_numerodocumento,Parcela.prc_numeroparcela,
                            sum(RecebimentoCartaoParcela.rcp_valor) as valorMovimento, 
                            sum(coalesce(RecebimentoCartaoParcela.rcp_valordesconto,0)) as valorDesconto,
                            sum(coalesce(RecebimentoCartaoParcela.rcp_valorjuros,0) ) as valorJuros,
                            coalesce(RecebimentoCartaoParcela.rcp_valormulta,0) as valorMulta,
                            (sum(RecebimentoCartaoParcela.rcp_valor) +  sum(coalesce(RecebimentoCartaoParcela.rcp_valorjuros,0)) + coalesce(RecebimentoCartaoParcela.rcp_valormulta,0) -  sum(coalesce(RecebimentoCartaoParcela.rcp_valordesconto,0))) as totalMovimento,
                            RecebimentoCartao.rcc_datalancamento as dataMovimento
                                from RecebimentoCartao
                            inner join RecebimentoCartaoParcela on(RecebimentoCartaoParcela.rcc_id = RecebimentoCartao.rcc_id or RecebimentoCartaoParcela.recebimentoCartaoId = RecebimentoCartao.Id)
                            inner join Parcela on (RecebimentoCartaoParcela.prc_id = Parcela.prc_id)
                            inner join ContaPagarReceber on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                            inner join Cliente on (ContaPagarReceber.pes_id = Cliente.pes_id)
                            inner join FormaPagamento on (RecebimentoCartao.fpg_id = FormaPagamento.fpg_id)
                            where strftime('%Y-%m-%d', RecebimentoCartao.rcc_datalancamento) between '" + dataInicial + @"' and '" + dataFinal + "'";

            // These filters join the second branch's WHERE, so they must be added before the group
            // by clause.
            if (idTipoCobranca != null) query += " and  RecebimentoCartao.fpg_id =" + idTipoCobranca;
            if (idPessoa != null) query += " and Cliente.pes_id =" + idPessoa;

            // In a SQLite compound select, the order by sorts the whole union, by payment method
            // description and then by date.
            query += @" group by Cliente.pes_nome,FormaPagamento.fpg_descricao,ContaPagarReceber.cpr_numerodocumento,Parcela.prc_numeroparcela, RecebimentoCartao.rcc_datalancamento
                      order by FormaPagamento.fpg_descricao,dataMovimento asc";


            var parcelasBanco = new RepositorioBase<ParcelasRecebidasPdvDTO>(new BancoDados());

            var formasPagamentoTotalizadoresPdv = new List<FormaPagamentoTotalizadoresPdvDTO>();

            // Rows are bucketed by fpg_id with a linear Find. The first row of a method creates
            // its totalizer, and later rows add to it. For example, rows for method 1 with totals
            // 100 and 50 give one entry of 150 with two items.
            foreach (var item in parcelasBanco.ComandoSql(query).ToList()) {
                var formaPagamentoTotalizadorPdv = new FormaPagamentoTotalizadoresPdvDTO();
                var result = formasPagamentoTotalizadoresPdv.Find(f => f.fpg_id == item.fpg_id);
                if (result != null) {
                    // The total is rebuilt from the parts with the same formula as totalMovimento,
                    // so both sources add up the same way.
                    result.valorMovimento += item.valorMovimento + item.valorJuros + item.valorMulta - item.valorDesconto;
                    result.ParcelasRecebidas.Add(item);
                } else {
                    formaPagamentoTotalizadorPdv.fpg_id = item.fpg_id;
                    formaPagamentoTotalizadorPdv.fpg_descricao = item.fpg_descricao;
                    formaPagamentoTotalizadorPdv.valorMovimento = item.valorMovimento + item.valorJuros + item.valorMulta - item.valorDesconto;
                    formaPagamentoTotalizadorPdv.ParcelasRecebidas.Add(item);
                    formasPagamentoTotalizadoresPdv.Add(formaPagamentoTotalizadorPdv);
                }

            }

            // The list keeps the order in which each method first appeared, which follows the
            // query's sort by description.
            return JsonConvert.SerializeObject(formasPagamentoTotalizadoresPdv);
            
        }

    }
    
}
