/*
 * Serves installment data in two ways: SQL queries, and PDF documents built with iTextSharp. Each
 * query assembles raw SQL text whose {n} placeholders take the n-th entry of a parameter list,
 * runs it through a RepositoryBase on a fresh context, and hands back the rows. The print methods
 * load a location, company and address chain, nest iTextSharp tables inside one single-column
 * outer table, and close the document into a MemoryStream whose bytes are returned.
 * EstornarParcelaQuitada writes a mirror movement and then resets the installment status from the
 * movements that still count.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.ClienteCRM;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application service for installments (Parcela) of receivable accounts: queries by person,
    /// period, barcode and bank slip, overdue totals, reversals and PDF receipts and booklets. Most
    /// methods open their own MelbeTroContext; only EditarStatusParcela and EstornaParcela use the
    /// injected _contexto.
    /// </summary>
    public class ParcelaAppService : EntidadeDownloadAppService, IParcelaAppService
    {
        private MelbeTroContext _contexto;
        /// <summary>
        /// Only the BaseFont of this object is ever used. Each Paragraph builds a new Font from it
        /// with its own size and style, so the size and style of this instance never reach the PDF.
        /// </summary>
        private Font arial = FontFactory.GetFont("Arial");
        /// <summary>
        /// Style values passed to iTextSharp Font: 0 is normal and 1 is bold.
        /// </summary>
        int TextoRegular = 0;
        int TextoNegrito = 1;
        /// <summary>
        /// Holds the document being built by the print methods, so one instance must not print two
        /// documents at the same time.
        /// </summary>
        private Document DocumentoPdf;
        /// <summary>
        /// Used only to fetch the logo cell by the location's CNPJ digits in the three print
        /// methods. It is created with a null constructor argument as part of building each
        /// ParcelaAppService.
        /// </summary>
        EmpresaAppService empresaAppService = new EmpresaAppService(null);
        

        /// <summary>
        /// The optional parameter lets the service be built with no arguments at all, in which case
        /// the context is created below.
        /// </summary>
        public ParcelaAppService(MelbeTroContext contexto = null)
        {
            // Without an injected context the service creates its own, so callers that share a
            // transaction must pass theirs.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Deletes the installment rows of the given account id with a raw SQL delete and returns
        /// true whenever no exception is thrown.
        /// </summary>
        public bool ExcluirParcelaNfImportada(long cpr_id)
        {
            // Runs on a new context instead of _contexto, so the delete is executed by a
            // repository of its own and is not tied to work the caller holds on the injected
            // context.
            var repParcela = new RepositoryBase<Parcela>(new MelbeTroContext());
            var parcela = repParcela.BuscarPorId(cpr_id);

            // The id is handed over as the first parameter object, so it fills {0} in the command
            // text.
            List<Object> parammetros = new List<Object>();
            parammetros.Add(cpr_id);
            // The {0} placeholder is bound from the parameter list by position.
            var sql = " delete from Parcela where cpr_id = {0}";

            // No affected-row count is read, so an id that matches no installment also leads to
            // true.
            repParcela.ExecutarSql(sql, parammetros);

            return true;
        }

        /// <summary>
        /// Lists the open receivable installments of one person in a company, skipping reversed
        /// accounts and reversed installments. prc_valorquitadoparcial is the amount paid so far,
        /// from F_ValorPagoParcela.
        /// </summary>
        public IQueryable DownloadDados(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataSincro = null)
        {
            // The repository is typed by the DTO only so that ComandoSql returns ParcelasDTO rows
            // built from the select list. No entity of that type is saved here.
            var contexto = new RepositoryBase<ParcelasDTO>(new MelbeTroContext());
            var parametros = new List<Object>();

            // Placeholders {n} in the SQL take the n-th item of this list, so the order of these
            // Add calls must match the numbers in the query.
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            // The person id is the third entry, so the where clause refers to it as {2}.
            parametros.Add(codigoPessoa);

            // Both the account and the installment must carry a false reversal flag, and
            // cpr_pagarreceber = 1 picks one side of the ledger. No prc_status condition is
            // applied, so an installment of any status passes the filter.
            var sqlBusca = @"select Parcela.*,
                                    F_ValorPagoParcela(Parcela.prc_id) as prc_valorquitadoparcial
                                    from Parcela
                                    inner join ContaPagarReceber on(ContaPagarReceber.cpr_id = Parcela.cpr_id)
                                    inner join Local on(Local.loc_id = ContaPagarReceber.loc_id)
                                    where Local.emp_id = {0} and Local.loc_id = ContaPagarReceber.loc_id and ContaPagarReceber.pes_id = {2}
                                    and ContaPagarReceber.cpr_pagarreceber = 1 and ContaPagarReceber.cpr_estornado = false and parcela.prc_estornado = false";

            // The declared return type is the non-generic IQueryable, so callers see ParcelasDTO
            // rows only after casting the elements.
            return contexto.ComandoSql(sqlBusca, parametros);
        }

        /// <summary>
        /// Paged sync download of every receivable installment of the company that is not reversed,
        /// with the same paid-so-far column.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var valorRecebido = new RepositoryBase<ValorRecebidoParcialParcelaDTO>(new MelbeTroContext());
            var retorno = new RepositoryBase<ParcelasDTO>(new MelbeTroContext());
            var parametros = new List<object>();

            // Only the company id is always present, at {0}. The sync date is added conditionally
            // below.
            parametros.Add(codigoEmpresa);

            // The left join to ContaPagarReceber acts like an inner join, because the where clause
            // tests that table's columns and a missing account would fail those tests. Local is
            // reached through the account, so every row needs a location in the company.
            string sql = @"select Parcela.*,
                                    (select F_ValorPagoParcela(Parcela.prc_id)) as prc_valorquitadoparcial
                                    from Parcela
                                    left join ContaPagarReceber on(ContaPagarReceber.cpr_id = Parcela.cpr_id)
                                    inner join Local on(Local.loc_id = ContaPagarReceber.loc_id)
                                    where Local.emp_id = {0} and ContaPagarReceber.cpr_pagarreceber = 1 and ContaPagarReceber.cpr_estornado = false and parcela.prc_estornado = false ";
            // With a sync date, only rows changed after it are returned. The date is appended
            // second, so it binds to {1}.
            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                // Strictly greater than, so a row whose data_sincro equals the last sync instant
                // is not sent again on the next call.
                sql += " and Parcela.data_sincro > {1}";                
            }

            // "+PRC_ID" pages in ascending installment id, which keeps page boundaries stable
            // between calls.
            var novoRetorno = retorno
                .ComandoSqlPaginacao(sql, parametros, pagina, nroRegistros, "+PRC_ID");

            // The paged result is copied into a new RetornoSincroDTO: dados holds the rows of the
            // requested page, and total holds the count reported by ComandoSqlPaginacao.
            return new RetornoSincroDTO() { dados = novoRetorno.dados, total = novoRetorno.total };
        }

        /// <summary>
        /// Point-of-sale lookup of installments that are not reversed, with valorQuitado as the sum
        /// of their account movements that are neither reversed nor reversal entries.
        /// </summary>
        public IQueryable<ParcelaPdvDTO> ListarParcelas(int codigoEmpresa, string filtro, Boolean pesquisaAvancada = false)
        {
            var contexto = new RepositoryBase<ParcelaPdvDTO>(new MelbeTroContext());
            var parametros = new List<Object>();

            // The company id is {0} in every variant of the query.
            parametros.Add(codigoEmpresa);
            // The raw filter is always bound to {1}, because the barcode comparison appears in
            // both the simple and the advanced branch.
            parametros.Add(filtro);

            // The cancelled status is spliced into the text as an integer literal taken from the
            // enum, not passed as a parameter. The left join to pessoa keeps installments whose
            // account has no person, but the advanced name test cannot match those rows.
            var sqlBusca = @"select contapagarreceber.pes_id, pessoa.pes_nome,
                           contapagarreceber.cpr_id, contapagarreceber.ntf_id, contapagarreceber.cpr_numerodocumento, contapagarreceber.cpr_numeroparcelas,
                           parcela.prc_id, parcela.prc_numeroparcela, parcela.prc_valor, parcela.prc_datavencimento,contapagarreceber.cpr_datainclusao, parcela.prc_codigobarras, parcela.prc_status,
                           (select coalesce(sum(MovimentoContaCorrente.mcc_valor),0)
                                    from MovimentoContaCorrente
                                    where MovimentoContaCorrente.prc_id = Parcela.prc_id and MovimentoContaCorrente.mcc_estornado = false and MovimentoContaCorrente.mcc_movimentoestornado is null) as valorQuitado 
                           from parcela
                           inner join contapagarreceber on (parcela.cpr_id = contapagarreceber.cpr_id)
                           left join pessoa on (contapagarreceber.pes_id = pessoa.pes_id)
                           inner join local on (contapagarreceber.loc_id = local.loc_id)
                           where local.emp_id = {0} and parcela.prc_status <> " + ((int)StatusParcela.Cancelada);

            // A simple search matches the barcode exactly. An advanced search also matches the
            // person's name anywhere (case-insensitive ilike), and the person id when the filter
            // holds digits.
            if (!pesquisaAvancada)
            {
                sqlBusca += " and parcela.prc_codigobarras = {1}";
            }
            else
            {
                // Wrapped in % so ilike matches the text at any position: "silva" becomes
                // "%silva%". It binds to {2}.
                parametros.Add("%" + filtro + "%");
                sqlBusca += " and ((parcela.prc_codigobarras = {1}) or (pessoa.pes_nome ilike {2})";

                // Only the digits of the filter are used as a person id: "cli-42" gives 42. It
                // binds to {3}.
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)))
                {
                    parametros.Add(TextoHelper.RetornaNumeros(filtro));
                    sqlBusca += " or (ContaPagarReceber.pes_id = {3})";
                }
                // Closes the parenthesis opened with the barcode test. The barcode, name and
                // person-id alternatives are combined with or inside it, and the company and
                // status conditions still apply to all of them.
                sqlBusca += ")";
            }

            // The query text and the parameter list grow together, so the number of entries
            // matches the highest placeholder used: two for a simple search, three or four for an
            // advanced one.
            return contexto.ComandoSql(sqlBusca, parametros);
        }

        /// <summary>
        /// Installments of one person on the pay or receive side (contaPagarReceber), ordered by
        /// due date. valorQuitado comes from F_ValorPagoParcela.
        /// </summary>
        public IQueryable<ParcelasPessoaDTO> ListarParcelasPessoa(long pessoaId, int contaPagarReceber, Boolean buscarIndependenteStatus = false)
        {
            var contexto = new RepositoryBase<ParcelasPessoaDTO>(new MelbeTroContext());
            var parametros = new List<Object>();

            // The person id fills {0}. The side selector contaPagarReceber fills {1} and is
            // compared with cpr_pagarreceber.
            parametros.Add(pessoaId);
            parametros.Add(contaPagarReceber);


            // The inner join to pessoa drops installments whose account has no person. The left
            // join to ContaGerencial keeps accounts without a management account, and those rows
            // get a null ctg_descricao.
            var sqlBusca = @"select parcela.cpr_id, ContaPagarReceber.ntf_id, ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.ctg_id,ContaGerencial.ctg_descricao,ContaPagarReceber.cpr_numeroparcelas, parcela.prc_id,parcela.prc_numeroparcela,parcela.prc_valor,
                                    parcela.prc_datavencimento,parcela.prc_codigobarras, parcela.prc_status,ContaPagarReceber.cpr_datainclusao,
                                    F_ValorPagoParcela(Parcela.prc_id) AS valorQuitado, ContaPagarReceber.pes_id, pessoa.pes_nome
                                    from parcela                       
                                    inner join ContaPagarReceber on (Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                    inner join pessoa on (pessoa.pes_id = ContaPagarReceber.pes_id)
                                    left join ContaGerencial on(ContaGerencial.ctg_id = ContaPagarReceber.ctg_id)
                                    where Parcela.prc_estornado = false and ContaPagarReceber.pes_id = {0} and ContaPagarReceber.cpr_pagarreceber = {1}";
            // By default, installments that are reversed or settled in cash are left out.
            // buscarIndependenteStatus keeps them, but reversed installments are still dropped by
            // prc_estornado.
            if (!buscarIndependenteStatus)
            {
                sqlBusca += " and Parcela.prc_status <> " + ((int)StatusParcela.Cancelada) +
                            " and Parcela.prc_status <> " + ((int)StatusParcela.Liquidada) + "";
            }
            // The order by is appended after the optional status filter, so it always ends the
            // statement whichever branch ran.
            sqlBusca += " order by Parcela.prc_datavencimento asc";

            return contexto.ComandoSql(sqlBusca, parametros);
        }

        /// <summary>
        /// Installments of a company due inside a period, ordered by person name and then due date.
        /// Both bounds are compared as whole dates, so they are inclusive: 01/03 to 31/03 takes in
        /// every time on 31/03.
        /// </summary>
        public IQueryable<ParcelasPessoaDTO> ListarParcelasPeriodo(int codigoEmpresa, string filtro, DateTime dataInicial, DateTime dataFinal, int cpr_pagarreceber)
        {
            var contexto = new RepositoryBase<ParcelasPessoaDTO>(new MelbeTroContext());
            var parametros = new List<Object>();

            // Positions: company {0}, start date {1}, end date {2}, side {3}. The filter adds {4}
            // and {5} only when it is not empty.
            parametros.Add(codigoEmpresa);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);
            parametros.Add(cpr_pagarreceber);


            // pessoafisica and pessoajuridica are left-joined, so a person needs a row in at most
            // one of them. Columns from the missing side are null and fail their ilike tests. Both
            // the cancelled and the settled status are excluded in this query.
            var sqlBusca = @"select ContaPagarReceber.pes_id, pessoa.pes_nome, parcela.cpr_id, ContaPagarReceber.ntf_id, ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.ctg_id,ContaGerencial.ctg_descricao,ContaPagarReceber.cpr_numeroparcelas, parcela.prc_id,parcela.prc_numeroparcela,parcela.prc_valor,
                                    parcela.prc_datavencimento,parcela.prc_codigobarras, parcela.prc_status,ContaPagarReceber.cpr_datainclusao,
                                    F_ValorPagoParcela(Parcela.prc_id) AS valorQuitado
                                    from parcela                       
                                    inner join ContaPagarReceber on (Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                    inner join pessoa on (pessoa.pes_id = ContaPagarReceber.pes_id)
                                    inner join local on (contapagarreceber.loc_id = local.loc_id)
                                    left join ContaGerencial on (ContaGerencial.ctg_id = ContaPagarReceber.ctg_id)
                                    left join pessoafisica on(pessoafisica.pes_id = pessoa.pes_id)
                                    left join pessoajuridica on(pessoajuridica.pes_id = pessoa.pes_id)
                                    where local.emp_id = {0} and Parcela.prc_estornado = false and ContaPagarReceber.cpr_pagarreceber = {3}
                                        and cast(Parcela.prc_datavencimento as date) >= {1}
                                        and cast(Parcela.prc_datavencimento as date) <= {2}
                                        and Parcela.prc_status <> " + ((int)StatusParcela.Cancelada) +
                            " and Parcela.prc_status <> " + ((int)StatusParcela.Liquidada) + "";
            // The filter matches the name, nickname or trade name anywhere. Document numbers are
            // also searched, by prefix, once the filter has more than six digits.
            if (!string.IsNullOrEmpty(filtro))
            {
                // This parameter is always added, even as an empty string, so the name pattern
                // keeps position {5}. The digit prefix uses a trailing % only: "123.456.7" gives
                // "1234567%".
                parametros.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + '%' : "");
                // The name pattern uses the filter as typed, punctuation included: "Ana" becomes
                // "%Ana%" and is matched case-insensitively anywhere in the three name columns.
                parametros.Add('%' + filtro + '%');
                // This parenthesis groups the name alternatives, and the document alternatives
                // when they are added, so that they are combined with or and are not mixed with
                // the and conditions already in place.
                sqlBusca += " and (pessoa.pes_nome ilike {5} or pessoafisica.pef_apelido ilike {5} or pessoajuridica.pej_nomefantasia ilike {5} ";
                // Seven or more digits are needed before CPF, CNPJ, state registration or RG are
                // searched. "123456" searches names only, while "1234567" also matches documents
                // that start with those digits.
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) && TextoHelper.RetornaNumeros(filtro).Length > 6)
                {
                    sqlBusca += " or pessoafisica.pef_cpf ilike {4} or pessoajuridica.pej_cnpj ilike {4} or pessoajuridica.pej_inscricaoestadual ilike {4} or pessoafisica.pef_rg ilike {4}";
                }
                // Closes the group opened with the name test, so the company, date, side and
                // status conditions bind every alternative inside it.
                sqlBusca += ")";
            }
            
            // Sorting by name before due date keeps each person's installments together in the
            // list, with the earliest due first.
            sqlBusca += " order by pessoa.pes_nome, Parcela.prc_datavencimento asc";

            return contexto.ComandoSql(sqlBusca, parametros);
        }

        /// <summary>
        /// Overdue installments of a person: open or partly paid, not reversed, and due up to now.
        /// numeroDiasVencida is today minus the due date, so an installment due 10 days ago gives
        /// 10. valorQuitado sums only account movements that are neither reversed nor reversal
        /// entries.
        /// </summary>
        public IQueryable<ParcelasPessoaDTO> ListarParcelasPessoaEmAtrazo(long pessoaId)
        {
            var contexto = new RepositoryBase<ParcelasPessoaDTO>(new MelbeTroContext());
            var parametros = new List<Object>();

            parametros.Add(pessoaId);

            // Overdue is decided by the stored status plus the due date, not by comparing paid and
            // due amounts. The comparison with now() includes the time of day, so an installment
            // due later today is not yet listed. The inner join to ContaGerencial drops accounts
            // with no management account, which the per-person listing keeps.
            var sqlBusca = @"SELECT Parcela.cpr_id, ntf_id, ContaPagarReceber.ctg_id, ctg_descricao, cpr_numerodocumento, cpr_numeroparcelas, prc_id, 
                                ContaPagarReceber.pes_id, pes_nome, prc_numeroparcela, prc_valor,(current_date - prc_datavencimento::date) AS numeroDiasVencida,
                                (select coalesce(sum(MovimentoContaCorrente.mcc_valor),0)
		                        from MovimentoContaCorrente
                                where (MovimentoContaCorrente.prc_id = Parcela.prc_id and Parcela.prc_estornado = false and MovimentoContaCorrente.mcc_estornado = false 
                                and MovimentoContaCorrente.mcc_movimentoestornado is null)) as valorQuitado, 
                                prc_datavencimento, cpr_datainclusao, prc_codigobarras, prc_status, prc_estornado 
                                from Parcela 
                                INNER join ContaPagarReceber on (ContaPagarReceber.cpr_id = Parcela.cpr_id) 
                                INNER JOIN Pessoa ON (Pessoa.pes_id = ContaPagarReceber.pes_id) 
                                inner join ContaGerencial ON (ContaGerencial.ctg_id = ContaPagarReceber.ctg_id) 
                                where prc_status in ( " + (int)StatusParcela.PagamentoParcial + "," + (int)StatusParcela.ParcelaAberta + ") and prc_estornado = false and prc_datavencimento <= now() " +
                                "and ContaPagarReceber.pes_id = {0} order by prc_datavencimento";

            // The person id is the only parameter, used as {0} in the final condition.
            return contexto.ComandoSql(sqlBusca, parametros);
        }

        /// <summary>
        /// Looks up installments by barcode within a company on the given pay or receive side, with
        /// the amount already paid by non-reversed movements.
        /// </summary>
        public IQueryable<ParcelasPessoaDTO> BuscarParcelaPorCodigoBarras(int codigoEmpresa, int contaPagarReceber, string codigoBarras)
        {
            var contexto = new RepositoryBase<ParcelasPessoaDTO>(new MelbeTroContext());
            var parametros = new List<Object>();

            parametros.Add(codigoEmpresa);
            // The barcode is the second entry, so it fills {1}. The side selector is third and
            // fills {2}.
            parametros.Add(codigoBarras);
            parametros.Add(contaPagarReceber);

            // The installment itself is not filtered by status or reversal. A reversed installment
            // still appears, but its valorQuitado is 0, because the subquery also requires
            // prc_estornado = false.
            var sqlBusca = @"select parcela.cpr_id, ContaPagarReceber.ntf_id,ContaPagarReceber.loc_id, ContaPagarReceber.cpr_numerodocumento ,ContaPagarReceber.pes_id,Pessoa.pes_nome,ContaPagarReceber.cpr_numeroparcelas, parcela.prc_id,parcela.prc_numeroparcela,parcela.prc_valor,
                                    parcela.prc_datavencimento,parcela.prc_codigobarras, parcela.prc_status,ContaPagarReceber.cpr_datainclusao,
                                    (select coalesce(sum(MovimentoContaCorrente.mcc_valor),0)
                                    from MovimentoContaCorrente
                                    where (MovimentoContaCorrente.prc_id = Parcela.prc_id and Parcela.prc_estornado = false and MovimentoContaCorrente.mcc_estornado = false and MovimentoContaCorrente.mcc_movimentoestornado is null)) as valorQuitado 
                                    from parcela                       
                                    inner join ContaPagarReceber on (Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                    inner join Local on (Local.loc_id = ContaPagarReceber.loc_id)
                                    inner join Pessoa on (ContaPagarReceber.pes_id = Pessoa.pes_id)
                                    where ContaPagarReceber.cpr_pagarreceber = {2} and Local.emp_id = {0} and Parcela.prc_codigobarras = {1}";

            return contexto.ComandoSql(sqlBusca, parametros);
        }

        /// <summary>
        /// Installments linked to a bank slip and to an invoice, excluding reversed ones. The bank
        /// code keeps only its digits, and the emission date is compared as a date only.
        /// </summary>
        public IQueryable<ParcelaDTO> ListarParcelas(string codigoBanco, string dataEmissao, string filtro = null)
        {
            // The list stays empty unless an emission date is given. That date is then the only
            // bound value, which is why it uses {0}.
            var parametros = new List<Object>();

            // The inner joins to NotaFiscal and Boleto keep only installments that have both an
            // invoice and a bank slip. The person shown is the invoice's person, not the
            // account's.
            string sqlBusca = @" Select Parcela.prc_id, Parcela.bol_id, Parcela.cpr_id, Parcela.prc_numeroparcela, Parcela.prc_datavencimento, Parcela.prc_valor ,
                            NotaFiscal.ntf_numero, Pessoa.pes_id, Pessoa.pes_nome, SerieFiscal.ser_serie, Boleto.ban_id, ContaPagarReceber.cpr_id
                            from Parcela 
                            inner join ContaPagarReceber on(ContaPagarReceber.cpr_id = Parcela.cpr_id)
                            inner join NotaFiscal on(NotaFiscal.ntf_id = ContaPagarReceber.ntf_id)
                            inner join Boleto on(Boleto.bol_id = Parcela.bol_id)
                            inner join Pessoa on(Pessoa.pes_id = NotaFiscal.pes_id)
                            left join SerieFiscal on(SerieFiscal.ser_id = NotaFiscal.ser_id)
                            where Parcela.prc_status <> " + (int)StatusParcela.Cancelada;

            if (!string.IsNullOrEmpty(codigoBanco))
            {
                // The bank code is placed in the text as a quoted literal after it is reduced to
                // its digits, so "0-01" is compared as '001'.
                sqlBusca += " and Boleto.ban_id = '" + TextoHelper.RetornaNumeros(codigoBanco) + "'";
            }
            if (dataEmissao != null)
            {
                parametros.Add(dataEmissao);
                // Both sides are cast to date, so the time of emission is ignored. The string must
                // be in a form the database can cast to a date.
                sqlBusca += " and Cast(NotaFiscal.ntf_dataemissao as date) = cast({0} as date)";
            }   

            return new RepositoryBase<ParcelaDTO>(new MelbeTroContext()).ComandoSql(sqlBusca, parametros);
        }

        /// <summary>
        /// Payments received from one person at one location in a date range. Account movements and
        /// card receipts are merged with UNION, which also drops duplicate rows.
        /// </summary>
        public IQueryable<ParcelaQuitadaDTO> ListarParcelasQuitadas(long pessoaId, long codigoLocal, string dataInicial = null, string dataFinal = null)
        {
            // Convert.ToDateTime(null) gives DateTime.MinValue, so a missing start date opens the
            // range. A missing end date gives a range that ends at MinValue. BETWEEN includes both
            // ends.
            DateTime? inicio =  Convert.ToDateTime(dataInicial);
            DateTime? fim = Convert.ToDateTime(dataFinal);

            var contexto = new RepositoryBase<ParcelaQuitadaDTO>(new MelbeTroContext());
            var parametros = new List<Object>();
            // Positions: location {0}, person {1}, start {2}, end {3}. Both halves of the union
            // reuse the same four values.
            parametros.Add(codigoLocal);
            parametros.Add(pessoaId);
            parametros.Add(inicio);
            parametros.Add(fim);

            // mcc_id carries either a movement id or a card-receipt id, so the two kinds can share
            // a value. prc_valor is taken from f_valorparcela, not from the column. The movement
            // half matches the person on the movement's pes_id, and the card half on the account's
            // pes_id. The outer distinct removes identical rows a second time.
            var sqlBusca = @"select distinct  codigoLancamento as mcc_id, prc_id, prc_numeroparcela, NumeroDocumento, DataInclusao, DataQuitacao, f_valorparcela(prc_id) as prc_valor, valorQuitado as valorQuitado, 
	                        valorJuros, valorMulta, valordescontos 
                            from 
                            (SELECT  MovimentoContaCorrente.mcc_id as codigoLancamento, Parcela.prc_id, Parcela.prc_numeroparcela as prc_numeroparcela, ContaPagarReceber.cpr_numerodocumento as NumeroDocumento,
                            ContaPagarReceber.cpr_numeroparcelas AS NrodeParcelas,
                            ContaPagarReceber.cpr_datainclusao AS DataInclusao,                  
                            MovimentoContaCorrente.mcc_dataHora AS DataQuitacao,
                            Pessoa.pes_nome,
                            Parcela.prc_valor,
                            MovimentoContaCorrente.mcc_valor AS valorQuitado,
                            coalesce(MovimentoContaCorrente.mcc_valorjuros,0)  as valorJuros,
                            coalesce(MovimentoContaCorrente.mcc_valormulta,0) as valorMulta,
                           	coalesce(MovimentoContaCorrente.mcc_valordesconto,0) as valorDescontos
                            FROM MovimentoContaCorrente
                            INNER JOIN Parcela ON (MovimentoContaCorrente.prc_id = Parcela.prc_id)
                            INNER JOIN contapagarreceber ON (contapagarreceber.cpr_id = Parcela.cpr_id)
                            INNER JOIN Pessoa ON (Pessoa.pes_id = MovimentoContaCorrente.pes_id)
                            LEFT JOIN ContaGerencial ON (ContaGerencial.ctg_id = MovimentoContaCorrente.ctg_id)
                            WHERE MovimentoContaCorrente.loc_id = {0} AND Parcela.prc_estornado = false AND MovimentoContaCorrente.pes_id = {1}
                            AND CAST(MovimentoContaCorrente.mcc_dataHora AS DATE) BETWEEN {2} AND {3} 
                            AND MovimentoContaCorrente.mcc_estornado = false and MovimentoContaCorrente.mcc_movimentoestornado is null
                            union 
                            select recebimentocartao.rcc_id as codigoLancamento, Parcela.prc_id, Parcela.prc_numeroparcela as prc_numeroparcela, ContaPagarReceber.cpr_numerodocumento as NumeroDocumento,
                            	ContaPagarReceber.cpr_numeroparcelas AS NrodeParcelas,
                            	ContaPagarReceber.cpr_datainclusao AS DataInclusao,
                                recebimentocartao.rcc_datalancamento AS DataQuitacao,
                            	Pessoa.pes_nome,
                            	Parcela.prc_valor, 
                            	recebimentocartaoparcela.rcp_valor AS valorQuitado,
                            	coalesce(recebimentocartaoparcela.rcp_valorjuros,0) as valorJuros,
                                coalesce(recebimentocartaoparcela.rcp_valormulta,0) as valorMulta,
                            	coalesce(recebimentocartaoparcela.rcp_valordesconto,0) as valorDescontos
                            from recebimentocartaoparcela
                            INNER JOIN recebimentocartao ON (recebimentocartao.rcc_id = recebimentocartaoparcela.rcc_id)
                            INNER JOIN Parcela ON (recebimentocartaoparcela.prc_id = Parcela.prc_id)
                            INNER JOIN contapagarreceber ON (contapagarreceber.cpr_id = Parcela.cpr_id)
                            INNER JOIN Pessoa ON (Pessoa.pes_id = contapagarreceber.pes_id)
                            WHERE recebimentocartao.loc_id = {0} AND Parcela.prc_estornado = false AND contapagarreceber.pes_id = {1} 
                            AND CAST(recebimentocartao.rcc_datalancamento AS DATE) BETWEEN {2} AND {3}  
                            ) as x";

            return contexto.ComandoSql(sqlBusca, parametros);
        }

        /// <summary>
        /// Sets an installment's status and saves it through the injected context. A missing id
        /// fails on SetPrc_Status, and the exception is rethrown.
        /// </summary>
        public void EditarStatusParcela(long codigoParcela, StatusParcela statusParcela)
        {
            try
            {
                // The repository is built on the shared _contexto, which is the first of the two
                // places where the injected context is used.
                var rep = new ParcelaRepository(_contexto);
                var parcela = rep.BuscarPorId(codigoParcela);
                // The status goes through the entity's setter rather than by direct assignment,
                // and is then marked as edited and saved in that same context.
                parcela.SetPrc_Status(statusParcela);
                rep.Editar(parcela);
                rep.Salvar();
            }
            catch (Exception e)
            {
                throw e;

            }
        }

        /// <summary>
        /// Overdue balance of one customer: sum of installment values minus sum paid, for
        /// installments due strictly before dataVencimento (today by default). With no matching
        /// rows, coalesce returns 0. Example: dues of 100 and 50 with 30 paid give 120.
        /// </summary>
        public IQueryable<TotalParcelasEmAtrasoDTO> TotalParcelasEmAtraso(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataVencimento = null)
        {
            // Uses a fresh context, so the total reflects what is already saved in the database,
            // whatever the caller holds in _contexto.
            var contexto = new RepositoryBase<TotalParcelasEmAtrasoDTO>(new MelbeTroContext());
            var parametros = new List<Object>();

            parametros.Add(codigoEmpresa);
            // Positions: company {0}, location {1}, cut-off date {2}, person {3}.
            parametros.Add(codigoLocal);
            // The date must be set before it is added, because it binds to {2}.
            dataVencimento = dataVencimento ?? DateTime.Today;
            parametros.Add(dataVencimento);
            parametros.Add(codigoPessoa);

            // Both sums run over all matching rows before subtracting, so one installment that is
            // overpaid lowers the total of the others. The inner join to Cliente keeps only
            // persons registered as customers. Status is not filtered, so a settled installment
            // adds its value minus what F_ValorPagoParcela reports for it.
            var sqlBusca = @" select coalesce(sum(Parcela.prc_valor) - sum(F_ValorPagoParcela(Parcela.prc_id)),0) as Vlr_ParcelasEmAtraso
                            from Parcela
                            inner join ContaPagarReceber on (Parcela.cpr_id = ContaPagarReceber.cpr_id)
                            inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                            inner join Pessoa on (ContaPagarReceber.pes_id = Pessoa.pes_id) 
                            inner join Cliente on (Pessoa.pes_id = Cliente.pes_id)
                            where Local.emp_id = {0} and ContaPagarReceber.loc_id = {1} and ContaPagarReceber.cpr_estornado = false and Parcela.prc_estornado = false
                            and cast(Parcela.prc_datavencimento as date) < {2} and ContaPagarReceber.pes_id = {3}";

            return contexto.ComandoSql(sqlBusca, parametros);
        }

        /// <summary>
        /// Reverses one account movement. The original is flagged as reversed, and a mirror
        /// movement with the opposite direction is inserted, pointing back to it through
        /// mcc_movimentoestornado. The installment status is then recomputed. Any exception returns
        /// false.
        /// </summary>
        public bool EstornarParcelaQuitada(long mcc_id)
        {
            try
            {
                // The movement and installment repositories use separate contexts, and each
                // commits on its own. The status check at the end queries repositoryMcc after its
                // commit, so it sees the reversal already saved.
                var repositoryMcc = new MovimentoContaCorrenteRepository(new MelbeTroContext());
                var repositoryPrc = new ParcelaRepository(new MelbeTroContext());

                var movimentoContaCorrente = repositoryMcc.BuscarPorId(mcc_id);
                // Holds the reversed amount for the status decision further down. It is set only
                // when the movement exists.
                decimal valorMovimento = 0;

                if (movimentoContaCorrente != null)
                {
                    // Direction 1 becomes 2, and any other direction becomes 1.
                    var entradasaida = (TipoMovimentacaoFinanceira)Enum.Parse(typeof(TipoMovimentacaoFinanceira), "1");
                    if (movimentoContaCorrente.mcc_entradasaida == 1)
                    {
                        entradasaida = (TipoMovimentacaoFinanceira)Enum.Parse(typeof(TipoMovimentacaoFinanceira), "2");
                    }

                    // The mirror copies every field of the original, including value, interest,
                    // fine, discount and links, but uses the current time as its date and the
                    // flipped direction. The final two arguments are false and null.
                    var movimentoContaCorrenteEstorno = new MovimentoContaCorrente(
                        movimentoContaCorrente.ctc_id, movimentoContaCorrente.loc_id, movimentoContaCorrente.ctg_id,
                        movimentoContaCorrente.tpd_id, movimentoContaCorrente.pes_id, movimentoContaCorrente.prc_id,
                        DateTime.Now, movimentoContaCorrente.mcc_valor, movimentoContaCorrente.mcc_valorjuros,
                        movimentoContaCorrente.mcc_valormulta, movimentoContaCorrente.mcc_valordesconto, movimentoContaCorrente.mcc_complemento,
                        entradasaida, movimentoContaCorrente.mcc_conciliado,
                        movimentoContaCorrente.mcc_numerodocumento, movimentoContaCorrente.ntf_id, movimentoContaCorrente.mcc_transferencia,
                        movimentoContaCorrente.nfp_id, movimentoContaCorrente.mcc_quitadoantecipacao, movimentoContaCorrente.his_id,
                        movimentoContaCorrente.pdm_id, movimentoContaCorrente.fpg_id, movimentoContaCorrente.cpg_id, movimentoContaCorrente.orc_id,
                        movimentoContaCorrente.anm_id, movimentoContaCorrente.mcc_movimentoestornado, false, null
                    );
                    // The note is appended to the original complement. A null complement gives
                    // just " (Registro de estorno)", leading space included.
                    movimentoContaCorrenteEstorno.SetMcc_Complemento(movimentoContaCorrente.mcc_complemento + " (Registro de estorno)");

                    // The original is flagged first and the reversal is linked to its id
                    // afterwards. Queries that sum paid values exclude both rows, through
                    // mcc_estornado and mcc_movimentoestornado.
                    movimentoContaCorrente.mcc_estornado = true;
                    repositoryMcc.Editar(movimentoContaCorrente);

                    // The original id is available here because the original was loaded from the
                    // database by mcc_id.
                    movimentoContaCorrenteEstorno.SetMcc_MovimentoEstornado(movimentoContaCorrente.mcc_id);
                    // The mirror is set to not reversed, and it still stays out of paid sums
                    // because its mcc_movimentoestornado is set.
                    movimentoContaCorrenteEstorno.mcc_estornado = false;
                    repositoryMcc.Inserir(movimentoContaCorrenteEstorno);
                    // Keeps mcc_valor alone for the comparison below. mcc_valorjuros,
                    // mcc_valormulta and mcc_valordesconto do not take part.
                    valorMovimento = movimentoContaCorrente.mcc_valor;
                    // Movements are committed before the installment is touched, so a failure in
                    // the installment step still leaves the movement reversed.
                    repositoryMcc.Commit();
                }

                // When the movement is not found, this dereference throws, and the catch turns it
                // into false.
                var parcela = repositoryPrc.BuscarPorId(movimentoContaCorrente.prc_id.Value);
                if (parcela != null)
                {
                    // If the reversed movement covered the whole installment value, or no paid
                    // movement remains, the installment goes back to Aberto; otherwise it is
                    // marked partly paid. Example: 100 due, 100 reversed gives Aberto; 40
                    // reversed with 30 still paid gives Quitado_Parcialmente.
                    var valorPagoRestante = repositoryMcc.Consultar(m => m.prc_id == parcela.prc_id && m.mcc_estornado == false && m.mcc_movimentoestornado == null).ToList().Sum(m => m.mcc_valor);
                    // The equality compares the installment value with the base amount that was
                    // reversed. With a 100 installment and a 100 payment reversed, the status goes
                    // back to open, even if another movement still counts.
                    if (parcela.prc_valor == valorMovimento || valorPagoRestante == 0)
                    {
                        parcela.SetPrc_Status(StatusParcela.ParcelaAberta);
                    }
                    else
                    {
                        parcela.SetPrc_Status(StatusParcela.PagamentoParcial);
                    }

                    repositoryPrc.Editar(parcela);
                    repositoryPrc.Commit();
                }

                return true;
            }
            catch (Exception)
            {
                // Every failure is reported only as false, whether it is a missing movement, a
                // missing installment or a commit error, and no detail reaches the caller.
                return false;
            }
        }

        /// <summary>
        /// Builds a receipt PDF for installments that were paid. hash is Base64 JSON holding a list
        /// of ParcelaRecebidaImpressaoDTO. The first item supplies the location, payment form,
        /// payment condition and operator name for the whole receipt, so an empty list throws here.
        /// </summary>
        public byte[] Imprimir(string hash)
        {
            try
            {
                // faz a decode do hash
                hash = Base64Helper.DecodeFrom64(hash);

                // The JSON must be an array. Every element needs prc_id, and the first one must
                // also carry loc_id, fpg_id, usu_nome and, optionally, cpg_id, because those are
                // read from lista[0] only.
                List<ParcelaRecebidaImpressaoDTO> lista = JsonConvert.DeserializeObject<List<ParcelaRecebidaImpressaoDTO>>(hash);
                // Closing the document also closes this stream by default. The bytes are read with
                // ToArray, which still works on a closed MemoryStream.
                MemoryStream workStream = new MemoryStream();

                // pega a empresa e local da lista
                var reLocal = new LocalRepository(new MelbeTroContext());
                // Each lookup below feeds the next: location, company, street-city link, street,
                // then neighbourhood, city and state. A null at any step throws into the catch,
                // which rethrows.
                var local = reLocal.BuscarPorId(lista[0].loc_id.Value);
                var reEmpresa = new EmpresaRepository(new MelbeTroContext());
                var empresa = reEmpresa.BuscarPorId(local.emp_id);
                var reLog = new LogradouroCidadeRepository(new MelbeTroContext());
                var logradouro = reLog.BuscarPorId(local.lcd_id);
                var reLogra = new LogradouroRepository(new MelbeTroContext());
                var log = reLogra.BuscarPorId(logradouro.log_id);

                var reCep = new CepRepository(new MelbeTroContext());
                var cep = reCep.BuscarPorId(logradouro.cep_id.Value);

                var reaBairro = new BairroRepository(new MelbeTroContext());
                var bairro = reaBairro.BuscarPorId(logradouro.bai_id.Value);
                var reCidade = new CidadeRepository(new MelbeTroContext());
                var cidade = reCidade.BuscarPorId(logradouro.cid_id.Value);
                var reEstado = new EstadoRepository(new MelbeTroContext());
                var estado = reEstado.BuscarPorId(cidade.est_id);

                // busca a forma de pagamento
                var reParcela = new ParcelaRepository(new MelbeTroContext());
                var reFormPagto = new FormaPagamentoRepository(new MelbeTroContext());
                // The payment form of the first item decides, in the loop below, whether each
                // installment's amounts come from card receipts or from account movements.
                var formPagto = reFormPagto.BuscarPorId(lista[0].fpg_id.Value);
                if (lista != null)
                {
                    // monta cabecalho do cupom da modelao
                    PdfPTable tblPrincipalCupom = new PdfPTable(1);  // CRIA CELULA
                    tblPrincipalCupom.DefaultCell.Border = 0;
                    tblPrincipalCupom.HorizontalAlignment = Element.ALIGN_LEFT;
                    tblPrincipalCupom.SpacingBefore = 0;
                    float[] widths = new float[] { 80f };
                    tblPrincipalCupom.SetWidths(widths);
                    // The receipt column is 35 percent of the A4 width and sits at the left.
                    tblPrincipalCupom.WidthPercentage = 35;       // tamanho largura

                    PdfPCell cellTblPrincipalCupom = new PdfPCell();
                    // 5 is the iTextSharp value of Element.ALIGN_MIDDLE, so the content is centred
                    // vertically. The same number is used for the other cells.
                    cellTblPrincipalCupom.VerticalAlignment = 5;
                    cellTblPrincipalCupom.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTblPrincipalCupom.Border = 0;
                    cellTblPrincipalCupom.Padding = 0;

                    // monta cabecalho do cupom da direita
                    PdfPTable tblPrincipalCupom2 = new PdfPTable(1);  // CRIA CELULA
                    tblPrincipalCupom2.DefaultCell.Border = 0;
                    tblPrincipalCupom2.HorizontalAlignment = Element.ALIGN_CENTER;
                    tblPrincipalCupom2.SpacingBefore = 0;
                    float[] widths2 = new float[] { 80f };
                    tblPrincipalCupom2.SetWidths(widths2);
                    tblPrincipalCupom2.WidthPercentage = 35;       // tamanho largura

                    // A single separator object is added after the header, after each installment
                    // block and after each later section.
                    Paragraph paragrafo = new Paragraph("-------------------------------------------------");
                    // The logo is the only content of this inner table, which becomes the top row
                    // of the receipt when the outer table is assembled at the end.
                    var imagemObjeto = empresaAppService.retornaLogoMarca(local.loc_cnpj.Numero);
                    tblPrincipalCupom2.AddCell(imagemObjeto);

                    Paragraph objEmp = new Paragraph(empresa.emp_razaosocial, new Font(arial.BaseFont, 8f, TextoNegrito));
                    // A fixed leading of 6 points with no font-size multiple keeps the company
                    // name lines tight.
                    objEmp.SetLeading(6, 0);
                    string strCnpj = "";
                    // A CNPJ is formatted only when it has exactly 14 digits, and is left blank
                    // otherwise: "12345678000195" becomes "12.345.678/0001-95".
                    strCnpj = local.loc_cnpj.Numero.Length != 14 ? "" : Convert.ToUInt64(local.loc_cnpj.Numero).ToString("00\\.000\\.000\\/0000\\-00");
                    Paragraph objCNPJ = new Paragraph("CNPJ: " + strCnpj, new Font(arial.BaseFont, 7f, TextoNegrito));
                    // The street comes from the street table and the number from the location
                    // record, joined as "Rua: street, Número: n".
                    Paragraph objEnde = new Paragraph("Rua: " + log.log_logradouro + ", Número: " + local.loc_numeroestabelecimento, new Font(arial.BaseFont, 7f, TextoNegrito));
                    Paragraph objBairro = new Paragraph("Bairro: " + bairro.bai_nome + ", Cidade: " + cidade.cid_descricao + "," + estado.est_sigla, new Font(arial.BaseFont, 7f, TextoNegrito));
                    // Punctuation is stripped, then the mask is picked by length. Up to 10 digits
                    // is a landline, "1133334444" giving "(11) 3333-4444"; 11 digits gives "(11)
                    // 93333-4444". Any other character left makes ToUInt64 throw.
                    string strFone = (local.loc_telefone).Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
                    strFone = strFone.Length <= 10 ? Convert.ToUInt64(strFone).ToString("\\(00) 0000\\-0000") : Convert.ToUInt64(strFone).ToString("\\(00) 00000\\-0000");
                    Paragraph objFone = new Paragraph("Fone: " + strFone, new Font(arial.BaseFont, 7f, TextoRegular));

                    objEmp.Alignment = Element.ALIGN_CENTER;
                    objCNPJ.Alignment = Element.ALIGN_CENTER;
                    objEnde.Alignment = Element.ALIGN_CENTER;
                    objBairro.Alignment = Element.ALIGN_CENTER;
                    objFone.Alignment = Element.ALIGN_CENTER;

                    // Fixed section label printed once under the company header, before the first
                    // installment block.
                    Paragraph objSala = new Paragraph("NEGOCIAÇÃO: PARCELAS", new Font(arial.BaseFont, 6f, TextoNegrito));
                    objSala.Alignment = Element.ALIGN_CENTER;

                    cellTblPrincipalCupom.AddElement(objEmp);
                    cellTblPrincipalCupom.AddElement(objCNPJ);
                    cellTblPrincipalCupom.AddElement(objEnde);
                    cellTblPrincipalCupom.AddElement(objBairro);
                    cellTblPrincipalCupom.AddElement(objFone);
                    cellTblPrincipalCupom.AddElement(paragrafo);
                    cellTblPrincipalCupom.AddElement(objSala);

                    // Per-item values (valorTotalParcela, acrescimo, desconto) are overwritten on
                    // every pass. The ...Pagar totals and valorRecebido accumulate over the whole
                    // list.
                    decimal valorTotalParcela = 0;
                    decimal? acrescimo = 0;
                    decimal? desconto = 0;
                    decimal valorRecebido = 0;
                    decimal jurosPagar = 0;
                    decimal acrescimoPagar = 0;
                    decimal descontoPagar = 0;
                    Parcela parcela;
                    MovimentoContaCorrente mcc;
                    long? codigo = null;
                    PdfWriter writer = null;

                    // Each installment adds a block with its document, number, value, interest and
                    // discount, and adds to the running totals.
                    foreach (var item in lista)
                    {
                        // Each installment is reloaded by id from the database. A missing one
                        // leaves parcela null, and the lookup of parcela.cpr_id further down then
                        // fails.
                        parcela = reParcela.BuscarPorId(item.prc_id);

                        // Payment types 3 and 4 read amounts from card receipts, summed over every
                        // card row of the installment. Other types take only the most recent
                        // account movement of the installment.
                        if (formPagto.fpg_tipopagamento == (int)Enum.Parse(typeof(TipoPagamento), "4") ||
                            formPagto.fpg_tipopagamento == (int)Enum.Parse(typeof(TipoPagamento), "3"))
                        {
                            var reRecebimentoCartaoParcela = new RecebimentoCartaoParcelaRepository(new MelbeTroContext());
                            var recebimentoCartaoParcela = reRecebimentoCartaoParcela.Consultar(r => r.prc_id == item.prc_id);
                            // Interest and discount are summed in the same way over the card rows,
                            // so two rows with interest 2 and 3 show 5.
                            valorTotalParcela = recebimentoCartaoParcela.Sum(r => r.rcp_valor);
                            acrescimo = recebimentoCartaoParcela.Sum(r => r.rcp_valorjuros);
                            desconto = recebimentoCartaoParcela.Sum(r => r.rcp_valordesconto);
                        }
                        else
                        {
                            // The id is concatenated into the SQL text. No reversal flag is
                            // tested, so the newest row by mcc_datahora is used whatever its
                            // state.
                            var consultaMcc = "select * from movimentocontacorrente where prc_id =" + item.prc_id + " order by mcc_datahora desc LIMIT  1";
                            var mccs = new RepositoryBase<MovimentoContaCorrente>(new MelbeTroContext());
                            // No movement yields null here, and the next line then throws.
                            mcc = mccs.ComandoSql(consultaMcc).DefaultIfEmpty(null).FirstOrDefault();

                            valorTotalParcela = mcc.mcc_valor;
                            // Interest and discount come straight from the movement and may be
                            // null. A null leaves out that row in the block below.
                            acrescimo = mcc.mcc_valorjuros;
                            desconto = mcc.mcc_valordesconto;
                        }

                        // The document and writer are created once, on the first installment, and
                        // reused for the rest of the list.
                        if (writer == null)
                        {
                            DocumentoPdf = new Document(PageSize.A4);
                            // A 4-point margin on every side of the A4 page.
                            DocumentoPdf.SetMargins(4, 4, 4, 4);
                            DocumentoPdf.AddCreationDate();
                            writer = PdfWriter.GetInstance(DocumentoPdf, workStream);

                            DocumentoPdf.Open();
                        }
                        // fim cabecalho

                        ContaPagarReceber contapagarreceber;

                        // buscar nome da pessoa
                        var repContaPagarReceber = new ContaPagarReceberRepository(new MelbeTroContext());
                        // A new repository and context are created on every pass to load the
                        // account of this installment.
                        contapagarreceber = repContaPagarReceber.BuscarPorId(parcela.cpr_id);

                        // The customer shown on the receipt is the owner of the first
                        // installment's account.
                        if (codigo == null)
                        {
                            codigo = contapagarreceber.pes_id;
                        }

                        // The PARCELA heading is added to the shared body cell on every pass, so
                        // the blocks stack in list order.
                        Paragraph objTipo = new Paragraph("PARCELA", new Font(arial.BaseFont, 8f, TextoNegrito));
                        objTipo.Alignment = Element.ALIGN_CENTER;

                        cellTblPrincipalCupom.AddElement(objTipo);
                        // A two-column table pairs each label, aligned left, with its value,
                        // aligned right, for one installment.
                        PdfPTable tblDocParc = new PdfPTable(2);
                        tblDocParc.DefaultCell.Border = 0;
                        tblDocParc.HorizontalAlignment = Element.ALIGN_LEFT;
                        float[] widths9 = new float[] { 50f, 50f };
                        tblDocParc.SetWidths(widths9);
                        tblDocParc.WidthPercentage = 100;       // tamanho largura

                        PdfPCell cellDoc = new PdfPCell();
                        cellDoc.VerticalAlignment = 5;
                        cellDoc.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellDoc.Border = 0;
                        cellDoc.Padding = 0;

                        Paragraph objDoc = new Paragraph("Documento: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                        objDoc.Alignment = Element.ALIGN_LEFT;
                        cellDoc.AddElement(objDoc);

                        tblDocParc.AddCell(cellDoc);

                        PdfPCell cellnumeroDoc = new PdfPCell();
                        cellnumeroDoc.VerticalAlignment = 5;
                        cellnumeroDoc.HorizontalAlignment = Element.ALIGN_RIGHT;
                        cellnumeroDoc.Border = 0;
                        cellnumeroDoc.Padding = 0;

                        // The document number comes from the installment's account, so
                        // installments of the same account repeat it.
                        Paragraph objNumeroDoc = new Paragraph(contapagarreceber.cpr_numerodocumento,
                                                            new Font(arial.BaseFont, 8f, TextoNegrito));
                        objNumeroDoc.Alignment = Element.ALIGN_RIGHT;

                        cellnumeroDoc.AddElement(objNumeroDoc);

                        tblDocParc.AddCell(cellnumeroDoc);
                        // ---------------------parcelas----------------------------

                        PdfPCell cellParce = new PdfPCell();
                        cellParce.VerticalAlignment = 5;
                        cellParce.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellParce.Border = 0;
                        cellParce.Padding = 0;

                        Paragraph objParce = new Paragraph("Parcela Nº: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                        objParce.Alignment = Element.ALIGN_LEFT;

                        cellParce.AddElement(objParce);

                        tblDocParc.AddCell(cellParce);

                        PdfPCell cellnumeroParce = new PdfPCell();
                        cellnumeroParce.VerticalAlignment = 5;
                        cellnumeroParce.HorizontalAlignment = Element.ALIGN_RIGHT;
                        cellnumeroParce.Border = 0;
                        cellnumeroParce.Padding = 0;
                        int numeroParcela = parcela.prc_numeroparcela;
                        Paragraph objNumeroParce = new Paragraph(numeroParcela.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                        objNumeroParce.Alignment = Element.ALIGN_RIGHT;

                        cellnumeroParce.AddElement(objNumeroParce);

                        tblDocParc.AddCell(cellnumeroParce);

                        // ------valor parcela-------

                        PdfPCell cellParcelaTexto = new PdfPCell();
                        cellParcelaTexto.VerticalAlignment = 5;
                        cellParcelaTexto.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellParcelaTexto.Border = 0;
                        cellParcelaTexto.Padding = 0;

                        Paragraph objparcelaTexto = new Paragraph("Valor Parcela R$: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                        objparcelaTexto.Alignment = Element.ALIGN_LEFT;

                        cellParcelaTexto.AddElement(objparcelaTexto);

                        tblDocParc.AddCell(cellParcelaTexto);

                        PdfPCell cellParcelaValor = new PdfPCell();
                        cellParcelaValor.VerticalAlignment = 5;
                        cellParcelaValor.HorizontalAlignment = Element.ALIGN_RIGHT;
                        cellParcelaValor.Border = 0;
                        cellParcelaValor.Padding = 0;
                        // The value is printed with the current culture's ToString, while the
                        // booklets force the pt-BR format.
                        Paragraph objparcelaValor = new Paragraph(parcela.prc_valor.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                        objparcelaValor.Alignment = Element.ALIGN_RIGHT;

                        cellParcelaValor.AddElement(objparcelaValor);

                        tblDocParc.AddCell(cellParcelaValor);
                        // Shown whenever acrescimo is non-null, even when it is zero.
                        if (acrescimo != null)
                        {
                            PdfPCell cellParcelaJuroTexto = new PdfPCell();
                            cellParcelaJuroTexto.VerticalAlignment = 5;
                            cellParcelaJuroTexto.HorizontalAlignment = Element.ALIGN_LEFT;
                            cellParcelaJuroTexto.Border = 0;
                            cellParcelaJuroTexto.Padding = 0;

                            Paragraph objparcelaJuroTexto = new Paragraph("Valor Juro R$: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                            objparcelaJuroTexto.Alignment = Element.ALIGN_LEFT;

                            cellParcelaJuroTexto.AddElement(objparcelaJuroTexto);

                            tblDocParc.AddCell(cellParcelaJuroTexto);

                            PdfPCell cellParcelaJuroValor = new PdfPCell();
                            cellParcelaJuroValor.VerticalAlignment = 5;
                            cellParcelaJuroValor.HorizontalAlignment = Element.ALIGN_RIGHT;
                            cellParcelaJuroValor.Border = 0;
                            cellParcelaJuroValor.Padding = 0;

                            Paragraph objparcelaJuroValor = new Paragraph(acrescimo.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                            objparcelaJuroValor.Alignment = Element.ALIGN_RIGHT;

                            cellParcelaJuroValor.AddElement(objparcelaJuroValor);

                            tblDocParc.AddCell(cellParcelaJuroValor);
                        }
                        // Same rule as interest: any non-null discount gets a row, zero included.
                        if (desconto != null)
                        {
                            PdfPCell cellparcelaDescontoTex = new PdfPCell();
                            cellparcelaDescontoTex.VerticalAlignment = 5;
                            cellparcelaDescontoTex.HorizontalAlignment = Element.ALIGN_LEFT;
                            cellparcelaDescontoTex.Border = 0;
                            cellparcelaDescontoTex.Padding = 0;

                            Paragraph objparceladesctex = new Paragraph("Valor Desconto R$: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                            objparceladesctex.Alignment = Element.ALIGN_LEFT;

                            cellparcelaDescontoTex.AddElement(objparceladesctex);

                            tblDocParc.AddCell(cellparcelaDescontoTex);

                            PdfPCell cellparcelaDescontoValor = new PdfPCell();
                            cellparcelaDescontoValor.VerticalAlignment = 5;
                            cellparcelaDescontoValor.HorizontalAlignment = Element.ALIGN_RIGHT;
                            cellparcelaDescontoValor.Border = 0;
                            cellparcelaDescontoValor.Padding = 0;
                            Paragraph objParcelaDesVal = new Paragraph(desconto.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                            objParcelaDesVal.Alignment = Element.ALIGN_RIGHT;

                            cellparcelaDescontoValor.AddElement(objParcelaDesVal);

                            tblDocParc.AddCell(cellparcelaDescontoValor);
                        }

                        // valorRecebido and jurosPagar both accumulate the amounts paid. After the
                        // loop, valorRecebido also adds interest and subtracts discount.
                        valorRecebido += valorTotalParcela;
                        // A null interest or discount counts as 0 in the running totals.
                        acrescimoPagar += acrescimo ?? 0;
                        descontoPagar += desconto ?? 0;

                        jurosPagar += valorTotalParcela;

                        // Each installment ends with its table and a separator line in the body
                        // cell.
                        cellTblPrincipalCupom.AddElement(tblDocParc);
                        cellTblPrincipalCupom.AddElement(paragrafo);
                    }

                    // Example: payments of 100 and 50, interest 5 and discount 10 give VLR
                    // PARCELA(S) 150, total 145 and paid 145.
                    valorRecebido += acrescimoPagar - descontoPagar;
                    var reCliente = new PessoaRepository(new MelbeTroContext());
                    Pessoa pessoa = null;

                    if (codigo != null)
                    {
                        // Only the owner of the first installment's account is looked up.
                        // Installments of other customers in the same list are still printed under
                        // this name.
                        pessoa = reCliente.BuscarPorId((long)codigo);
                    }


                    // Both strings stay empty for legal entities, so a company customer prints an
                    // empty document line.
                    string docum = "", cpfImp = "";

                    if (pessoa != null)
                    {
                        if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Fisica)
                        {
                            var rePesFisc = new PessoaFisicaRepository(new MelbeTroContext());
                            // A natural person with no PessoaFisica row leaves dadosPessoaFisica
                            // null, and reading pef_cpf then throws.
                            var dadosPessoaFisica = rePesFisc.Buscar(pf => pf.pes_id == pessoa.pes_id);

                            // A CPF is printed only with exactly 11 digits: "12345678901" becomes
                            // "123.456.789-01".
                            docum = dadosPessoaFisica.pef_cpf.Numero.Length != 11 ? "" : Convert.ToUInt64(dadosPessoaFisica.pef_cpf.Numero).ToString("000\\.000\\.000\\-00");
                            cpfImp = "CPF: " + docum;
                        }
                        else if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Estrangeiro)
                        {
                            // Foreign customers print their foreign id as it is stored, without
                            // any mask.
                            cpfImp = "DOC: " + pessoa.pes_idestrangeiro;
                        }

                        var rePesTel = new PessoaTelefoneRepository(new MelbeTroContext());
                        // Only the phone flagged as principal is printed. A customer without one
                        // gets "Fone: " with nothing after it.
                        var pesTel = rePesTel.Buscar(ptel => ptel.pes_id == pessoa.pes_id && ptel.psc_principal == true);
                        string foneCliente = "";

                        if (pesTel != null)
                        {
                            // The customer phone always uses the 8-digit landline mask, whatever
                            // its length.
                            foneCliente = Convert.ToUInt64(pesTel.psc_numero).ToString("\\(00) 0000\\-0000");
                        }

                        var rePesEnd = new PessoaEnderecoRepository(new MelbeTroContext());
                        // Only the principal address is printed, and the address line is left out
                        // when there is none.
                        var pesEnde = rePesEnd.Buscar(pe => pe.pes_id == pessoa.pes_id && pe.pee_enderecoprincipal == true);
                        Paragraph objEnderevend = null;

                        if (pesEnde != null)
                        {
                            // The street-city and street repositories from the company lookup are
                            // reused here for the customer's address chain.
                            var logCidaVend = reLog.BuscarPorId(pesEnde.lcd_id);
                            var logVend = reLogra.BuscarPorId(logCidaVend.log_id);

                            var baiVend = reaBairro.BuscarPorId((int)logCidaVend.bai_id.Value);
                            string nomeBairro = "";
                            // A missing neighbourhood leaves its name blank instead of failing.
                            if (baiVend != null)
                            {
                                nomeBairro = baiVend.bai_nome;
                            }
                            // Printed as "Endereço: street, number-neighbourhood".
                            objEnderevend = new Paragraph("Endereço: " + logVend.log_logradouro + ", " + pesEnde.pee_numero + "-"+ nomeBairro , new Font(arial.BaseFont, 8f, TextoNegrito));
                        }

                        Paragraph objCliente = new Paragraph("Cliente: " + pessoa.pes_nome, new Font(arial.BaseFont, 8f, TextoNegrito));
                        Paragraph objPessoaDoc = new Paragraph(cpfImp, new Font(arial.BaseFont, 8f, TextoNegrito));
                        Paragraph objPessoVendFone = new Paragraph("Fone: " + foneCliente, new Font(arial.BaseFont, 8f, TextoNegrito));

                        objCliente.Alignment = Element.ALIGN_LEFT;
                        cellTblPrincipalCupom.AddElement(objCliente);
                        if (objPessoaDoc != null)
                        {
                            objPessoaDoc.Alignment = Element.ALIGN_LEFT;
                            cellTblPrincipalCupom.AddElement(objPessoaDoc);
                        }
                        if (objPessoVendFone != null)
                        {
                            objPessoVendFone.Alignment = Element.ALIGN_LEFT;
                            cellTblPrincipalCupom.AddElement(objPessoVendFone);
                        }
                        if (objEnderevend != null)
                        {
                            objEnderevend.Alignment = Element.ALIGN_LEFT;
                            cellTblPrincipalCupom.AddElement(objEnderevend);
                        }
                    }
                    // A separator closes the customer block, whether or not a customer was
                    // printed.
                    cellTblPrincipalCupom.AddElement(paragrafo);
                    // The payment form and condition rows come from the first list item only.
                    if (lista[0].fpg_id.HasValue)
                    {
                        PdfPTable tblDoc = new PdfPTable(2);
                        tblDoc.DefaultCell.Border = 0;
                        tblDoc.HorizontalAlignment = Element.ALIGN_LEFT;
                        tblDoc.SpacingBefore = 0;
                        tblDoc.SpacingAfter = 0;
                        float[] widths10 = new float[] { 50f, 50f };
                        tblDoc.SetWidths(widths10);
                        tblDoc.WidthPercentage = 100;       // tamanho largura

                        PdfPCell cellFormPagto = new PdfPCell();
                        cellFormPagto.VerticalAlignment = 5;
                        cellFormPagto.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellFormPagto.Border = 0;
                        cellFormPagto.Padding = 0;

                        // The condition repository is used only when the first item carries
                        // cpg_id.
                        var reCondPagto = new CondicaoPagamentoRepository(new MelbeTroContext());
                        Paragraph objFormPagtoTex = new Paragraph("Forma de Pagamento: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                        objFormPagtoTex.Alignment = Element.ALIGN_LEFT;

                        cellFormPagto.AddElement(objFormPagtoTex);

                        tblDoc.AddCell(cellFormPagto);

                        PdfPCell cellFormPagtoTip = new PdfPCell();
                        cellFormPagtoTip.VerticalAlignment = 5;
                        cellFormPagtoTip.HorizontalAlignment = Element.ALIGN_RIGHT;
                        cellFormPagtoTip.Border = 0;
                        cellFormPagtoTip.Padding = 0;

                        // formPagto is the form looked up from lista[0].fpg_id before the loop,
                        // the same one that chose how amounts were read.
                        Paragraph objFormPagtoTip = new Paragraph(formPagto.fpg_descricao, new Font(arial.BaseFont, 8f, TextoNegrito));
                        objFormPagtoTip.Alignment = Element.ALIGN_RIGHT;

                        cellFormPagtoTip.AddElement(objFormPagtoTip);

                        tblDoc.AddCell(cellFormPagtoTip);

                        cellTblPrincipalCupom.AddElement(tblDoc);

                        PdfPTable tblDoc2 = new PdfPTable(2);
                        tblDoc2.DefaultCell.Border = 0;
                        tblDoc2.HorizontalAlignment = Element.ALIGN_LEFT;
                        tblDoc2.SpacingBefore = 0;
                        tblDoc2.SpacingAfter = 0;
                        float[] widths11 = new float[] { 50f, 50f };
                        tblDoc2.SetWidths(widths11);
                        tblDoc2.WidthPercentage = 100;       // tamanho largura

                        // The condition rows are added only when the first item has a condition
                        // id. Otherwise tblDoc2 is built but never added.
                        if (lista[0].cpg_id.HasValue)
                        {

                            PdfPCell cellCondPagt = new PdfPCell();
                            cellCondPagt.VerticalAlignment = 5;
                            cellCondPagt.HorizontalAlignment = Element.ALIGN_LEFT;
                            cellCondPagt.Border = 0;
                            cellCondPagt.Padding = 0;

                            var condPagto = reCondPagto.BuscarPorId(lista[0].cpg_id.Value);
                            Paragraph objCondPagtoTex = new Paragraph("Condição de Pagamento: ",
                                new Font(arial.BaseFont, 8f, TextoNegrito));
                            objCondPagtoTex.Alignment = Element.ALIGN_LEFT;

                            cellCondPagt.AddElement(objCondPagtoTex);

                            tblDoc2.AddCell(cellCondPagt);

                            PdfPCell cellCondPagtoTip = new PdfPCell();
                            cellCondPagtoTip.VerticalAlignment = 5;
                            cellCondPagtoTip.HorizontalAlignment = Element.ALIGN_LEFT;
                            cellCondPagtoTip.Border = 0;
                            cellCondPagtoTip.Padding = 0;

                            Paragraph objFormPagtoTip1 = new Paragraph(condPagto.cpg_descricao,
                                new Font(arial.BaseFont, 8f, TextoNegrito));
                            objFormPagtoTip1.Alignment = Element.ALIGN_RIGHT;

                            cellCondPagtoTip.AddElement(objFormPagtoTip1);

                            tblDoc2.AddCell(cellCondPagtoTip);

                            cellTblPrincipalCupom.AddElement(tblDoc2);
                        }
                        // The separator after the payment section is added only when fpg_id is
                        // present.
                        cellTblPrincipalCupom.AddElement(paragrafo);
                    }


                    // The totals table lists the installment sum, optional interest and discount,
                    // the total, the amount paid and, when positive, a remainder.
                    PdfPTable tblDocParcValTotal = new PdfPTable(2);
                    tblDocParcValTotal.DefaultCell.Border = 0;
                    tblDocParcValTotal.HorizontalAlignment = Element.ALIGN_LEFT;
                    tblDocParcValTotal.SpacingBefore = 0;
                    tblDocParcValTotal.SpacingAfter = 0;
                    float[] widths12 = new float[] { 50f, 50f };
                    tblDocParcValTotal.SetWidths(widths12);
                    tblDocParcValTotal.WidthPercentage = 100;       // tamanho largura

                    PdfPCell cellParcelaValorTotalTex = new PdfPCell();
                    cellParcelaValorTotalTex.VerticalAlignment = 5;
                    cellParcelaValorTotalTex.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellParcelaValorTotalTex.Border = 0;
                    cellParcelaValorTotalTex.Padding = 0;

                    Paragraph objParcelaValTotTex = new Paragraph("VLR PARCELA(S) R$: ",
                        new Font(arial.BaseFont, 8f, TextoNegrito));
                    objParcelaValTotTex.Alignment = Element.ALIGN_LEFT;

                    cellParcelaValorTotalTex.AddElement(objParcelaValTotTex);

                    tblDocParcValTotal.AddCell(cellParcelaValorTotalTex);

                    PdfPCell cellParcelaValorTotalValor = new PdfPCell();
                    cellParcelaValorTotalValor.VerticalAlignment = 5;
                    cellParcelaValorTotalValor.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellParcelaValorTotalValor.Border = 0;
                    cellParcelaValorTotalValor.Padding = 0;

                    // Labelled as the installments' value, but it shows jurosPagar, the sum of the
                    // paid amounts before interest and discount.
                    Paragraph objParcelaValTotValor = new Paragraph(jurosPagar.ToString(),
                        new Font(arial.BaseFont, 8f, TextoNegrito));
                    objParcelaValTotValor.Alignment = Element.ALIGN_RIGHT;

                    cellParcelaValorTotalValor.AddElement(objParcelaValTotValor);

                    tblDocParcValTotal.AddCell(cellParcelaValorTotalValor);

                    // The interest total appears only when it is non-zero, unlike the rows in each
                    // block, which test for null.
                    if (acrescimoPagar != 0)
                    {
                        PdfPCell cellParcelaAcrescimoTex = new PdfPCell();
                        cellParcelaAcrescimoTex.VerticalAlignment = 5;
                        cellParcelaAcrescimoTex.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellParcelaAcrescimoTex.Border = 0;
                        cellParcelaAcrescimoTex.Padding = 0;

                        Paragraph objParcelaAcresTex = new Paragraph("Tot. Juros R$: ",
                            new Font(arial.BaseFont, 8f, TextoNegrito));
                        objParcelaAcresTex.Alignment = Element.ALIGN_LEFT;

                        cellParcelaAcrescimoTex.AddElement(objParcelaAcresTex);

                        tblDocParcValTotal.AddCell(cellParcelaAcrescimoTex);

                        PdfPCell cellParcelaAcrescimoValor = new PdfPCell();
                        cellParcelaAcrescimoValor.VerticalAlignment = 5;
                        cellParcelaAcrescimoValor.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellParcelaAcrescimoValor.Border = 0;
                        cellParcelaAcrescimoValor.Padding = 0;

                        Paragraph objParcelaAcresValor = new Paragraph(acrescimoPagar.ToString(),
                            new Font(arial.BaseFont, 8f, TextoNegrito));
                        objParcelaAcresValor.Alignment = Element.ALIGN_RIGHT;

                        cellParcelaAcrescimoValor.AddElement(objParcelaAcresValor);

                        tblDocParcValTotal.AddCell(cellParcelaAcrescimoValor);
                    }

                    // The discount total follows the same non-zero rule as the interest total.
                    if (descontoPagar != 0)
                    {
                        PdfPCell celldescontoTex = new PdfPCell();
                        celldescontoTex.VerticalAlignment = 5;
                        celldescontoTex.HorizontalAlignment = Element.ALIGN_LEFT;
                        celldescontoTex.Border = 0;
                        celldescontoTex.Padding = 0;

                        Paragraph objDescontoTex = new Paragraph("Desconto R$: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                        objDescontoTex.Alignment = Element.ALIGN_LEFT;

                        celldescontoTex.AddElement(objDescontoTex);

                        tblDocParcValTotal.AddCell(celldescontoTex);

                        PdfPCell cellDescontoValor = new PdfPCell();
                        cellDescontoValor.VerticalAlignment = 5;
                        cellDescontoValor.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellDescontoValor.Border = 0;
                        cellDescontoValor.Padding = 0;

                        Paragraph objDescontoValor = new Paragraph(descontoPagar.ToString(),
                            new Font(arial.BaseFont, 8f, TextoNegrito));
                        objDescontoValor.Alignment = Element.ALIGN_RIGHT;

                        cellDescontoValor.AddElement(objDescontoValor);

                        tblDocParcValTotal.AddCell(cellDescontoValor);
                    }

                    PdfPCell cellValorTotal = new PdfPCell();
                    cellValorTotal.VerticalAlignment = 5;
                    cellValorTotal.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellValorTotal.Border = 0;
                    cellValorTotal.Padding = 0;

                    Paragraph objEmpValorTotal = new Paragraph("Valor Total Parcela: R$",
                                new Font(arial.BaseFont, 8f, TextoNegrito));
                    objEmpValorTotal.Alignment = Element.ALIGN_LEFT;

                    cellValorTotal.AddElement(objEmpValorTotal);

                    tblDocParcValTotal.AddCell(cellValorTotal);

                    // Same value as valorRecebido: paid amounts plus interest minus discount.
                    decimal totalPagar = (jurosPagar + acrescimoPagar) - descontoPagar;

                    PdfPCell cellValorTotalParcial2 = new PdfPCell();
                    cellValorTotalParcial2.VerticalAlignment = 5;
                    cellValorTotalParcial2.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellValorTotalParcial2.Border = 0;
                    cellValorTotalParcial2.Padding = 0;

                    Paragraph objEmpValorTotal2 = new Paragraph((totalPagar).ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                    objEmpValorTotal2.Alignment = Element.ALIGN_RIGHT;

                    cellValorTotalParcial2.AddElement(objEmpValorTotal2);


                    tblDocParcValTotal.AddCell(cellValorTotalParcial2);

                    PdfPCell cellValorRecebido = new PdfPCell();
                    cellValorRecebido.VerticalAlignment = 5;
                    cellValorRecebido.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellValorRecebido.Border = 0;
                    cellValorRecebido.Padding = 0;

                    Paragraph objEmpValorTotalRec = new Paragraph("VALOR PAGO R$: ",
                                new Font(arial.BaseFont, 8f, TextoNegrito));
                    objEmpValorTotalRec.Alignment = Element.ALIGN_LEFT;

                    cellValorRecebido.AddElement(objEmpValorTotalRec);

                    tblDocParcValTotal.AddCell(cellValorRecebido);

                    PdfPCell cellValorRecebidoTotal = new PdfPCell();
                    cellValorRecebidoTotal.VerticalAlignment = 5;
                    cellValorRecebidoTotal.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellValorRecebidoTotal.Border = 0;
                    cellValorRecebidoTotal.Padding = 0;

                    // valorRecebido is the paid sum plus interest minus discount, the same figure
                    // as totalPagar above.
                    Paragraph objEmpValorTotalRecTot = new Paragraph(valorRecebido.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                    objEmpValorTotalRecTot.Alignment = Element.ALIGN_RIGHT;

                    cellValorRecebidoTotal.AddElement(objEmpValorTotalRecTot);


                    tblDocParcValTotal.AddCell(cellValorRecebidoTotal);

                    // Equals discount minus interest, and is shown only when positive. With
                    // interest 5 and discount 10 it prints 5.
                    decimal resto = jurosPagar - valorRecebido;
                    if (resto > 0)
                    {
                        PdfPCell cellRestanteTxt = new PdfPCell();
                        cellRestanteTxt.VerticalAlignment = 5;
                        cellRestanteTxt.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellRestanteTxt.Border = 0;
                        cellRestanteTxt.Padding = 0;

                        Paragraph objEmpValorTex = new Paragraph("Valor Restante R$: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                        objEmpValorTex.Alignment = Element.ALIGN_LEFT;

                        cellRestanteTxt.AddElement(objEmpValorTex);

                        tblDocParcValTotal.AddCell(cellRestanteTxt);

                        PdfPCell cellRestanteVal = new PdfPCell();
                        cellRestanteVal.VerticalAlignment = 5;
                        cellRestanteVal.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellRestanteVal.Border = 0;
                        cellRestanteVal.Padding = 0;

                        Paragraph objEmpValorVal = new Paragraph(resto.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                        objEmpValorVal.Alignment = Element.ALIGN_RIGHT;

                        cellRestanteVal.AddElement(objEmpValorVal);

                        tblDocParcValTotal.AddCell(cellRestanteVal);
                    }

                    cellTblPrincipalCupom.AddElement(tblDocParcValTotal);
                    cellTblPrincipalCupom.AddElement(paragrafo);
                    // --------------- Rodape data recebimento-----
                    PdfPTable tblFoot = new PdfPTable(2);
                    tblFoot.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widthsfoot = new float[] { 50f, 50f };
                    tblFoot.SetWidths(widthsfoot);
                    tblFoot.WidthPercentage = 100;

                    PdfPCell cellFootDtHrRec = new PdfPCell();
                    cellFootDtHrRec.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellFootDtHrRec.Border = 0;
                    cellFootDtHrRec.Padding = 0;

                    Paragraph objFootDtHrRec = new Paragraph("Data/Hora: ", new Font(arial.BaseFont, 6f, TextoNegrito));
                    objFootDtHrRec.Alignment = Element.ALIGN_LEFT;

                    cellFootDtHrRec.AddElement(objFootDtHrRec);

                    tblFoot.AddCell(cellFootDtHrRec);

                    // The printed time is when the PDF is built, not when the payment was
                    // recorded.
                    DateTime dtHoraRec = DateTime.Now;

                    PdfPCell cellFootDtHrRecVal = new PdfPCell();
                    cellFootDtHrRecVal.HorizontalAlignment = Element.ALIGN_MIDDLE;
                    cellFootDtHrRecVal.Border = 0;
                    cellFootDtHrRecVal.Padding = 0;

                    // Day first, with a 24-hour clock, using the current culture's date
                    // separators.
                    Paragraph objFootDtHrRecVal = new Paragraph(string.Format("{0:dd/MM/yyyy HH:mm}", dtHoraRec),
                                                  new Font(arial.BaseFont, 6f, TextoNegrito));
                    objFootDtHrRecVal.Alignment = Element.ALIGN_RIGHT;

                    cellFootDtHrRecVal.AddElement(objFootDtHrRecVal);

                    tblFoot.AddCell(cellFootDtHrRecVal);

                    // impressao do usuario que recebeu as parcelas
                    PdfPTable tblFoot2 = new PdfPTable(2);
                    tblFoot2.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widthsfoot2 = new float[] { 50f, 50f };
                    tblFoot2.SetWidths(widthsfoot2);
                    tblFoot2.WidthPercentage = 100;
                    // coluna com a descricao
                    PdfPCell usuarioColuna = new PdfPCell();
                    usuarioColuna.HorizontalAlignment = Element.ALIGN_LEFT;
                    usuarioColuna.Border = 0;
                    usuarioColuna.Padding = 0;

                    Paragraph usuarioDescri = new Paragraph("Operador do Caixa: ", new Font(arial.BaseFont, 6f, TextoNegrito));
                    usuarioDescri.Alignment = Element.ALIGN_LEFT;

                    usuarioColuna.AddElement(usuarioDescri);

                    tblFoot2.AddCell(usuarioColuna);
                    // coluna com o valor
                    PdfPCell colunaValorUsuario = new PdfPCell();
                    colunaValorUsuario.HorizontalAlignment = Element.ALIGN_MIDDLE;
                    colunaValorUsuario.Border = 0;
                    colunaValorUsuario.Padding = 0;

                    // The operator name comes from the first item only.
                    Paragraph objFootDtHrRecValor = new Paragraph(lista[0].usu_nome, new Font(arial.BaseFont, 6f, TextoNegrito));
                    objFootDtHrRecValor.Alignment = Element.ALIGN_RIGHT;

                    colunaValorUsuario.AddElement(objFootDtHrRecValor);

                    tblFoot2.AddCell(colunaValorUsuario);

                    PdfPTable tblFootFinal = new PdfPTable(1);
                    tblFootFinal.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widthsFootFinal = new float[] { 100f };
                    tblFootFinal.SetWidths(widthsFootFinal);
                    tblFootFinal.WidthPercentage = 100;

                    // An empty cell with no border and no padding closes the receipt.
                    PdfPCell cellFootFinal = new PdfPCell();
                    cellFootFinal.HorizontalAlignment = Element.ALIGN_CENTER;
                    cellFootFinal.Border = 0;
                    cellFootFinal.Padding = 0;
                    tblFootFinal.AddCell(cellFootFinal);

                    // Cells are added top to bottom in this order: logo, body, date/time,
                    // operator, blank footer.
                    tblPrincipalCupom.AddCell(tblPrincipalCupom2);
                    tblPrincipalCupom.AddCell(cellTblPrincipalCupom);
                    tblPrincipalCupom.AddCell(tblFoot);
                    tblPrincipalCupom.AddCell(tblFoot2);
                    tblPrincipalCupom.AddCell(tblFootFinal);

                    // The whole receipt is one outer table added once. Close writes it to
                    // workStream before the bytes are read.
                    DocumentoPdf.Add(tblPrincipalCupom);
                    DocumentoPdf.Close();
                    return workStream.ToArray();
                }
                return null;
            }
            catch (Exception e)
            {
                throw e;

            }
        }
        
        /// <summary>
        /// Builds the installment booklet PDF for an invoice sold on credit, with a schedule of due
        /// dates and an optional promissory note. Returns null when the invoice has no receivable
        /// account.
        /// </summary>
        public byte[] ImprimirCarnePagamento(long idNota)
        {
            try
            {
                MemoryStream workStream = new MemoryStream();
                var repNotaFiscal = new NotaFiscalRepository(new MelbeTroContext());
                // The invoice is not checked for null, so an unknown id throws at
                // notaFiscal.ntf_id.
                var notaFiscal = repNotaFiscal.BuscarPorId(idNota);

                var repContaPagarReceber = new ContaPagarReceberRepository(new MelbeTroContext());
                // Buscar returns the invoice's account. When there is none, the address and
                // payment lookups still run, and the method then returns null.
                var contaPagarReceber = repContaPagarReceber.Buscar(cpr => cpr.ntf_id == notaFiscal.ntf_id);


                // pega a empresa e local da lista
                var reLocal = new LocalRepository(new MelbeTroContext());
                // The location of the invoice supplies the company, the address and the logo,
                // through the same lookup chain as the receipt.
                var local = reLocal.BuscarPorId(notaFiscal.loc_id);
                var reEmpresa = new EmpresaRepository(new MelbeTroContext());
                var empresa = reEmpresa.BuscarPorId(local.emp_id);
                var reLog = new LogradouroCidadeRepository(new MelbeTroContext());
                var logradouro = reLog.BuscarPorId(local.lcd_id);
                var reLogra = new LogradouroRepository(new MelbeTroContext());
                var log = reLogra.BuscarPorId(logradouro.log_id);

                var reCep = new CepRepository(new MelbeTroContext());
                var cep = reCep.BuscarPorId(logradouro.cep_id.Value);

                var reaBairro = new BairroRepository(new MelbeTroContext());
                var bairro = reaBairro.BuscarPorId(logradouro.bai_id.Value);
                var reCidade = new CidadeRepository(new MelbeTroContext());
                var cidade = reCidade.BuscarPorId(logradouro.cid_id.Value);
                var reEstado = new EstadoRepository(new MelbeTroContext());
                var estado = reEstado.BuscarPorId(cidade.est_id);

                // busca a forma de pagamento
                var reNotaFormaPagto = new NotaFiscalFormaPgtoRepository(new MelbeTroContext());
                // Every payment line of the invoice is loaded, whatever its payment form.
                var notaFormaPagto = reNotaFormaPagto.Consultar(nfp => nfp.ntf_id == notaFiscal.ntf_id).ToList();

                decimal valor = 0.00M;
                var reFormPagto = new FormaPagamentoRepository(new MelbeTroContext());
                // An invoice without payment lines leaves formPagto null, and printing its
                // description then throws.
                FormaPagamento formPagto = null;
                var reCondPagto = new CondicaoPagamentoRepository(new MelbeTroContext());
                CondicaoPagamento condPagto = null;

                // valor is the sum of every payment line of the invoice. The form and condition
                // shown are those of the last line that has them.
                foreach (var item in notaFormaPagto)
                {
                    valor += item.nfp_valor;

                    formPagto = reFormPagto.BuscarPorId(item.fpg_id);
                    if (item.cpg_id != null)
                    {
                        condPagto = reCondPagto.BuscarPorId(item.cpg_id.Value);
                    }
                }

                if (contaPagarReceber != null)
                {
                    // monta cabecalho do cupom da modelao
                    DocumentoPdf = new Document(PageSize.A4);
                    DocumentoPdf.SetMargins(4, 4, 4, 4);
                    DocumentoPdf.AddCreationDate();
                    PdfWriter writer = PdfWriter.GetInstance(DocumentoPdf, workStream);

                    // The document must be open before content is added, and it stays open until
                    // Close at the end.
                    DocumentoPdf.Open();


                    var repParcela = new ParcelaRepository(new MelbeTroContext());
                    // The installments are used in the order the repository returns them, because
                    // no sort is applied.
                    var parcelas = repParcela.Consultar(prc => prc.cpr_id == contaPagarReceber.cpr_id).ToList();

                    DateTime dataHoje = DateTime.Now;
                    // Labelled "Valor à Receber": the sum of installments due after this exact
                    // moment, time of day included. Installments due earlier today are not
                    // counted.
                    var totalMulta = parcelas.Where(prc => prc.prc_datavencimento > dataHoje).Sum(lp => lp.prc_valor);

                    PdfPTable tblPrincipalCupom = new PdfPTable(1);  // CRIA CELULA
                    tblPrincipalCupom.DefaultCell.Border = 0;
                    tblPrincipalCupom.HorizontalAlignment = Element.ALIGN_LEFT;
                    tblPrincipalCupom.SpacingBefore = 0;
                    float[] widths = new float[] { 80f };
                    tblPrincipalCupom.SetWidths(widths);
                    tblPrincipalCupom.WidthPercentage = 35;       // tamanho largura

                    // Two body cells are used: cellTblPrincipalCupom2 takes the company header and
                    // cellTblPrincipalCupom the customer lines. They sit at different places in
                    // the final layout.
                    PdfPCell cellTblPrincipalCupom = new PdfPCell();
                    cellTblPrincipalCupom.VerticalAlignment = 5;
                    cellTblPrincipalCupom.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTblPrincipalCupom.Border = 0;
                    cellTblPrincipalCupom.Padding = 0;

                    PdfPCell cellTblPrincipalCupom2 = new PdfPCell();
                    cellTblPrincipalCupom2.VerticalAlignment = 5;
                    cellTblPrincipalCupom2.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTblPrincipalCupom2.Border = 0;
                    cellTblPrincipalCupom2.Padding = 0;


                    // monta cabecalho do cupom da direita
                    PdfPTable tblPrincipalCupom2 = new PdfPTable(1);  // CRIA CELULA
                    tblPrincipalCupom2.DefaultCell.Border = 0;
                    tblPrincipalCupom2.HorizontalAlignment = Element.ALIGN_CENTER;
                    tblPrincipalCupom2.SpacingBefore = 0;
                    float[] widths2 = new float[] { 80f };
                    tblPrincipalCupom2.SetWidths(widths2);
                    tblPrincipalCupom2.WidthPercentage = 35;       // tamanho largura

                    Paragraph paragrafo = new Paragraph("-------------------------------------------------");


                    var imagemObjeto = empresaAppService.retornaLogoMarca(local.loc_cnpj.Numero);
                    tblPrincipalCupom2.AddCell(imagemObjeto);

                    Paragraph objEmp = new Paragraph(empresa.emp_razaosocial, new Font(arial.BaseFont, 8f, TextoNegrito));
                    objEmp.SetLeading(6, 0);
                    string strCnpj = "";
                    // The same 14-digit rule as the receipt. Any other length prints "CNPJ:" with
                    // nothing after it.
                    strCnpj = local.loc_cnpj.Numero.Length == 14 ? Convert.ToUInt64(local.loc_cnpj.Numero).ToString("00\\.000\\.000\\/0000\\-00") : "";
                    Paragraph objCNPJ = new Paragraph("CNPJ:" + strCnpj, new Font(arial.BaseFont, 7f, TextoNegrito));
                    Paragraph objEnde = new Paragraph("Rua: " + log.log_logradouro + ", Número: " + local.loc_numeroestabelecimento, new Font(arial.BaseFont, 7f, TextoNegrito));
                    Paragraph objBairro = new Paragraph("Bairro: " + bairro.bai_nome + ", Cidade: " + cidade.cid_descricao + "," + estado.est_sigla, new Font(arial.BaseFont, 7f, TextoNegrito));
                    // Only the digits of the stored phone are used, and it is always shown with
                    // the 8-digit mask.
                    string strFone = Convert.ToUInt64(TextoHelper.RetornaNumeros(local.loc_telefone)).ToString("\\(00) 0000\\-0000");
                    Paragraph objFone = new Paragraph("Fone: " + strFone, new Font(arial.BaseFont, 7f, TextoRegular));

                    objEmp.Alignment = Element.ALIGN_CENTER;
                    objCNPJ.Alignment = Element.ALIGN_CENTER;
                    objEnde.Alignment = Element.ALIGN_CENTER;
                    objBairro.Alignment = Element.ALIGN_CENTER;
                    objFone.Alignment = Element.ALIGN_CENTER;

                    Paragraph objSala = new Paragraph("DEMONSTRATIVO DE VENDA A PRAZO", new Font(arial.BaseFont, 6f, TextoNegrito));
                    objSala.Alignment = Element.ALIGN_CENTER;



                    cellTblPrincipalCupom2.AddElement(objEmp);
                    cellTblPrincipalCupom2.AddElement(objCNPJ);
                    cellTblPrincipalCupom2.AddElement(objEnde);
                    cellTblPrincipalCupom2.AddElement(objBairro);
                    cellTblPrincipalCupom2.AddElement(objFone);
                    cellTblPrincipalCupom2.AddElement(paragrafo);
                    cellTblPrincipalCupom2.AddElement(objSala);

                    var reCliente = new PessoaRepository(new MelbeTroContext());
                    // The customer is the invoice's person, not the account's. A null result skips
                    // the customer lines.
                    Pessoa pessoa = reCliente.BuscarPorId((long)notaFiscal.pes_id);

                    PdfPTable tblDocParc = new PdfPTable(2);
                    tblDocParc.DefaultCell.Border = 0;
                    tblDocParc.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths9 = new float[] { 50f, 50f };
                    tblDocParc.SetWidths(widths9);
                    tblDocParc.WidthPercentage = 100;

                    PdfPCell cellDoc = new PdfPCell();
                    cellDoc.VerticalAlignment = 5;
                    cellDoc.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellDoc.Border = 0;
                    cellDoc.Padding = 0;

                    Paragraph objDoc = new Paragraph("Nº Documento: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objDoc.Alignment = Element.ALIGN_LEFT;
                    cellDoc.AddElement(objDoc);
                    tblDocParc.AddCell(cellDoc);

                    PdfPCell cellnumeroDoc = new PdfPCell();
                    cellnumeroDoc.VerticalAlignment = 5;
                    cellnumeroDoc.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellnumeroDoc.Border = 0;
                    cellnumeroDoc.Padding = 0;

                    Paragraph objNumeroDoc = new Paragraph(contaPagarReceber.cpr_numerodocumento,
                                                        new Font(arial.BaseFont, 8f, TextoNegrito));
                    objNumeroDoc.Alignment = Element.ALIGN_RIGHT;

                    cellnumeroDoc.AddElement(objNumeroDoc);

                    tblDocParc.AddCell(cellnumeroDoc);

                    PdfPTable tblDataHoraEmi = new PdfPTable(2);
                    tblDataHoraEmi.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widthsDataHoraEmi = new float[] { 50f, 50f };
                    tblDataHoraEmi.SetWidths(widthsDataHoraEmi);
                    tblDataHoraEmi.WidthPercentage = 100;

                    PdfPCell cellDataHoraEmiTex = new PdfPCell();
                    cellDataHoraEmiTex.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellDataHoraEmiTex.Border = 0;
                    cellDataHoraEmiTex.Padding = 0;

                    Paragraph objDataHoraEmiTex = new Paragraph("Data/Hora de Emissão: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objDataHoraEmiTex.Alignment = Element.ALIGN_LEFT;

                    cellDataHoraEmiTex.AddElement(objDataHoraEmiTex);

                    tblDataHoraEmi.AddCell(cellDataHoraEmiTex);

                    PdfPCell cellDataHoraEmiDate = new PdfPCell();
                    cellDataHoraEmiDate.HorizontalAlignment = Element.ALIGN_MIDDLE;
                    cellDataHoraEmiDate.Border = 0;
                    cellDataHoraEmiDate.Padding = 0;


                    // dataHoje is also the cut-off used for "Valor à Receber", so the printed time
                    // is the instant that split was made.
                    Paragraph objDataHoraEmiDate = new Paragraph(string.Format("{0:dd/MM/yyyy HH:mm}", dataHoje),
                                                            new Font(arial.BaseFont, 8f, TextoNegrito));
                    objDataHoraEmiDate.Alignment = Element.ALIGN_RIGHT;
                    cellDataHoraEmiDate.AddElement(objDataHoraEmiDate);
                    tblDataHoraEmi.AddCell(cellDataHoraEmiDate);

                    PdfPTable tblValorTotal = new PdfPTable(2);
                    tblValorTotal.DefaultCell.Border = 0;
                    tblValorTotal.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths11 = new float[] { 50f, 50f };
                    tblValorTotal.SetWidths(widths11);
                    tblValorTotal.WidthPercentage = 100;       // tamanho largura

                    PdfPCell cellValortotaltex = new PdfPCell();
                    cellValortotaltex.VerticalAlignment = 5;
                    cellValortotaltex.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellValortotaltex.Border = 0;
                    cellValortotaltex.Padding = 0;

                    Paragraph objValortotaltex = new Paragraph("Valor Total R$: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objValortotaltex.Alignment = Element.ALIGN_LEFT;

                    cellValortotaltex.AddElement(objValortotaltex);

                    tblValorTotal.AddCell(cellValortotaltex);

                    PdfPCell cellValortotalvalor = new PdfPCell();
                    cellValortotalvalor.VerticalAlignment = 5;
                    cellValortotalvalor.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellValortotalvalor.Border = 0;
                    cellValortotalvalor.Padding = 0;

                    // valor sums every payment line of the invoice, so it can differ from the sum
                    // of the installments.
                    Paragraph objValortotalvalor = new Paragraph(valor.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                    objValortotalvalor.Alignment = Element.ALIGN_RIGHT;

                    cellValortotalvalor.AddElement(objValortotalvalor);

                    tblValorTotal.AddCell(cellValortotalvalor);


                    PdfPTable tblValorRecebido = new PdfPTable(2);
                    tblValorRecebido.DefaultCell.Border = 0;
                    tblValorRecebido.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths12 = new float[] { 50f, 50f };
                    tblValorRecebido.SetWidths(widths12);
                    tblValorRecebido.WidthPercentage = 100;       // tamanho largura

                    PdfPCell cellValorRecebidotex = new PdfPCell();
                    cellValorRecebidotex.VerticalAlignment = 5;
                    cellValorRecebidotex.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellValorRecebidotex.Border = 0;
                    cellValorRecebidotex.Padding = 0;

                    Paragraph objValorRecebidotex = new Paragraph("Valor à Receber R$: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objValorRecebidotex.Alignment = Element.ALIGN_LEFT;

                    cellValorRecebidotex.AddElement(objValorRecebidotex);

                    tblValorRecebido.AddCell(cellValorRecebidotex);

                    PdfPCell cellValorReceido = new PdfPCell();
                    cellValorReceido.VerticalAlignment = 5;
                    cellValorReceido.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellValorReceido.Border = 0;
                    cellValorReceido.Padding = 0;

                    // The future-installment sum from the cut-off above, printed under the "Valor
                    // à Receber" label.
                    Paragraph objValorRecebidoValor = new Paragraph((totalMulta).ToString(),
                        new Font(arial.BaseFont, 8f, TextoNegrito));
                    objValorRecebidoValor.Alignment = Element.ALIGN_RIGHT;

                    cellValorReceido.AddElement(objValorRecebidoValor);

                    tblValorRecebido.AddCell(cellValorReceido);


                    PdfPTable tblFormPagto = new PdfPTable(2);
                    tblFormPagto.DefaultCell.Border = 0;
                    tblFormPagto.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths8 = new float[] { 50f, 50f };
                    tblFormPagto.SetWidths(widths8);
                    tblFormPagto.WidthPercentage = 100;       // tamanho largura

                    PdfPCell cellFormPagtoTex = new PdfPCell();
                    cellFormPagtoTex.VerticalAlignment = 5;
                    cellFormPagtoTex.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellFormPagtoTex.Border = 0;
                    cellFormPagtoTex.Padding = 0;

                    Paragraph objFormPagtoTex = new Paragraph("Forma de Pagamento: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objFormPagtoTex.Alignment = Element.ALIGN_LEFT;

                    cellFormPagtoTex.AddElement(objFormPagtoTex);

                    tblFormPagto.AddCell(cellFormPagtoTex);

                    PdfPCell cellFormPagtoTip = new PdfPCell();
                    cellFormPagtoTip.VerticalAlignment = 5;
                    cellFormPagtoTip.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellFormPagtoTip.Border = 0;
                    cellFormPagtoTip.Padding = 0;

                    // The description shown is that of the last payment line's form.
                    Paragraph objFormPagtoTip = new Paragraph(formPagto.fpg_descricao, new Font(arial.BaseFont, 8f, TextoNegrito));
                    objFormPagtoTip.Alignment = Element.ALIGN_RIGHT;

                    cellFormPagtoTip.AddElement(objFormPagtoTip);

                    tblFormPagto.AddCell(cellFormPagtoTip);

                    PdfPTable tblCondPagamento = new PdfPTable(2);
                    tblCondPagamento.DefaultCell.Border = 0;
                    tblCondPagamento.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths10 = new float[] { 50f, 50f };
                    tblCondPagamento.SetWidths(widths10);
                    tblCondPagamento.WidthPercentage = 100;       // tamanho largura

                    // Without a condition, tblCondPagamento has no cells, and it is still added to
                    // the layout.
                    if (condPagto != null)
                    {

                        PdfPCell cellCondPagtoTex = new PdfPCell();
                        cellCondPagtoTex.VerticalAlignment = 5;
                        cellCondPagtoTex.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellCondPagtoTex.Border = 0;
                        cellCondPagtoTex.Padding = 0;

                        Paragraph objCondPagtoTex = new Paragraph("Cond. de Pagamento: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                        objCondPagtoTex.Alignment = Element.ALIGN_LEFT;

                        cellCondPagtoTex.AddElement(objCondPagtoTex);

                        tblCondPagamento.AddCell(cellCondPagtoTex);

                        PdfPCell cellCondPagtoTip = new PdfPCell();
                        cellCondPagtoTip.VerticalAlignment = 5;
                        cellCondPagtoTip.HorizontalAlignment = Element.ALIGN_RIGHT;
                        cellCondPagtoTip.Border = 0;
                        cellCondPagtoTip.Padding = 0;

                        Paragraph objCondPagtoTip = new Paragraph(condPagto.cpg_descricao, new Font(arial.BaseFont, 8f, TextoNegrito));
                        objCondPagtoTip.Alignment = Element.ALIGN_RIGHT;

                        cellCondPagtoTip.AddElement(objCondPagtoTip);

                        tblCondPagamento.AddCell(cellCondPagtoTip);
                    }

                    // Stays empty for legal entities, which then get an empty document line.
                    string cpfImp = "";

                    if (pessoa != null)
                    {
                        if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Fisica)
                        {
                            var rePesFisc = new PessoaFisicaRepository(new MelbeTroContext());
                            var dadosPessoaFisica = rePesFisc.Buscar(pf => pf.pes_id == pessoa.pes_id);

                            // strCnpj is reused to hold the formatted CPF. The header CNPJ
                            // paragraph was already built, so its text does not change.
                            strCnpj = dadosPessoaFisica.pef_cpf.Numero.Length != 11 ? "" : Convert.ToUInt64(dadosPessoaFisica.pef_cpf.Numero).ToString("000\\.000\\.000\\-00");
                            cpfImp = "CPF: " + strCnpj;
                        }
                        else if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Estrangeiro)
                        {
                            cpfImp = "DOC: " + pessoa.pes_idestrangeiro;
                        }

                        Paragraph objCliente = new Paragraph("Cliente: " + pessoa.pes_nome, new Font(arial.BaseFont, 8f, TextoNegrito));
                        Paragraph objPessoaDoc = new Paragraph(cpfImp, new Font(arial.BaseFont, 8f, TextoNegrito));

                        objCliente.Alignment = Element.ALIGN_LEFT;
                        // The customer lines go into cellTblPrincipalCupom, which is placed after
                        // the amounts in the layout.
                        cellTblPrincipalCupom.AddElement(objCliente);
                        if (objPessoaDoc != null)
                        {
                            objPessoaDoc.Alignment = Element.ALIGN_LEFT;
                            cellTblPrincipalCupom.AddElement(objPessoaDoc);
                        }
                    }

                    // Header row of three columns with widths 33, 33 and 34: due date, installment
                    // and value.
                    PdfPTable tblParcelas = new PdfPTable(3);
                    tblParcelas.DefaultCell.Border = 0;
                    tblParcelas.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths13 = new float[] { 33f, 33f, 34f };
                    tblParcelas.SetWidths(widths13);
                    tblParcelas.WidthPercentage = 100;

                    PdfPCell cellTitVencimento = new PdfPCell();
                    cellTitVencimento.VerticalAlignment = 5;
                    cellTitVencimento.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTitVencimento.Border = 0;
                    cellTitVencimento.Padding = 0;

                    Paragraph objTitVencimento = new Paragraph("Vencimento ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objTitVencimento.Alignment = Element.ALIGN_LEFT;
                    cellTitVencimento.AddElement(objTitVencimento);

                    tblParcelas.AddCell(cellTitVencimento);

                    PdfPCell cellTitParcela = new PdfPCell();
                    cellTitParcela.VerticalAlignment = 5;
                    cellTitParcela.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTitParcela.Border = 0;
                    cellTitParcela.Padding = 0;

                    Paragraph objTitParcela = new Paragraph("Parcela ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objTitParcela.Alignment = Element.ALIGN_LEFT;

                    cellTitParcela.AddElement(objTitParcela);

                    tblParcelas.AddCell(cellTitParcela);

                    PdfPCell cellTitValor = new PdfPCell();
                    cellTitValor.VerticalAlignment = 5;
                    cellTitValor.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTitValor.Border = 0;
                    cellTitValor.Padding = 0;

                    Paragraph objTitValor = new Paragraph("Valor ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objTitValor.Alignment = Element.ALIGN_LEFT;
                    cellTitValor.AddElement(objTitValor);

                    tblParcelas.AddCell(cellTitValor);

                    // A separate three-column table holds the data rows, so a separator can be
                    // placed between the header row and the data rows.
                    PdfPTable tblParcelasBl = new PdfPTable(3);
                    tblParcelasBl.DefaultCell.Border = 0;
                    tblParcelasBl.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths14= new float[] { 33f, 33f, 34f };
                    tblParcelasBl.SetWidths(widths14);
                    tblParcelasBl.WidthPercentage = 100;

                    // One row per installment: due date, number over total ("2/5") and value in
                    // pt-BR format ("1.234,56").
                    foreach (var item in parcelas)
                    {
                        PdfPCell cellVenc = new PdfPCell();
                        cellVenc.VerticalAlignment = 5;
                        cellVenc.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellVenc.Border = 0;
                        cellVenc.Padding = 0;

                        // The due date is formatted by DataHelpers.RetornaData.
                        Paragraph objVenc = new Paragraph(DataHelpers.RetornaData(item.prc_datavencimento), new Font(arial.BaseFont, 8f, TextoNegrito));
                        objVenc.Alignment = Element.ALIGN_LEFT;
                        cellVenc.AddElement(objVenc);

                        tblParcelasBl.AddCell(cellVenc);

                        PdfPCell cellParcelas = new PdfPCell();
                        cellParcelas.VerticalAlignment = 5;
                        cellParcelas.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellParcelas.Border = 0;
                        cellParcelas.Padding = 0;

                        Paragraph objParcelas = new Paragraph(item.prc_numeroparcela.ToString() +"/"+ contaPagarReceber.cpr_numeroparcelas.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                        objParcelas.Alignment = Element.ALIGN_LEFT;

                        cellParcelas.AddElement(objParcelas);

                        tblParcelasBl.AddCell(cellParcelas);

                        PdfPCell cellValParc = new PdfPCell();
                        cellValParc.VerticalAlignment = 5;
                        cellValParc.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellValParc.Border = 0;
                        cellValParc.Padding = 0;

                        Paragraph objValParc = new Paragraph(string.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", item.prc_valor), new Font(arial.BaseFont, 8f, TextoNegrito));
                        objValParc.Alignment = Element.ALIGN_LEFT;
                        cellValParc.AddElement(objValParc);

                        tblParcelasBl.AddCell(cellValParc);
                    }

                    var repParametrosEmpresa = new ParametrosEmpresaRepository(new MelbeTroContext());
                    // The company id is written into the SQL text with string.Format rather than
                    // bound as a parameter.
                    var sqlBuscaParEmpre = string.Format("SELECT * FROM ParametrosEmpresa WHERE emp_id = {0}", empresa.emp_id);

                    // DefaultIfEmpty(null).FirstOrDefault() turns an empty result into null
                    // instead of an exception, and null skips the block below.
                    var parametrosEmpresa = repParametrosEmpresa.ComandoSql(sqlBuscaParEmpre).DefaultIfEmpty(null).FirstOrDefault();

                    PdfPTable tblParBody = new PdfPTable(1);  // CRIA CELULA
                    tblParBody.DefaultCell.Border = 0;
                    // The body of the note is justified, and its column is kept at 35 percent,
                    // like the rest of the booklet.
                    tblParBody.HorizontalAlignment = Element.ALIGN_JUSTIFIED;

                    float[] widthsParBody = new float[] { 80f };
                    tblParBody.SetWidths(widthsParBody);
                    tblParBody.WidthPercentage = 35;       // tamanho largura

                    // The signature block prints only when the company has a ParametrosEmpresa
                    // row. The promissory title and text print only when par_descritivopromissoria
                    // is not empty.
                    if (parametrosEmpresa != null)
                    {
                        // Four cells are used for the block: title, promissory text, declaration,
                        // and the recipient name under it.
                        PdfPCell cellpromissoriaCabe = new PdfPCell();
                        cellpromissoriaCabe.VerticalAlignment = 5;
                        cellpromissoriaCabe.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellpromissoriaCabe.Border = 0;
                        cellpromissoriaCabe.Padding = 0;

                        PdfPCell cellpromissoria2 = new PdfPCell();
                        cellpromissoria2.VerticalAlignment = 5;
                        cellpromissoria2.HorizontalAlignment = Element.ALIGN_JUSTIFIED;
                        cellpromissoria2.Border = 0;
                        cellpromissoria2.Padding = 0;

                        PdfPCell cellpromissoriaPad = new PdfPCell();
                        cellpromissoriaPad.VerticalAlignment = 5;
                        cellpromissoriaPad.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellpromissoriaPad.Border = 0;
                        cellpromissoriaPad.Padding = 0;

                        PdfPCell cellpromissoriaDesc = new PdfPCell();
                        cellpromissoriaDesc.VerticalAlignment = 5;
                        cellpromissoriaDesc.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellpromissoriaDesc.Border = 0;
                        cellpromissoriaDesc.Padding = 0;

                        // Both start empty so the branches below can replace them. If the
                        // recipient name yields no pieces, an empty paragraph is printed.
                        Paragraph objCiencia = new Paragraph();
                        Paragraph paragraphbodyProm = new Paragraph();

                        if (!string.IsNullOrEmpty(parametrosEmpresa.par_descritivopromissoria))
                        {
                            Paragraph paragraphNpTit = new Paragraph("NOTA PROMISSÓRIA", new Font(arial.BaseFont, 8f, TextoNegrito));
                            paragraphNpTit.Alignment = Element.ALIGN_CENTER;

                            cellpromissoriaCabe.AddElement(paragraphNpTit);
                            tblParBody.AddCell(cellpromissoriaCabe);

                            Paragraph paragraphDescritivo = new Paragraph();
                            paragraphDescritivo.Alignment = Element.ALIGN_LEFT;

                            // Each piece returned by QuebrarPalavras, read through Value, becomes
                            // its own paragraph in the same cell, in order.
                            foreach (var npText in DataHelpers.QuebrarPalavras(parametrosEmpresa.par_descritivopromissoria))
                            {
                                paragraphDescritivo = new Paragraph(npText.Value, new Font(arial.BaseFont, 8f, TextoNegrito));
                                cellpromissoria2.AddElement(paragraphDescritivo);
                            }

                            tblParBody.AddCell(cellpromissoria2);

                            // The declaration line is the same in both branches. Only the title
                            // and the promissory text depend on par_descritivopromissoria.
                            objCiencia = new Paragraph("DECLARO ESTAR CIENTE", new Font(arial.BaseFont, 8f, TextoNegrito));
                            objCiencia.Alignment = Element.ALIGN_CENTER;

                            // Each pass replaces the paragraph, so only the last piece returned by
                            // QuebrarPalavras for the recipient name is printed under the
                            // signature line.
                            foreach (var npText in DataHelpers.QuebrarPalavras(notaFiscal.ntf_nomedest))
                            {
                                paragraphbodyProm = new Paragraph(npText.Value, new Font(arial.BaseFont, 6f, TextoNegrito));
                            }
                        }
                        else
                        {
                            // Without a promissory text, the block holds only the declaration and
                            // the recipient name.
                            objCiencia = new Paragraph("DECLARO ESTAR CIENTE", new Font(arial.BaseFont, 8f, TextoNegrito));
                            objCiencia.Alignment = Element.ALIGN_CENTER;

                            foreach (var npText in DataHelpers.QuebrarPalavras(notaFiscal.ntf_nomedest))
                            {
                                paragraphbodyProm = new Paragraph(npText.Value, new Font(arial.BaseFont, 6f, TextoNegrito));
                            }
                        }

                        // The same fixed 15-point empty cell is added above and below the "DECLARO
                        // ESTAR CIENTE" line as spacing.
                        PdfPCell celulapad = new PdfPCell();
                        celulapad.Border = 0;
                        celulapad.FixedHeight = 15;

                        // The alignment applies to whichever paragraph the last loop left, the
                        // empty one included.
                        paragraphbodyProm.Alignment = Element.ALIGN_CENTER;

                        cellpromissoriaPad.AddElement(objCiencia);
                        tblParBody.AddCell(celulapad);
                        tblParBody.AddCell(cellpromissoriaPad);
                        tblParBody.AddCell(celulapad);
                        cellpromissoriaDesc.AddElement(paragraphbodyProm);

                        // The recipient name is the last row of the signature block.
                        tblParBody.AddCell(cellpromissoriaDesc);
                    }

                    // The order of these AddCell calls is the printed order; the customer cell
                    // sits between the amounts and the payment form.
                    tblPrincipalCupom.AddCell(tblPrincipalCupom2);
                    tblPrincipalCupom.AddCell(cellTblPrincipalCupom2);
                    tblPrincipalCupom.AddCell(tblDocParc);
                    tblPrincipalCupom.AddCell(tblDataHoraEmi);
                    tblPrincipalCupom.AddCell(tblValorTotal);
                    tblPrincipalCupom.AddCell(tblValorRecebido);
                    tblPrincipalCupom.AddCell(cellTblPrincipalCupom);
                    tblPrincipalCupom.AddCell(tblFormPagto);
                    tblPrincipalCupom.AddCell(tblCondPagamento);
                    tblPrincipalCupom.AddCell(tblParcelas);
                    // The same separator is placed between the header row and the data rows, and
                    // again before the signature block.
                    tblPrincipalCupom.AddCell(paragrafo);
                    tblPrincipalCupom.AddCell(tblParcelasBl);
                    tblPrincipalCupom.AddCell(paragrafo);
                    tblPrincipalCupom.AddCell(tblParBody);

                    DocumentoPdf.Add(tblPrincipalCupom);

                    // Close writes the outer table into workStream, and only then are the bytes
                    // read.
                    DocumentoPdf.Close();
                    return workStream.ToArray();
                }
                else
                {
                    // Without an account for the invoice, no document is built and the caller
                    // receives null.
                    return null;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same booklet as ImprimirCarnePagamento, with a Code 128 barcode and its digits under
        /// each installment and no promissory note. Columns are in the order number, due date,
        /// value.
        /// </summary>
        public byte[] PrintCarnePagamento(long idNota)
        {
            try
            {
                MemoryStream workStream = new MemoryStream();
                var repNotaFiscal = new NotaFiscalRepository(new MelbeTroContext());
                // An unknown invoice id throws at notaFiscal.ntf_id, the same as in the promissory
                // booklet.
                var notaFiscal = repNotaFiscal.BuscarPorId(idNota);

                var repContaPagarReceber = new ContaPagarReceberRepository(new MelbeTroContext());
                var contaPagarReceber = repContaPagarReceber.Buscar(cpr => cpr.ntf_id == notaFiscal.ntf_id);


                // pega a empresa e local da lista
                var reLocal = new LocalRepository(new MelbeTroContext());
                // The same lookup chain as ImprimirCarnePagamento, from location to state.
                var local = reLocal.BuscarPorId(notaFiscal.loc_id);
                var reEmpresa = new EmpresaRepository(new MelbeTroContext());
                var empresa = reEmpresa.BuscarPorId(local.emp_id);
                var reLog = new LogradouroCidadeRepository(new MelbeTroContext());
                var logradouro = reLog.BuscarPorId(local.lcd_id);
                var reLogra = new LogradouroRepository(new MelbeTroContext());
                var log = reLogra.BuscarPorId(logradouro.log_id);

                var reCep = new CepRepository(new MelbeTroContext());
                var cep = reCep.BuscarPorId(logradouro.cep_id.Value);

                var reaBairro = new BairroRepository(new MelbeTroContext());
                var bairro = reaBairro.BuscarPorId(logradouro.bai_id.Value);
                var reCidade = new CidadeRepository(new MelbeTroContext());
                var cidade = reCidade.BuscarPorId(logradouro.cid_id.Value);
                var reEstado = new EstadoRepository(new MelbeTroContext());
                var estado = reEstado.BuscarPorId(cidade.est_id);

                // busca a forma de pagamento
                var reNotaFormaPagto = new NotaFiscalFormaPgtoRepository(new MelbeTroContext());
                var notaFormaPagto = reNotaFormaPagto.Consultar(nfp => nfp.ntf_id == notaFiscal.ntf_id).ToList();

                decimal valor = 0.00M;
                var reFormPagto = new FormaPagamentoRepository(new MelbeTroContext());
                FormaPagamento formPagto = null;
                var reCondPagto = new CondicaoPagamentoRepository(new MelbeTroContext());
                CondicaoPagamento condPagto = null;

                // valor sums every payment line of the invoice. The form and condition shown come
                // from the last line that has them.
                foreach (var item in notaFormaPagto)
                {
                    valor += item.nfp_valor;

                    formPagto = reFormPagto.BuscarPorId(item.fpg_id);
                    if (item.cpg_id != null)
                    {
                        condPagto = reCondPagto.BuscarPorId(item.cpg_id.Value);
                    }
                }

                if (contaPagarReceber != null)
                {
                    // monta cabecalho do cupom da modelao
                    DocumentoPdf = new Document(PageSize.A4);
                    DocumentoPdf.SetMargins(4, 4, 4, 4);
                    DocumentoPdf.AddCreationDate();
                    // writer is kept in a local because every barcode in the loop below is drawn
                    // through it.
                    PdfWriter writer = PdfWriter.GetInstance(DocumentoPdf, workStream);

                    DocumentoPdf.Open();

                    var repParcela = new ParcelaRepository(new MelbeTroContext());
                    // The installments are used in repository order, without sorting.
                    var parcelas = repParcela.Consultar(prc => prc.cpr_id == contaPagarReceber.cpr_id).ToList();

                    DateTime dataHoje = DateTime.Now;
                    // The sum of installments due after this exact moment, printed as "Valor à
                    // Receber".
                    var totalMulta = parcelas.Where(prc => prc.prc_datavencimento > dataHoje).Sum(lp => lp.prc_valor);

                    PdfPTable tblPrincipalCupom = new PdfPTable(1);  // CRIA CELULA
                    tblPrincipalCupom.DefaultCell.Border = 0;
                    tblPrincipalCupom.HorizontalAlignment = Element.ALIGN_LEFT;
                    tblPrincipalCupom.SpacingBefore = 0;
                    float[] widths = new float[] { 80f };
                    tblPrincipalCupom.SetWidths(widths);
                    tblPrincipalCupom.WidthPercentage = 35;       // tamanho largura

                    PdfPCell cellTblPrincipalCupom = new PdfPCell();
                    cellTblPrincipalCupom.VerticalAlignment = 5;
                    cellTblPrincipalCupom.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTblPrincipalCupom.Border = 0;
                    cellTblPrincipalCupom.Padding = 0;

                    PdfPCell cellTblPrincipalCupom2 = new PdfPCell();
                    cellTblPrincipalCupom2.VerticalAlignment = 5;
                    cellTblPrincipalCupom2.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTblPrincipalCupom2.Border = 0;
                    cellTblPrincipalCupom2.Padding = 0;


                    // monta cabecalho do cupom da direita
                    PdfPTable tblPrincipalCupom2 = new PdfPTable(1);  // CRIA CELULA
                    tblPrincipalCupom2.DefaultCell.Border = 0;
                    tblPrincipalCupom2.HorizontalAlignment = Element.ALIGN_CENTER;
                    tblPrincipalCupom2.SpacingBefore = 0;
                    float[] widths2 = new float[] { 80f };
                    tblPrincipalCupom2.SetWidths(widths2);
                    tblPrincipalCupom2.WidthPercentage = 35;       // tamanho largura

                    Paragraph paragrafo = new Paragraph("-------------------------------------------------");


                    // The logo is fetched by the location's CNPJ digits and fills the top row.
                    var imagemObjeto = empresaAppService.retornaLogoMarca(local.loc_cnpj.Numero);
                    tblPrincipalCupom2.AddCell(imagemObjeto);

                    Paragraph objEmp = new Paragraph(empresa.emp_razaosocial, new Font(arial.BaseFont, 8f, TextoNegrito));
                    objEmp.SetLeading(6, 0);
                    string strCnpj = "";
                    strCnpj = local.loc_cnpj.Numero.Length == 14 ? Convert.ToUInt64(local.loc_cnpj.Numero).ToString("00\\.000\\.000\\/0000\\-00") : "";
                    Paragraph objCNPJ = new Paragraph("CNPJ:" + strCnpj, new Font(arial.BaseFont, 7f, TextoNegrito));
                    Paragraph objEnde = new Paragraph("Rua: " + log.log_logradouro + ", Número: " + local.loc_numeroestabelecimento, new Font(arial.BaseFont, 7f, TextoNegrito));
                    Paragraph objBairro = new Paragraph("Bairro: " + bairro.bai_nome + ", Cidade: " + cidade.cid_descricao + "," + estado.est_sigla, new Font(arial.BaseFont, 7f, TextoNegrito));
                    // Only the digits of the phone are kept, and the 8-digit mask is always used,
                    // as in the other booklet.
                    string strFone = Convert.ToUInt64(TextoHelper.RetornaNumeros(local.loc_telefone)).ToString("\\(00) 0000\\-0000");
                    Paragraph objFone = new Paragraph("Fone: " + strFone, new Font(arial.BaseFont, 7f, TextoRegular));

                    objEmp.Alignment = Element.ALIGN_CENTER;
                    objCNPJ.Alignment = Element.ALIGN_CENTER;
                    objEnde.Alignment = Element.ALIGN_CENTER;
                    objBairro.Alignment = Element.ALIGN_CENTER;
                    objFone.Alignment = Element.ALIGN_CENTER;

                    Paragraph objSala = new Paragraph("DEMONSTRATIVO DE VENDA A PRAZO", new Font(arial.BaseFont, 6f, TextoNegrito));
                    objSala.Alignment = Element.ALIGN_CENTER;

                    cellTblPrincipalCupom2.AddElement(objEmp);
                    cellTblPrincipalCupom2.AddElement(objCNPJ);
                    cellTblPrincipalCupom2.AddElement(objEnde);
                    cellTblPrincipalCupom2.AddElement(objBairro);
                    cellTblPrincipalCupom2.AddElement(objFone);
                    cellTblPrincipalCupom2.AddElement(paragrafo);
                    cellTblPrincipalCupom2.AddElement(objSala);

                    var reCliente = new PessoaRepository(new MelbeTroContext());
                    // The customer is the invoice's person.
                    Pessoa pessoa = reCliente.BuscarPorId((long)notaFiscal.pes_id);

                    PdfPTable tblDocParc = new PdfPTable(2);
                    tblDocParc.DefaultCell.Border = 0;
                    tblDocParc.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths9 = new float[] { 50f, 50f };
                    tblDocParc.SetWidths(widths9);
                    tblDocParc.WidthPercentage = 100;

                    PdfPCell cellDoc = new PdfPCell();
                    cellDoc.VerticalAlignment = 5;
                    cellDoc.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellDoc.Border = 0;
                    cellDoc.Padding = 0;

                    Paragraph objDoc = new Paragraph("Nº Documento: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objDoc.Alignment = Element.ALIGN_LEFT;
                    cellDoc.AddElement(objDoc);
                    tblDocParc.AddCell(cellDoc);

                    PdfPCell cellnumeroDoc = new PdfPCell();
                    cellnumeroDoc.VerticalAlignment = 5;
                    cellnumeroDoc.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellnumeroDoc.Border = 0;
                    cellnumeroDoc.Padding = 0;

                    Paragraph objNumeroDoc = new Paragraph(contaPagarReceber.cpr_numerodocumento,
                                                        new Font(arial.BaseFont, 8f, TextoNegrito));
                    objNumeroDoc.Alignment = Element.ALIGN_RIGHT;

                    cellnumeroDoc.AddElement(objNumeroDoc);

                    tblDocParc.AddCell(cellnumeroDoc);

                    PdfPTable tblDataHoraEmi = new PdfPTable(2);
                    tblDataHoraEmi.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widthsDataHoraEmi = new float[] { 50f, 50f };
                    tblDataHoraEmi.SetWidths(widthsDataHoraEmi);
                    tblDataHoraEmi.WidthPercentage = 100;       // tamanho largura

                    PdfPCell cellDataHoraEmiTex = new PdfPCell();
                    cellDataHoraEmiTex.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellDataHoraEmiTex.Border = 0;
                    cellDataHoraEmiTex.Padding = 0;

                    Paragraph objDataHoraEmiTex = new Paragraph("Data/Hora de Emissão: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objDataHoraEmiTex.Alignment = Element.ALIGN_LEFT;

                    cellDataHoraEmiTex.AddElement(objDataHoraEmiTex);

                    tblDataHoraEmi.AddCell(cellDataHoraEmiTex);

                    PdfPCell cellDataHoraEmiDate = new PdfPCell();
                    cellDataHoraEmiDate.HorizontalAlignment = Element.ALIGN_MIDDLE;
                    cellDataHoraEmiDate.Border = 0;
                    cellDataHoraEmiDate.Padding = 0;


                    Paragraph objDataHoraEmiDate = new Paragraph(string.Format("{0:dd/MM/yyyy HH:mm}", dataHoje),
                                                            new Font(arial.BaseFont, 8f, TextoNegrito));
                    objDataHoraEmiDate.Alignment = Element.ALIGN_RIGHT;
                    cellDataHoraEmiDate.AddElement(objDataHoraEmiDate);
                    tblDataHoraEmi.AddCell(cellDataHoraEmiDate);

                    PdfPTable tblValorTotal = new PdfPTable(2);
                    tblValorTotal.DefaultCell.Border = 0;
                    tblValorTotal.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths11 = new float[] { 50f, 50f };
                    tblValorTotal.SetWidths(widths11);
                    tblValorTotal.WidthPercentage = 100;       // tamanho largura

                    PdfPCell cellValortotaltex = new PdfPCell();
                    cellValortotaltex.VerticalAlignment = 5;
                    cellValortotaltex.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellValortotaltex.Border = 0;
                    cellValortotaltex.Padding = 0;

                    Paragraph objValortotaltex = new Paragraph("Valor Total R$: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objValortotaltex.Alignment = Element.ALIGN_LEFT;

                    cellValortotaltex.AddElement(objValortotaltex);

                    tblValorTotal.AddCell(cellValortotaltex);

                    PdfPCell cellValortotalvalor = new PdfPCell();
                    cellValortotalvalor.VerticalAlignment = 5;
                    cellValortotalvalor.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellValortotalvalor.Border = 0;
                    cellValortotalvalor.Padding = 0;

                    Paragraph objValortotalvalor = new Paragraph(valor.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                    objValortotalvalor.Alignment = Element.ALIGN_RIGHT;

                    cellValortotalvalor.AddElement(objValortotalvalor);

                    tblValorTotal.AddCell(cellValortotalvalor);


                    PdfPTable tblValorRecebido = new PdfPTable(2);
                    tblValorRecebido.DefaultCell.Border = 0;
                    tblValorRecebido.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths12 = new float[] { 50f, 50f };
                    tblValorRecebido.SetWidths(widths12);
                    tblValorRecebido.WidthPercentage = 100;       // tamanho largura

                    PdfPCell cellValorRecebidotex = new PdfPCell();
                    cellValorRecebidotex.VerticalAlignment = 5;
                    cellValorRecebidotex.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellValorRecebidotex.Border = 0;
                    cellValorRecebidotex.Padding = 0;

                    Paragraph objValorRecebidotex = new Paragraph("Valor à Receber R$: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objValorRecebidotex.Alignment = Element.ALIGN_LEFT;

                    cellValorRecebidotex.AddElement(objValorRecebidotex);

                    tblValorRecebido.AddCell(cellValorRecebidotex);

                    PdfPCell cellValorReceido = new PdfPCell();
                    cellValorReceido.VerticalAlignment = 5;
                    cellValorReceido.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellValorReceido.Border = 0;
                    cellValorReceido.Padding = 0;

                    Paragraph objValorRecebidoValor = new Paragraph((totalMulta).ToString(),
                        new Font(arial.BaseFont, 8f, TextoNegrito));
                    objValorRecebidoValor.Alignment = Element.ALIGN_RIGHT;

                    cellValorReceido.AddElement(objValorRecebidoValor);

                    tblValorRecebido.AddCell(cellValorReceido);


                    PdfPTable tblFormPagto = new PdfPTable(2);
                    tblFormPagto.DefaultCell.Border = 0;
                    tblFormPagto.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths8 = new float[] { 50f, 50f };
                    tblFormPagto.SetWidths(widths8);
                    tblFormPagto.WidthPercentage = 100;       // tamanho largura

                    PdfPCell cellFormPagtoTex = new PdfPCell();
                    cellFormPagtoTex.VerticalAlignment = 5;
                    cellFormPagtoTex.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellFormPagtoTex.Border = 0;
                    cellFormPagtoTex.Padding = 0;

                    Paragraph objFormPagtoTex = new Paragraph("Forma de Pagamento: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objFormPagtoTex.Alignment = Element.ALIGN_LEFT;

                    cellFormPagtoTex.AddElement(objFormPagtoTex);

                    tblFormPagto.AddCell(cellFormPagtoTex);

                    PdfPCell cellFormPagtoTip = new PdfPCell();
                    cellFormPagtoTip.VerticalAlignment = 5;
                    cellFormPagtoTip.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellFormPagtoTip.Border = 0;
                    cellFormPagtoTip.Padding = 0;

                    Paragraph objFormPagtoTip = new Paragraph(formPagto.fpg_descricao, new Font(arial.BaseFont, 8f, TextoNegrito));
                    objFormPagtoTip.Alignment = Element.ALIGN_RIGHT;

                    cellFormPagtoTip.AddElement(objFormPagtoTip);

                    tblFormPagto.AddCell(cellFormPagtoTip);

                    PdfPTable tblCondPagamento = new PdfPTable(2);
                    tblCondPagamento.DefaultCell.Border = 0;
                    tblCondPagamento.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths10 = new float[] { 50f, 50f };
                    tblCondPagamento.SetWidths(widths10);
                    tblCondPagamento.WidthPercentage = 100;       // tamanho largura

                    if (condPagto != null)
                    {

                        PdfPCell cellCondPagtoTex = new PdfPCell();
                        cellCondPagtoTex.VerticalAlignment = 5;
                        cellCondPagtoTex.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellCondPagtoTex.Border = 0;
                        cellCondPagtoTex.Padding = 0;

                        Paragraph objCondPagtoTex = new Paragraph("Cond. de Pagamento: ", new Font(arial.BaseFont, 8f, TextoNegrito));
                        objCondPagtoTex.Alignment = Element.ALIGN_LEFT;

                        cellCondPagtoTex.AddElement(objCondPagtoTex);

                        tblCondPagamento.AddCell(cellCondPagtoTex);

                        PdfPCell cellCondPagtoTip = new PdfPCell();
                        cellCondPagtoTip.VerticalAlignment = 5;
                        cellCondPagtoTip.HorizontalAlignment = Element.ALIGN_RIGHT;
                        cellCondPagtoTip.Border = 0;
                        cellCondPagtoTip.Padding = 0;

                        Paragraph objCondPagtoTip = new Paragraph(condPagto.cpg_descricao, new Font(arial.BaseFont, 8f, TextoNegrito));
                        objCondPagtoTip.Alignment = Element.ALIGN_RIGHT;

                        cellCondPagtoTip.AddElement(objCondPagtoTip);

                        tblCondPagamento.AddCell(cellCondPagtoTip);
                    }

                    // A separate strCpf holds the formatted CPF here, so strCnpj keeps the header
                    // value.
                    string cpfImp = "", strCpf = "";

                    if (pessoa != null)
                    {
                        if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Fisica)
                        {
                            var rePesFisc = new PessoaFisicaRepository(new MelbeTroContext());
                            var dadosPessoaFisica = rePesFisc.Buscar(pf => pf.pes_id == pessoa.pes_id);

                            strCpf = dadosPessoaFisica.pef_cpf.Numero.Length != 11 ? "" : Convert.ToUInt64(dadosPessoaFisica.pef_cpf.Numero).ToString("000\\.000\\.000\\-00");
                            cpfImp = "CPF: " + strCpf;
                        }
                        else if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Estrangeiro)
                        {
                            cpfImp = "DOC: " + pessoa.pes_idestrangeiro;
                        }

                        Paragraph objCliente = new Paragraph("Cliente: " + pessoa.pes_nome, new Font(arial.BaseFont, 8f, TextoNegrito));
                        Paragraph objPessoaDoc = new Paragraph(cpfImp, new Font(arial.BaseFont, 8f, TextoNegrito));

                        objCliente.Alignment = Element.ALIGN_LEFT;
                        cellTblPrincipalCupom.AddElement(objCliente);
                        if (objPessoaDoc != null)
                        {
                            objPessoaDoc.Alignment = Element.ALIGN_LEFT;
                            cellTblPrincipalCupom.AddElement(objPessoaDoc);
                        }
                    }

                    PdfPTable tblParcelas = new PdfPTable(3);
                    tblParcelas.DefaultCell.Border = 0;
                    // This booklet centres the table and orders the columns number, due date,
                    // value.
                    tblParcelas.HorizontalAlignment = Element.ALIGN_CENTER;
                    float[] widths13 = new float[] { 33f, 33f, 34f };
                    tblParcelas.SetWidths(widths13);
                    tblParcelas.WidthPercentage = 100;

                    PdfPCell cellTitParcela = new PdfPCell();
                    cellTitParcela.VerticalAlignment = 5;
                    cellTitParcela.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellTitParcela.Border = 0;
                    cellTitParcela.Padding = 0;

                    Paragraph objTitParcela = new Paragraph("Parcela ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objTitParcela.Alignment = Element.ALIGN_LEFT;

                    cellTitParcela.AddElement(objTitParcela);

                    tblParcelas.AddCell(cellTitParcela);

                    PdfPCell cellTitVencimento = new PdfPCell();
                    cellTitVencimento.VerticalAlignment = 5;
                    cellTitVencimento.HorizontalAlignment = Element.ALIGN_CENTER;
                    cellTitVencimento.Border = 0;
                    cellTitVencimento.Padding = 0;

                    Paragraph objTitVencimento = new Paragraph("Vencimento ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objTitVencimento.Alignment = Element.ALIGN_CENTER;
                    cellTitVencimento.AddElement(objTitVencimento);

                    tblParcelas.AddCell(cellTitVencimento);

                    PdfPCell cellTitValor = new PdfPCell();
                    cellTitValor.VerticalAlignment = 5;
                    cellTitValor.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellTitValor.Border = 0;
                    cellTitValor.Padding = 0;

                    Paragraph objTitValor = new Paragraph("Valor ", new Font(arial.BaseFont, 8f, TextoNegrito));
                    objTitValor.Alignment = Element.ALIGN_RIGHT;
                    cellTitValor.AddElement(objTitValor);

                    tblParcelas.AddCell(cellTitValor);

                    PdfPTable tblParcelasBl = new PdfPTable(3);
                    tblParcelasBl.DefaultCell.Border = 0;
                    tblParcelasBl.HorizontalAlignment = Element.ALIGN_CENTER;
                    float[] widths14 = new float[] { 33f, 33f, 34f };
                    tblParcelasBl.SetWidths(widths14);
                    tblParcelasBl.WidthPercentage = 100;

                    // Each installment adds three rows to the table: data, barcode image and
                    // barcode digits.
                    foreach (var item in parcelas)
                    {
                        PdfPCell cellParcelas = new PdfPCell();
                        cellParcelas.VerticalAlignment = 5;
                        cellParcelas.HorizontalAlignment = Element.ALIGN_LEFT;
                        cellParcelas.Border = 0;
                        cellParcelas.Padding = 0;

                        // Shows the installment number over the account's total count, for example
                        // "2/5".
                        Paragraph objParcelas = new Paragraph(item.prc_numeroparcela.ToString() + "/" + contaPagarReceber.cpr_numeroparcelas.ToString(), new Font(arial.BaseFont, 8f, TextoNegrito));
                        objParcelas.Alignment = Element.ALIGN_LEFT;

                        cellParcelas.AddElement(objParcelas);

                        tblParcelasBl.AddCell(cellParcelas);

                        PdfPCell cellVenc = new PdfPCell();
                        cellVenc.VerticalAlignment = 5;
                        cellVenc.HorizontalAlignment = Element.ALIGN_CENTER;
                        cellVenc.Border = 0;
                        cellVenc.Padding = 0;

                        Paragraph objVenc = new Paragraph(DataHelpers.RetornaData(item.prc_datavencimento), new Font(arial.BaseFont, 8f, TextoNegrito));
                        objVenc.Alignment = Element.ALIGN_CENTER;
                        cellVenc.AddElement(objVenc);

                        tblParcelasBl.AddCell(cellVenc);

                        PdfPCell cellValParc = new PdfPCell();
                        cellValParc.VerticalAlignment = 5;
                        cellValParc.HorizontalAlignment = Element.ALIGN_RIGHT;
                        cellValParc.Border = 0;
                        cellValParc.Padding = 0;

                        // The value is formatted in pt-BR with two decimals and thousand
                        // separators.
                        Paragraph objValParc = new Paragraph(string.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", item.prc_valor), new Font(arial.BaseFont, 8f, TextoNegrito));
                        objValParc.Alignment = Element.ALIGN_RIGHT;
                        cellValParc.AddElement(objValParc);

                        tblParcelasBl.AddCell(cellValParc);

                        // The barcode is drawn through the open writer, so this must run after
                        // DocumentoPdf.Open. ScaleToFit keeps the aspect ratio inside 700x350
                        // points.
                        Image codigoBarra = Image.GetInstance(GerarCodigoDeBarras(writer, item.prc_codigobarras));
                        codigoBarra.ScaleToFit(700f, 350f);

                        PdfPCell celBarra = new PdfPCell();
                        // A Chunk with zero offsets places the image inline in the cell's content.
                        celBarra.AddElement(new Phrase(new Chunk(codigoBarra, 0, 0)));
                        celBarra.Padding = 0;
                        celBarra.PaddingTop = 2;
                        // A colspan of 3 makes the barcode row span all three columns.
                        celBarra.Colspan = 3;
                        celBarra.VerticalAlignment = 5;
                        celBarra.HorizontalAlignment = Element.ALIGN_CENTER;
                        celBarra.Border = 0;
                        // A 45-point left padding moves the image to the right inside its
                        // full-width row.
                        celBarra.PaddingLeft = 45;

                        tblParcelasBl.AddCell(celBarra);

                        PdfPCell celBarraNum = new PdfPCell();
                        celBarraNum.VerticalAlignment = 5;
                        celBarraNum.HorizontalAlignment = Element.ALIGN_CENTER;
                        celBarraNum.Border = 0;
                        celBarraNum.Padding = 0;

                        // The digits are printed as separate text because the barcode image is
                        // generated without a font.
                        Paragraph objBarraNum = new Paragraph(item.prc_codigobarras, new Font(arial.BaseFont, 8f, TextoNegrito));

                        celBarraNum.AddElement(objBarraNum);
                        celBarraNum.HorizontalAlignment = Element.ALIGN_CENTER;
                        celBarraNum.Colspan = 3;
                        // A 50-point left padding moves the digits to the right, 5 points more
                        // than the barcode above them.
                        celBarraNum.PaddingLeft = 50;

                        tblParcelasBl.AddCell(celBarraNum);
                    }

                    // Same layout order as the promissory booklet, up to the installment table. It
                    // ends with a single separator and has no signature block.
                    tblPrincipalCupom.AddCell(tblPrincipalCupom2);
                    tblPrincipalCupom.AddCell(cellTblPrincipalCupom2);
                    tblPrincipalCupom.AddCell(tblDocParc);
                    tblPrincipalCupom.AddCell(tblDataHoraEmi);
                    tblPrincipalCupom.AddCell(tblValorTotal);
                    tblPrincipalCupom.AddCell(tblValorRecebido);
                    tblPrincipalCupom.AddCell(cellTblPrincipalCupom);
                    tblPrincipalCupom.AddCell(tblFormPagto);
                    tblPrincipalCupom.AddCell(tblCondPagamento);
                    tblPrincipalCupom.AddCell(tblParcelas);
                    tblPrincipalCupom.AddCell(tblParcelasBl);
                    tblPrincipalCupom.AddCell(paragrafo);

                    DocumentoPdf.Add(tblPrincipalCupom);

                    // Close writes the outer table into workStream, and only then are the bytes
                    // read.
                    DocumentoPdf.Close();
                    return workStream.ToArray();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Renders the code as a Code 128 image. Font = null leaves out the human-readable line
        /// under the bars.
        /// </summary>
        public iTextSharp.text.Image GerarCodigoDeBarras(iTextSharp.text.pdf.PdfWriter writer, string codigoBarras)
        {
            Barcode128 codigoBarra = new Barcode128();
            // CODE128 is the general Code 128 type of iTextSharp's Barcode128, as opposed to its
            // raw and UCC variants.
            codigoBarra.CodeType = Barcode.CODE128;
            codigoBarra.Code = codigoBarras;
            codigoBarra.Font = null;
            // The content byte is bound to the writer given by the caller. That writer's document
            // is already open when the booklet calls this method.
            PdfContentByte cb = new PdfContentByte(writer);

            // Null bar and text colors let iTextSharp use its defaults when the barcode is drawn
            // into the image.
            iTextSharp.text.Image img = codigoBarra.CreateImageWithBarcode(cb, null, null);

            img.Alignment = iTextSharp.text.Image.ALIGN_CENTER;

            return img;
        }

        /// <summary>
        /// Marks an installment as reversed and saves it through the injected context, leaving its
        /// account movements untouched. Returns null when the id does not exist.
        /// </summary>
        public Parcela EstornaParcela(long prc_id)
        {
            // The repository is built on the shared _contexto, the second of the two places where
            // the injected context is used.
            var rep = new RepositoryBase<Parcela>(_contexto);
            var parcela = rep.BuscarPorId(prc_id);

            if (parcela != null)
            {
                // Only the flag is set, through the entity's setter. Status and value stay as they
                // were.
                parcela.SetPrc_Estornado(true);
                rep.Editar(parcela);
                rep.Salvar();
            }
            // Returns the entity that was loaded and flagged, or null when no installment has that
            // id.
            return parcela;
        }

    }
}
