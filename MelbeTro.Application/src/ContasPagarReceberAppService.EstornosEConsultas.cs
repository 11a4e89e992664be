/*
 * Reversals and read queries for payables and receivables. The reversal methods work through
 * repositories on a MelbeTroContext they create and commit. They set the estornado flags on
 * accounts and installments and, for a movement tied to an invoice, insert an opposite-direction
 * counter-entry linked to it. The listing methods build raw SQL with {n} placeholders filled from
 * a parameter list, so the order in which values are added to parametros must match the numbers in
 * the text. Paid amounts come from the database function F_ValorPagoParcela. DownloadDados hands
 * receivables to the sync layer, paged and filtered by sync date.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        public bool EstornarPagamentoRecebimento(long codigoPagamentoRecebimento)
        {
            var context = new MelbeTroContext();
            var contaCorrenteService = new ContaCorrenteAppService(context);
            var repositoryMovimentoContaCorrente = new MovimentoContaCorrenteRepository(context);
            var repositoryParcela = new ParcelaRepository(context);

            // Read before EstornarLancamento, which runs on its own service instance, so the
            // movement's installment, account and timestamp are known for the steps that follow.
            var movimentoContaCorrente = repositoryMovimentoContaCorrente.BuscarPorId(codigoPagamentoRecebimento);

            new MovimentoContaCorrenteAppService().EstornarLancamento(codigoPagamentoRecebimento);


            // Only a movement tied to an installment changes that installment's status.
            if (movimentoContaCorrente.prc_id != null)
            {
                //Recalcular
                Parcela parcela = repositoryParcela.BuscarPorId(movimentoContaCorrente.prc_id.Value);

                // Looks for another movement on the installment that is neither flagged reversed
                // nor linked to a reversal entry.
                MovimentoContaCorrente movimentoRestante = repositoryMovimentoContaCorrente.Buscar(mvc => mvc.prc_id == parcela.prc_id && mvc.mcc_estornado == false && mvc.mcc_movimentoestornado == null);

                // Open when the reversed movement equalled the installment value or no active
                // movement remains, partial otherwise. For an installment of 100 paid 40 + 60,
                // reversing the 40 leaves the 60, so PagamentoParcial; reversing a single 100
                // payment gives ParcelaAberta.
                if (parcela.prc_valor == movimentoContaCorrente.mcc_valor || movimentoRestante == null)
                {
                    _parcela.EditarStatusParcela(movimentoContaCorrente.prc_id.Value, StatusParcela.ParcelaAberta);
                }
                else
                {
                    _parcela.EditarStatusParcela(movimentoContaCorrente.prc_id.Value, StatusParcela.PagamentoParcial);
                }
            }

            // removerSaldoContaCorrente gets the movement's account and timestamp; ctc_id.Value
            // throws InvalidOperationException when the movement has no account. The method never
            // returns false.
            contaCorrenteService.removerSaldoContaCorrente(movimentoContaCorrente.ctc_id.Value, movimentoContaCorrente.mcc_datahora);

            return true;
        }

        public bool CancelarContaPagarReceber(long idNotaFiscal)
        {
            var context = new MelbeTroContext();
            var repositoryContaPagarReceber = new ContaPagarReceberRepository(context);
            var repositoryMovimentoContaCorrente = new MovimentoContaCorrenteRepository(context);
            var repositoryParcela = new ParcelaRepository(context);

            // Acts on the account generated for the invoice; when there is none, only the movement
            // part below runs.
            ContaPagarReceber contaPagarReceber = repositoryContaPagarReceber.Buscar(cp => cp.ntf_id == idNotaFiscal);

            if (contaPagarReceber != null)
            {
                // The account is committed before its installments, so its flag is saved even if
                // the installment loop later fails.
                contaPagarReceber.cpr_estornado = true;

                repositoryContaPagarReceber.Editar(contaPagarReceber);
                repositoryContaPagarReceber.Commit();

                // Every installment of the account is flagged whatever its status, and all
                // installment edits go out in one Commit.
                foreach (Parcela _p in repositoryParcela.Consultar(pa => pa.cpr_id == contaPagarReceber.cpr_id).ToList())
                {
                    _p.SetPrc_Estornado(true);

                    repositoryParcela.Editar(_p);
                }

                repositoryParcela.Commit();
            }

            // Buscar yields a single movement for the invoice, and only that one gets a
            // counter-entry.
            MovimentoContaCorrente movimentoCC = repositoryMovimentoContaCorrente.Buscar(mo => mo.ntf_id == idNotaFiscal);

            if (movimentoCC != null)
            {
                TipoMovimentacaoFinanceira tipoMovimentacao = TipoMovimentacaoFinanceira.Entrada;

                // The counter-entry runs the other way: an Entrada original gives Saida, and any
                // other value gives Entrada.
                if (movimentoCC.mcc_entradasaida == (int)TipoMovimentacaoFinanceira.Entrada)
                {
                    tipoMovimentacao = TipoMovimentacaoFinanceira.Saida;
                }

                // Copies the original's links and amounts, dated now, with " (Registro de
                // estorno)" appended to the complement, the original's mcc_id among the arguments
                // and false and null as the last two.
                MovimentoContaCorrente _movimentoContaCorrente = new MovimentoContaCorrente(
                        movimentoCC.ctc_id,
                        movimentoCC.loc_id,
                        movimentoCC.ctg_id,
                        movimentoCC.tpd_id,
                        movimentoCC.pes_id,
                        movimentoCC.prc_id,
                        DateTime.Now,
                        movimentoCC.mcc_valor,
                        movimentoCC.mcc_valorjuros,
                        movimentoCC.mcc_valormulta,
                        movimentoCC.mcc_valordesconto,
                        movimentoCC.mcc_complemento + " (Registro de estorno)",
                        tipoMovimentacao,
                        movimentoCC.mcc_conciliado,
                        movimentoCC.mcc_numerodocumento,
                        movimentoCC.ntf_id,
                        movimentoCC.mcc_transferencia,
                        movimentoCC.nfp_id,
                        movimentoCC.mcc_quitadoantecipacao,
                        movimentoCC.his_id,
                        movimentoCC.pdm_id,
                        movimentoCC.fpg_id,
                        movimentoCC.cpg_id,
                        movimentoCC.orc_id,
                        movimentoCC.anm_id,
                        movimentoCC.mcc_id,
                        false,
                        null
                    );

                // The insert, the reversed flag and the link from the original to the
                // counter-entry are all saved by the single Commit below.
                repositoryMovimentoContaCorrente.Inserir(_movimentoContaCorrente);

                movimentoCC.mcc_estornado = true;
                movimentoCC.SetMcc_MovimentoEstornado(_movimentoContaCorrente.mcc_id);

                repositoryMovimentoContaCorrente.Editar(movimentoCC);
                repositoryMovimentoContaCorrente.Commit();
            }

            // Returns true whether or not anything was found for the invoice.
            return true;
        }

        public decimal RetornaValorTotal(int codigoEmpresa, long codigoLocal, int tipoMovimentacao, string filtroSinal)
        {
            // Open total for one company, local and direction: the sum of installment values minus
            // the sum paid per F_ValorPagoParcela, over installments and accounts not reversed.
            // Installments of 100 and 50 with 30 paid give 150 - 30 = 120; with no rows, coalesce
            // gives 0.
            RepositoryBase<object> repository = new RepositoryBase<object>(new MelbeTroContext());

            DateTime data = DateTime.Now;

            string comandoSql = @"select coalesce(sum(vlr_parcela)-sum(vlr_quitado),0) as valortotal from (
                        select coalesce(Parcela.prc_valor,0) as vlr_parcela, F_ValorPagoParcela(Parcela.prc_id) as vlr_quitado 
                        from Parcela 
                        inner join ContaPagarReceber on (Parcela.cpr_id = ContaPagarReceber.cpr_id)
                        inner join local on (ContaPagarReceber.loc_id = Local.loc_id) 
                        where Local.emp_id = " + codigoEmpresa.ToString() + " " +
                            " and ContaPagarReceber.loc_id = " + codigoLocal.ToString() + " " +
                            " and ContaPagarReceber.cpr_pagarreceber = " + tipoMovimentacao.ToString()
                            + " and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false ";

            // filtroSinal goes between the due date and the current moment, quoted as a literal,
            // so it must be a comparison operator. The literal is DateTime.ToString() in the
            // current culture, and only the operator passes through SafeSqlLiteral.
            if (!string.IsNullOrEmpty(filtroSinal))
                comandoSql += " and (cast(Parcela.prc_datavencimento as date))" + filtroSinal.SafeSqlLiteral() + "'" + data.ToString() + "'";

            comandoSql += ") as X";

            var rows = repository.QueryDinamica(comandoSql);

            // The single aggregate row is read through its text form and converted to decimal.
            return Convert.ToDecimal(rows.First()["valortotal"].ToString());
        }

        public IQueryable<ParcelaDTO> ListarPagamentoRecebimento(int codigoEmpresa, long codigoLocal, int tipoMovimentacao, DateTime? dataInicial, DateTime? dataFinal, string statusParcela, string filtro, string filtroSinal)
        {
            var repository = new RepositoryBase<ParcelaDTO>(new MelbeTroContext());

            // Positions fix the placeholders: {0} company, {1} local, {2} direction, {3} start,
            // {4} end, {5} statusParcela, and {6} and {7} are the search values added below.
            // statusParcela is not referenced in the text, but it keeps {6} and {7} at their
            // positions.
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            parametros.Add(tipoMovimentacao);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(statusParcela);

            string data = DataHelpers.RetornaDataInvertida("");

            // Lists each installment with its paid amount and balance from F_ValorPagoParcela,
            // using left joins so the person's individual, company, client and supplier rows may
            // be absent; reversed installments and accounts are excluded.
            string comandoSql = @" select parcela.prc_id, Parcela.cpr_id, ContaGerencial.ctg_id, ContaGerencial.ctg_descricao,ContaGerencial.ctg_descricaoResumida,ContaCorrente.ctc_id,
                            ContaCorrente.ctc_descricao,  Pessoa.pes_id, Pessoa.pes_nome, Cliente.cli_codigo, Fornecedor.for_codigo, 
                            Parcela.prc_numeroparcela, Parcela.prc_status, ContaPagarReceber.ntf_id,NotaFiscal.ntf_numero,
							    Parcela.prc_valor, F_ValorPagoParcela(Parcela.prc_id) as Valor_Quitado, (Parcela.prc_valor-F_ValorPagoParcela(Parcela.prc_id)) as Saldo,
							    Parcela.prc_datavencimento, ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.cpr_numeroparcelas, ContaPagarReceber.cpr_pagarreceber
							    from Parcela
							    inner join ContaPagarReceber on(Parcela.cpr_id = ContaPagarReceber.cpr_id)
                            left join NotaFiscal on(NotaFiscal.ntf_id = ContaPagarReceber.ntf_id)
                            inner join local on (ContaPagarReceber.loc_id = Local.loc_id)
							    inner join Pessoa on(Pessoa.pes_id = ContaPagarReceber.pes_id)
							    left join PessoaFisica on (Pessoa.pes_id = PessoaFisica.pes_id)
							    left join PessoaJuridica on (Pessoa.pes_id = PessoaJuridica.pes_id)
          					left join Cliente on (Pessoa.pes_id = Cliente.pes_id)
          					left join Fornecedor on (Pessoa.pes_id = Fornecedor.pes_id)
          					left join ContaGerencial on(ContaGerencial.ctg_id = ContaPagarReceber.ctg_id)
          					left join ContaCorrente on(ContaCorrente.ctc_id = ContaPagarReceber.ctc_id)
          					where Pessoa.emp_id = {0} and ContaPagarReceber.cpr_pagarreceber = {2} and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false";


            // With a search text the local filter is not applied, so every local of the company is
            // searched.
            if (!string.IsNullOrEmpty(filtro))
            {
                // {6} is filtro.RetornaNumeros() with a trailing %, for prefix matches on CNPJ,
                // CPF and RG, or the empty string when that value is empty. {7} wraps filtro in %
                // for case-insensitive contains matches on the text columns.
                parametros.Add(!string.IsNullOrEmpty(filtro.RetornaNumeros()) ? filtro.RetornaNumeros() + "%" : "");
                parametros.Add("%" + filtro + "%");



                comandoSql += @" and (ContaPagarReceber.cpr_observacao ilike {7} 
                                    or ContaPagarReceber.cpr_descricao ilike {7} 
                                    or Pessoa.pes_nome ilike {7} 
                                    or PessoaJuridica.pej_nomefantasia ilike {7} 
                                    or PessoaFisica.pef_apelido ilike {7} 
                                    or PessoaJuridica.pej_cnpj ilike {6} 
                                    or PessoaFisica.pef_cpf ilike {6} ";
                // RG is searched only when that value is longer than 6 characters.
                if (!string.IsNullOrEmpty(filtro.RetornaNumeros()) && filtro.RetornaNumeros().Length > 6)
                {
                    comandoSql += " or PessoaFisica.pef_rg ilike {6} ";
                }
                comandoSql += ")";
            }
            else
            {
                comandoSql += " and ContaPagarReceber.loc_id = {1} ";
            }


            // A comma list such as "0,2" becomes in(0,2): each part goes through RetornaNumeros
            // and empty parts are skipped. Without statusParcela, only statuses 0 and 1 are
            // listed.
            if (!string.IsNullOrEmpty(statusParcela))
            {
                string _status = null;
                foreach (string _s in statusParcela.Split(','))
                {
                    if (!string.IsNullOrEmpty(_s))
                        _status += _s.RetornaNumeros() + ",";
                }

                comandoSql += " and Parcela.prc_status in(" + _status.Substring(0, _status.Length - 1) + ")";
            }
            else
            {
                comandoSql += " and Parcela.prc_status in(0,1) ";
            }

            // filtroSinal replaces the date range and is appended as raw SQL after the due date,
            // so it must carry its own operator and value.
            if (!string.IsNullOrEmpty(filtroSinal))
            {
                comandoSql += " and (cast(Parcela.prc_datavencimento as date))" + filtroSinal;
            }
            else
            {
                // The range needs both dates; with either missing, no date filter is added.
                if (dataInicial != null && dataFinal != null)
                {
                    comandoSql += " and cast(Parcela.prc_datavencimento as date) between cast({3} as date) and {4}";
                }

            }
            // Rows are grouped on every plain selected column, so identical joined rows collapse
            // into one.
            comandoSql += @" group by parcela.prc_id, Parcela.cpr_id, ContaGerencial.ctg_id, ContaGerencial.ctg_descricao,ContaGerencial.ctg_descricaoResumida,ContaCorrente.ctc_id,NotaFiscal.ntf_numero,
				      ContaCorrente.ctc_descricao, Pessoa.pes_id, Pessoa.pes_nome, Cliente.cli_codigo, Fornecedor.for_codigo, Parcela.prc_numeroparcela, Parcela.prc_status, Parcela.prc_valor, Parcela.prc_datavencimento,
                      ContaPagarReceber.ntf_id, ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.cpr_numeroparcelas,ContaPagarReceber.cpr_pagarreceber";

            return repository.ComandoSql(comandoSql, parametros);
        }

        public IQueryable<ParcelaDTO> ListarParcelas(long codigoConta)
        {
            RepositoryBase<ParcelaDTO> repository = new RepositoryBase<ParcelaDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();

            parametros.Add(codigoConta);

            // Per installment of the account, valor_quitado sums the linked movements that are not
            // reversed and not linked to a reversal: movements of 30 and 20 give 50, and none
            // gives 0. Reversed installments are left out.
            string comandoSql = @"select Parcela.prc_id, Parcela.prc_numeroparcela, Parcela.prc_datavencimento, Parcela.prc_valor,
                        coalesce(sum(MovimentoContaCorrente.mcc_valor),0) as valor_quitado, 
                        (sum(Parcela.prc_valor)-coalesce(sum(MovimentoContaCorrente.mcc_valor),0)) as saldo  
                        from Parcela
                        left join MovimentoContaCorrente on(Parcela.prc_id = MovimentoContaCorrente.prc_id and MovimentoContaCorrente.mcc_estornado = false and MovimentoContaCorrente.mcc_movimentoestornado is null)
                        where cpr_id = {0} and Parcela.prc_estornado = false
                        group by Parcela.prc_numeroparcela, Parcela.prc_datavencimento, Parcela.prc_valor, Parcela.prc_id";

            return repository.ComandoSql(comandoSql, parametros);
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<MelbeTro.Domain.DTO.PdvSincro.ContaPagarReceberDTO> repository = new RepositoryBase<MelbeTro.Domain.DTO.PdvSincro.ContaPagarReceberDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();

            parametros.Add(codigoEmpresa);

            // Only receivables that are not reversed, from any local of the company;
            // cpr_valorpagarreceber sums every installment of the account, with no prc_estornado
            // filter.
            string comandoSql = @"SELECT ContaPagarReceber.cpr_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaPagarReceber.ctc_id, ContaPagarReceber.ntf_id, 
		                        ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.cpr_numeroparcelas, ContaPagarReceber.cpr_pagarreceber, ContaPagarReceber.cpr_observacao, 
		                        ContaPagarReceber.pes_id, ContaPagarReceber.cpr_periodicidade, ContaPagarReceber.cpr_intervalodias, ContaPagarReceber.cpr_dataprimeiropagamento,
		                        ContaPagarReceber.cpr_descricao, ContaPagarReceber.cpr_datainclusao,
		                        (SELECT coalesce(SUM(Parcela.prc_valor),0) FROM Parcela WHERE Parcela.cpr_id = ContaPagarReceber.cpr_id) as cpr_valorpagarreceber, 
		                        Pessoa.pes_nome 
                                FROM ContaPagarReceber 
                                INNER JOIN Pessoa ON (Pessoa.pes_id = ContaPagarReceber.pes_id) 
                                INNER JOIN Local ON (Local.loc_id = ContaPagarReceber.loc_id AND Local.emp_id = {0})
                                where ContaPagarReceber.cpr_estornado =false and ContaPagarReceber.cpr_pagarreceber = " + ((int)PagarReceber.Receber).ToString();

            // With a sync date, only accounts whose data_sincro is later than it are returned;
            // without one, all of them.
            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                comandoSql += " and ContaPagarReceber.data_sincro > {1}";
            }

            // Paged by pagina and nroRegistros, with "+CPR_ID" as the ordering argument; the
            // pager's total is returned along with the page.
            RetornoHttp<MelbeTro.Domain.DTO.PdvSincro.ContaPagarReceberDTO> dados = repository.ComandoSqlPaginacao(comandoSql, parametros, pagina, nroRegistros, "+CPR_ID");

            return new RetornoSincroDTO()
            {
                dados = dados.dados,
                total = dados.total
            };
        }



        public IQueryable DownloadDados(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataSincro = null)
        {
            RepositoryBase<MelbeTro.Domain.DTO.PdvSincro.ContaPagarReceberDTO> repository = new RepositoryBase<MelbeTro.Domain.DTO.PdvSincro.ContaPagarReceberDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();

            parametros.Add(codigoEmpresa);
            parametros.Add(codigoPessoa);

            // The same selection as the paged overload, restricted to person {1} and returned
            // without paging.
            string comandoSql = @"SELECT ContaPagarReceber.cpr_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaPagarReceber.ctc_id, ContaPagarReceber.ntf_id, 
		                        ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.cpr_numeroparcelas, ContaPagarReceber.cpr_pagarreceber, ContaPagarReceber.cpr_observacao, 
		                        ContaPagarReceber.pes_id, ContaPagarReceber.cpr_periodicidade, ContaPagarReceber.cpr_intervalodias, ContaPagarReceber.cpr_dataprimeiropagamento,
		                        ContaPagarReceber.cpr_descricao, ContaPagarReceber.cpr_datainclusao,
		                        (SELECT coalesce(SUM(Parcela.prc_valor),0) FROM Parcela WHERE Parcela.cpr_id = ContaPagarReceber.cpr_id) as cpr_valorpagarreceber, 
		                        Pessoa.pes_nome 
                                FROM ContaPagarReceber 
                                INNER JOIN Pessoa ON (Pessoa.pes_id = ContaPagarReceber.pes_id) 
                                INNER JOIN Local ON (Local.loc_id = ContaPagarReceber.loc_id AND Local.emp_id = {0})
                                WHERE ContaPagarReceber.pes_id = {1}
                                and ContaPagarReceber.cpr_estornado =false and ContaPagarReceber.cpr_pagarreceber = " + ((int)PagarReceber.Receber).ToString();

            return repository.ComandoSql(comandoSql, parametros);
        }

        public MelbeTro.Domain.DTO.ContaPagarReceberDTO BuscaContaPagarReceber(long codigoContaPagarReceber)
        {
            var context = new MelbeTroContext();

            var repositoryContaPagarReceber = new RepositoryBase<MelbeTro.Domain.DTO.ContaPagarReceberDTO>(context);
            var repositoryParcela = new ParcelaRepository(context);
            var repositorySaldo = new RepositoryBase<Parcela>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoContaPagarReceber);

            // The account row plus the person's name and the optional current-account and
            // management-account descriptions.
            string comandoSqlCPR = @"select ContaPagarReceber.*,Pessoa.pes_nome,ContaCorrente.ctc_descricao, ContaGerencial.ctg_descricao  from ContaPagarReceber 
                                inner join Pessoa on (Pessoa.pes_id = ContaPagarReceber.pes_id)
                                left join ContaCorrente on (ContaPagarReceber.ctc_id = ContaCorrente.ctc_id)
                                left join ContaGerencial on (ContaGerencial.ctg_id = ContaPagarReceber.ctg_id)
                          where ContaPagarReceber.cpr_id = {0}";

            var cpr = repositoryContaPagarReceber.ComandoSql(comandoSqlCPR, parametros).DefaultIfEmpty(null).First();

            // Installments are loaded as entities through a second repository on the same context,
            // reversed ones included.
            cpr.Parcelas = repositoryParcela.Consultar(p => p.cpr_id == codigoContaPagarReceber).ToList();

            return cpr;
        }

        /// <summary>
        /// Reverses an account and all its installments only while none has been paid. Returns
        /// false when the account is missing, has no installments, or still has an unreversed
        /// movement.
        /// </summary>
        public bool EstornarParcelaContaPagarReceber(long codigoContaPagarReceber, bool estornoDevolucao = false)
        {
            var context = new MelbeTroContext();
            var repositoryContaPagarReceber = new ContaPagarReceberRepository(context);
            var repositoryMovimentoContaCorrente = new MovimentoContaCorrenteRepository(context);
            var repositoryParcela = new ParcelaRepository(context);
            bool foiEstornado = false;


            ContaPagarReceber contaPagarReceber = repositoryContaPagarReceber.BuscarPorId(codigoContaPagarReceber);

            if (contaPagarReceber != null)
            {
                List<Parcela> listaParcelas = new List<Parcela>();

                List<MovimentoContaCorrente> listaMovimento = new List<MovimentoContaCorrente>();

                listaParcelas = repositoryParcela.Consultar(pc => pc.cpr_id == codigoContaPagarReceber).ToList();

                if (listaParcelas.Count > 0)
                {
                    // A liquidated or partly paid installment stops the whole reversal with an
                    // exception, before anything is written.
                    if (listaParcelas.Any(pc => pc.prc_status == (int)StatusParcela.Liquidada || pc.prc_status == (int)StatusParcela.PagamentoParcial))
                        throw new Exception("Uma parcela ou mais já foi paga dessa conta, não é possivel estornar");

                    foreach (Parcela item in listaParcelas)
                    {
                        // An installment counts as moved when it has any movement not flagged
                        // reversed.
                        MovimentoContaCorrente movimentoCC = repositoryMovimentoContaCorrente.Buscar(mvc => mvc.prc_id == item.prc_id && mvc.mcc_estornado == false);
                        if (movimentoCC != null)
                            listaMovimento.Add(movimentoCC);

                        // With estornoDevolucao, an installment without a movement is reversed at
                        // once with its own Commit, even when another installment's movement later
                        // keeps the account from being reversed.
                        if (estornoDevolucao && movimentoCC == null)
                        {
                            var parcelaEstornar = repositoryParcela.BuscarPorId(item.prc_id);
                            parcelaEstornar.SetPrc_Estornado(true);
                            repositoryParcela.Editar(parcelaEstornar);
                            repositoryParcela.Commit();
                        }
                    }


                    // Only when no installment has a movement are all installments and then the
                    // account reversed; installments already flagged above are simply set again.
                    if (listaMovimento.Count == 0)
                    {
                        foreach (Parcela p in listaParcelas)
                        {

                            Parcela parcelaEstornar = repositoryParcela.BuscarPorId(p.prc_id);
                            parcelaEstornar.SetPrc_Estornado(true);

                            repositoryParcela.Editar(parcelaEstornar);
                            repositoryParcela.Commit();
                        }

                        contaPagarReceber.cpr_estornado = true;

                        repositoryContaPagarReceber.Editar(contaPagarReceber);
                        repositoryContaPagarReceber.Commit();

                        foiEstornado = true;
                    }
                }
            }

            return foiEstornado;

        }

        public IQueryable<ParcelaRecebidaDTO> ListarRecebidas(long codigoLocal, DateTime? dataPesquisa, int tipoConta, string filtro = null)
        {
            RepositoryBase<ParcelaRecebidaDTO> repository = new RepositoryBase<ParcelaRecebidaDTO>(new MelbeTroContext());
            var parametros = new List<object>();

            parametros.Add(codigoLocal);
            parametros.Add(dataPesquisa);
            parametros.Add(tipoConta);


            string data = DataHelpers.RetornaDataInvertida("");

            // Movements of the local on the date dataPesquisa, compared on the date part only, in
            // direction tipoConta ({2} against mcc_entradasaida). Only movements tied to an
            // installment that are not reversed and not linked to a reversal are listed, with the
            // installment's value and its total paid from F_ValorPagoParcela.
            string comandoSql = @"select movimentocontacorrente.mcc_id, movimentocontacorrente.ctg_id, movimentocontacorrente.mcc_dataHora, 
                            movimentocontacorrente.mcc_valor, movimentocontacorrente.mcc_estornado, movimentocontacorrente.pes_id,
                            movimentocontacorrente.prc_id, parcela.prc_valor, pessoa.pes_nome, contagerencial.ctg_descricaoResumida, movimentocontacorrente.mcc_numerodocumento, parcela.prc_numeroparcela,
                            movimentocontacorrente.mcc_valorjuros, movimentocontacorrente.mcc_valormulta, movimentocontacorrente.mcc_valordesconto, F_ValorPagoParcela(movimentocontacorrente.prc_id) as ValorPagoParcela
                            from movimentocontacorrente
                            left join Parcela on(movimentocontacorrente.prc_id = Parcela.prc_id)
                            left join Pessoa on(pessoa.pes_id = movimentocontacorrente.pes_id)
                            left join contagerencial on(contagerencial.ctg_id = movimentocontacorrente.ctg_id)
                            where loc_id = {0} and mcc_estornado = false and movimentocontacorrente.mcc_movimentoestornado is null and movimentocontacorrente.prc_id > 0
                            and movimentocontacorrente.mcc_entradasaida = {2}
                            and cast(movimentocontacorrente.mcc_dataHora as date) = {1}";

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                // The optional text is matched case-insensitively anywhere in the movement's
                // complement, as {3}.
                comandoSql += " and (movimentocontacorrente.mcc_complemento ilike {3}) ";
            }

            return repository.ComandoSql(comandoSql, parametros);
        }
    }
}
