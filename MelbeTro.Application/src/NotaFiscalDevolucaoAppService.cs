/*
 * Reads invoices and their items from the database to support building return invoices. It lists
 * the candidate invoices for a person, loads one invoice with its items and payment forms, lists
 * an invoice's items, and checks whether an invoice has been fully returned. Every query is raw
 * SQL run through a RepositoryBase<T> that each method builds over its own new MelbeTroContext, so
 * the methods share no state and can be called in any order. An item's returned quantity is the
 * sum of the quantities of other invoice items that point to it through
 * NfeCteReferenciadaItem.nfi_id_origem. The item methods then derive total, qtdeRestante and
 * cst_id in memory, and load the grade attributes of graded products with one extra query per
 * item.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Application;
using System.Xml.Serialization;
using System.Xml.Schema;
using System;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Dynamic;
using MelbeTro.Agents;
using Newtonsoft.Json;

namespace MelbeTro.Application
{
    public partial class NotaFiscalDevolucaoAppService : INotaFiscalDevolucaoAppService
    {
        /// <summary>
        /// Context the service was built with; it is either supplied by the caller or created here.
        /// </summary>
        private MelbeTroContext _contexto;

        public NotaFiscalDevolucaoAppService(MelbeTroContext contexto = null)
        {
            // A null argument falls back to a freshly created context, so the parameterless form
            // still yields a usable instance.
            _contexto = contexto ?? new MelbeTroContext();
        }

        /// <summary>
        /// Loads one invoice header for the given local and invoice id, attaches only the items
        /// that still have quantity left to return, and attaches its payment forms.
        /// </summary>
        public NotaFiscalDTO ListarNotaFiscalDevolucao(long codigoLocal, long codigoNotaFiscal)
        {
            // Each of the three queries below gets its own repository over a separate new context.
            RepositoryBase<NotaFiscalDTO> repositorio = new RepositoryBase<NotaFiscalDTO>(new MelbeTroContext());
            // The header joins the person, its physical or legal-person record, client and
            // supplier tax regimes, the city of the destination CEP, the fiscal series and the
            // operation; every join is a left join, so missing related rows leave those columns
            // null rather than dropping the invoice.
            string sqlNotaFiscal = "SELECT NotaFiscal.*, "
                                   + "pessoa.pes_id, pessoa.pes_nome, pessoa.pes_fisicajuridica, pessoafisica.pef_cpf, "
                                   + "pessoajuridica.pej_cnpj,  SerieFiscal.ser_serie, SerieFiscal.ser_id, OperacaoFiscal.ope_descricao, "
                                   + "cep.cid_id, cliente.cli_regimetributariofiscal,fornecedor.for_regimetributariofiscal "
                                   + "FROM NotaFiscal "
                                   + "left join Pessoa on(Pessoa.pes_id = NotaFiscal.pes_id) "
                                   + "left join PessoaFisica on(PessoaFisica.pes_id = Pessoa.pes_id) "
                                   + "left join PessoaJuridica on(PessoaJuridica.pes_id = Pessoa.pes_id) "
                                   + "left join cliente on(cliente.pes_id = Pessoa.pes_id) "
                                   + "left join fornecedor on(fornecedor.pes_id = Pessoa.pes_id) "
                                   + "left join Cep on(cep.cep_cep = NotaFiscal.ntf_cepdest) "
                                   + " left join SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id) "
                                   + "left join OperacaoFiscal on (OperacaoFiscal.ope_id = NotaFiscal.ope_id) "
                                   + "WHERE NotaFiscal.loc_id = " + codigoLocal
                                   + " AND NotaFiscal.ntf_id = " + codigoNotaFiscal
                                   + "";
            // Repository for the item rows; these are materialized one by one and enriched in the
            // loop further down.
            RepositoryBase<NotaFiscalItemDTO> repositorioDev = new RepositoryBase<NotaFiscalItemDTO>(new MelbeTroContext());

            // Each item row carries its ICMS, Simples ICMS, PIS, COFINS, IPI and ISSQN data from
            // left joins, plus qtdeDevolvida. That value is the summed quantity of items in
            // invoices with status other than 2 that reference this item as nfi_id_origem, or 0
            // when there are none. The WHERE repeats that sum and keeps only items whose quantity
            // is strictly greater, so fully returned items are dropped. The GROUP BY collapses the
            // duplicate rows that the NfeCteReferenciada join produces when an invoice has several
            // references.
            string sqlNotaFiscalItem = "select NotaFiscalItem.nfi_id, NotaFiscalItem.ntf_id, NotaFiscalItem.pre_id, "
                                       + "NotaFiscalItem.cet_id as cet_codigo, NotaFiscalItem.nfi_numeroitem, NotaFiscalItem.nfi_ean, nfi_ncm, "
                                       + " NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, NotaFiscalItem.nfi_unidademedida, NotaFiscalItem.nfi_qtde, "
                                       + "NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete, "
                                       + "NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto, NotaFiscalItem.nfi_valoroutros, "
                                       + "NotaFiscalItem.nfi_compoevalornota, "
                                       + "NotaFiscalItem.nfi_fci, NotaFiscalItem.nfi_informacaoadicional, NotaFiscalItem.pro_id,Produto.pro_codigo,"
                                       + "NotaFiscalItem.prg_id, NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, Produto.pro_descricao, "

                                       + "nfitemicms.nig_cst, nfitemipi.npi_valorbcipi, nfitemipi.npi_percaliquotaipi, "
                                       + "nfitemipi.npi_percaliquotaipi, nfitemipi.npi_valoripi,"

                                       + "nfitemissqn.nfs_valorbc, nfitemissqn.nfs_percissqn, nfitemissqn.nfs_valorissqn, "

                                       + "nfitemicms.nig_valorbc, nfitemicms.nig_percicms, nfitemicms.nig_valoricms, nfitemicms.nig_valoricmsst, nfitemicms.nig_valorbcst, "

                                       + "NfItemIcmsSimples.nis_csosn, NfItemIcmsSimples.nis_perccreditosn,NfItemIcmsSimples.nis_valorcreditoicmssn,"
                                       + "NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicmsst, "
                                       + "NfItemIcmsSimples.nis_percmvast,NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percmvast,"
                                       + "NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percreducaobcst, "
                                       + "NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,"
                                       + "NfItemIcmsSimples.nis_valoricms,NfItemIcmsSimples.nis_valoricmsst,"

                                       + "nfitempis.nps_cstpis, nfitempis.nps_valorbcpis, NfItemPis.nps_percpis, NfItemPis.nps_valorpis, NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins, "
                                       + " nfitemcofins.nco_perccofins, NfItemCofins.nco_valorcofins, NotaFiscal.ntf_chavenfe, "

                                       + "coalesce((select sum(nfi.nfi_qtde) from NotaFiscalItem as nfi "
                                       + "inner join NotaFiscal as ntf on(ntf.ntf_id = nfi.ntf_id and ntf.ntf_status<> 2) "
                                       + "inner join NfeCteReferenciadaItem on(nfi.nfi_id = NfeCteReferenciadaItem.nfi_id) "
                                       + "where NotaFiscalItem.nfi_id = NfeCteReferenciadaItem.nfi_id_origem),0) as qtdeDevolvida "

                                       + "from NotaFiscalItem "
                                       + "inner join NotaFiscal on(NotaFiscal.ntf_id = NotaFiscalitem.ntf_id) "
                                       + "inner join Produto on(produto.pro_id = NotaFiscalItem.pro_id) "
                                       + "left join nfitemicms on(nfitemicms.nfi_id = NotaFiscalItem.nfi_id) "
                                       + "left join NfItemIcmsSimples on(NfItemIcmsSimples.nfi_id = NotaFiscalItem.nfi_id) "
                                       + "left join nfitempis on(nfitempis.nfi_id = NotaFiscalItem.nfi_id) "
                                       + "left join NfItemCofins on(NfItemCofins.nfi_id = NotaFiscalItem.nfi_id) "
                                       + "left join nfitemipi on(nfitemipi.nfi_id = NotaFiscalItem.nfi_id) "
                                       + "left join nfitemissqn on(nfitemissqn.nfi_id = NotaFiscalItem.nfi_id) "
                                       + "left join NfeCteReferenciada on(NfeCteReferenciada.ntf_id = NotaFiscalItem.ntf_id) "
                                       + "WHERE NotaFiscalItem.ntf_id = " + codigoNotaFiscal + " AND NotaFiscalItem.nfi_qtde > "
                                       + " coalesce((select sum(nfi.nfi_qtde) from NotaFiscalItem as nfi "
                                       + "inner join NotaFiscal as ntf on(ntf.ntf_id = nfi.ntf_id and ntf.ntf_status<> 2) "
                                       + "inner join NfeCteReferenciadaItem on(nfi.nfi_id = NfeCteReferenciadaItem.nfi_id) "
                                       + "where NotaFiscalItem.nfi_id = NfeCteReferenciadaItem.nfi_id_origem),0) "

                                       + " GROUP BY NotaFiscalItem.nfi_id, NotaFiscalItem.ntf_id, NotaFiscalItem.pre_id, NotaFiscalItem.cet_id, NotaFiscalItem.nfi_numeroitem, NotaFiscalItem.nfi_ean, nfi_ncm,"
                                       +
                                       "NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, NotaFiscalItem.nfi_unidademedida, NotaFiscalItem.nfi_qtde, "
                                       +
                                       " NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete, NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto, NotaFiscalItem.nfi_valoroutros, "
                                       +
                                       " NotaFiscalItem.nfi_compoevalornota, NotaFiscalItem.nfi_numeropedidocompra, NotaFiscalItem.nfi_itempedidocompra,NotaFiscalItem.nfi_fci, "
                                       +
                                       " NotaFiscalItem.nfi_informacaoadicional, NotaFiscalItem.pro_id,Produto.pro_codigo,NotaFiscalItem.prg_id, NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, Produto.pro_descricao, nfitemicms.nig_cst,"
                                       + " nfitemipi.npi_valorbcipi, nfitemipi.npi_percaliquotaipi, nfitemipi.npi_valoripi,"
                                       + "nfitemissqn.nfs_valorbc, nfitemissqn.nfs_percissqn, nfitemissqn.nfs_valorissqn, "
                                       + " nfitemicms.nig_valorbc, nfitemicms.nig_percicms, nfitemicms.nig_valoricms, nfitemicms.nig_valoricmsst, nfitemicms.nig_valorbcst,"
                                       + " NfItemIcmsSimples.nis_csosn, NfItemIcmsSimples.nis_perccreditosn,NfItemIcmsSimples.nis_valorcreditoicmssn,"
                                       + "NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicmsst, "
                                       + "NfItemIcmsSimples.nis_percmvast,NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percmvast,"
                                       + "NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percreducaobcst, "
                                       + "NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,"
                                       + "NfItemIcmsSimples.nis_valoricms,NfItemIcmsSimples.nis_valoricmsst, "
                                       + "nfitempis.nps_cstpis, nfitempis.nps_valorbcpis, NfItemPis.nps_percpis, "
                                       + "NfItemPis.nps_valorpis, NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins,"

                                       + " NfItemCofins.nco_perccofins, NfItemCofins.nco_valorcofins, NotaFiscal.ntf_chavenfe";

            // Repository for the payment-form rows of the same invoice.
            RepositoryBase<NotaFiscalFormaPgtoDTO> repositorioFormaPgto = new RepositoryBase<NotaFiscalFormaPgtoDTO>(new MelbeTroContext());

            // Payment forms are matched by invoice id only, with the payment-form and
            // payment-condition descriptions pulled through left joins.
            string sqlNotaFiscalFormaPgto =
                  "select NotaFiscalFormaPgto.nfp_id, NotaFiscalFormaPgto.ntf_id, NotaFiscalFormaPgto.fpg_id, FormaPagamento.fpg_descricao, NotaFiscalFormaPgto.cpg_id, CondicaoPagamento.cpg_descricao,"
                + "NotaFiscalFormaPgto.nfp_valor, FormaPagamento.fpg_tipopagamento from NotaFiscalFormaPgto "
                + " left join FormaPagamento on(FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id) "
                + " left join CondicaoPagamento on(CondicaoPagamento.cpg_id = NotaFiscalFormaPgto.cpg_id) "
                + " where NotaFiscalFormaPgto.ntf_id = " + codigoNotaFiscal;

            // First throws when no invoice matches both the local and the id, so callers get an
            // exception rather than null for a missing invoice.
            var notaFiscal = repositorio.ComandoSql(sqlNotaFiscal).First();
            // Items are enumerated straight from the query; the nested attribute lookups below
            // open further contexts while this enumeration is still running.
            foreach (var item in repositorioDev.ComandoSql(sqlNotaFiscalItem))
            {
                // The line total is quantity times unit price, minus the discount only when one is
                // stored. For example, 3 × 10.00 − 2.00 gives 28.00.
                if (item.nfi_valordesconto.HasValue)
                {
                    item.total = (item.nfi_qtde * item.nfi_valorunitario) - (item.nfi_valordesconto.Value);
                }
                else
                {
                    // Without a discount the total is the gross value, so 3 × 10.00 gives 30.00.
                    item.total = item.nfi_qtde * item.nfi_valorunitario;
                }

                // faz o calculo do restante das devoluções
                item.qtdeRestante = item.nfi_qtde - item.qtdeDevolvida;

                // Cst utilizado na devolução
                item.cst_id = item.nig_cst;

                // busca os atributos do produto grade
                if (item.prg_id != null)
                {
                    // The attribute list is created only for graded items; the list of items
                    // without a grade is left as the DTO provides it.
                    item.atributos = new List<AtributosGradeProdutoDTO>();
                    // One query per graded item fetches the grade modalities linked to its prg_id.
                    RepositoryBase<AtributosGradeProdutoDTO> repoAtributos = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());
                    var sqlAtributos = "select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade " +
                        "inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) " +
                        "where produto_modalidadegrade.prg_id =" + item.prg_id;

                    // Each attribute is copied into a fresh DTO that carries only the id and the
                    // description.
                    foreach (var atributo in repoAtributos.ComandoSql(sqlAtributos).ToList())
                    {
                        AtributosGradeProdutoDTO attr = new AtributosGradeProdutoDTO();
                        attr.mgp_id = atributo.mgp_id;
                        attr.mgp_descricao = atributo.mgp_descricao;
                        item.atributos.Add(attr);
                    }
                }
                // Items are added in the order the query returns them.
                notaFiscal.ItensNf.Add(item);
            }

            // All payment forms found for the invoice are appended to the header's collection.
            foreach (var item in repositorioFormaPgto.ComandoSql(sqlNotaFiscalFormaPgto))
            {
                notaFiscal.FormaPgto.Add(item);
            }
            // The header comes back with ItensNf holding only returnable items and FormaPgto
            // holding every payment form.
            return notaFiscal;
        }

        /// <summary>
        /// Only invoices of this local and person, of the given operation type and fiscal-document
        /// flag, with status 1 and a finalidade other than 4 are listed, and only while their total
        /// item quantity is above what returned invoices referencing their access key hold.
        /// </summary>
        public IQueryable<NotaFiscalDTO> ListarDevolucao(long codigoLocal, long codigoCliente, int tipoOperacao, bool docFiscal, string filtro = null, string listaNfeSelecionada = null)
        {
            // The query text uses numbered placeholders filled from parametros, so the values
            // below must stay in this order.
            RepositoryBase<NotaFiscalDTO> repositorio = new RepositoryBase<NotaFiscalDTO>(new MelbeTroContext());

            new LocalConfigNFeRepository(new MelbeTroContext()).Buscar(c => c.loc_id == codigoLocal);

            // Indexes 0 to 3 map to local, person, operation type and fiscal-document flag in the
            // SQL; an optional filter takes index 4.
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(codigoCliente);
            parametros.Add(tipoOperacao);
            parametros.Add(docFiscal);

            // In this interpolated verbatim string, {{0}} becomes the literal {0} placeholder.
            // valor_total comes from the database function f_valortotalnota, evaluated for each
            // invoice row.
            string condicao = $@"SELECT NotaFiscal.ntf_id, NotaFiscal.ntf_status, NotaFiscal.ntf_numero, Pessoa.pes_nome, SerieFiscal.ser_serie, NotaFiscal.ntf_dataemissao,
                 NotaFiscal.ntf_tipooperacao, NotaFiscal.ntf_chavenfe, NotaFiscal.ntf_finalidade, NotaFiscal.ntf_docfiscal,
                 f_valortotalnota(NotaFiscal.ntf_id) as valor_total
                 FROM NotaFiscal inner join Pessoa on (Pessoa.pes_id = NotaFiscal.pes_id)
                 left join SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id)
                 left join PessoaFisica on(PessoaFisica.pes_id = NotaFiscal.pes_id)
                 left join PessoaJuridica on(PessoaJuridica.pes_id = NotaFiscal.pes_id)
                 WHERE NotaFiscal.loc_id = {{0}} AND NotaFiscal.pes_id = {{1}} AND NotaFiscal.ntf_status = 1 AND NotaFiscal.ntf_finalidade <>  4 
                 AND NotaFiscal.ntf_tipooperacao = {{2}} AND NotaFiscal.ntf_docfiscal = {{3}}
                 AND (select sum(notafiscalitem.nfi_qtde) from NotaFiscalItem 
                 where NotaFiscal.ntf_id = NotaFiscalItem.ntf_id) > coalesce((select sum(notafiscalitem.nfi_qtde) from NotaFiscalItem
                 left join NfeCteReferenciada on (NfeCteReferenciada.ntf_id = NotaFiscalItem.ntf_id)
                 where NfeCteReferenciada.ntf_id = NotaFiscalItem.ntf_id and NfeCteReferenciada.dfr_chave = NotaFiscal.ntf_chavenfe),0)";

                                                                                       // adiciona o filtro
            if (!string.IsNullOrEmpty(filtro))
            {
                // The filter is wrapped in % so it matches anywhere inside the access key.
                parametros.Add($"%{filtro}%");
                // The placeholder index is the position just added. With the four fixed
                // parameters, filtro "123" produces "like {4}". This opens a parenthesis that is
                // closed further down.
                condicao += $" and (NotaFiscal.ntf_chavenfe like {{{parametros.Count - 1}}} ";
            }

            // adiciona o filtro por o número da nota fiscal
            if (!string.IsNullOrEmpty(filtro) && TextoHelper.RetornaNumeros(filtro).Length < 38 && !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)))
            {
                // When the filter has digits and fewer than 38 of them, the invoice number is
                // OR-ed into the group as an inline number. For example, "NF 123" adds "or
                // NotaFiscal.ntf_numero = 123". A filter with no digits keeps only the key match.
                condicao += $" or NotaFiscal.ntf_numero = {TextoHelper.RetornaNumeros(filtro)}";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // Closes the parenthesis opened with the key match. This keeps the OR inside the
                // filter group so it cannot bypass the fixed conditions, and it has to run under
                // the same condition as that opening step.
                condicao += ")";
            }

            // parte do arquivo que verifica se a nfe esta selecionada então ela não é retornada
            if (!string.IsNullOrEmpty(listaNfeSelecionada))
            {
                // Builds a comma-separated list of invoice ids to exclude from the result.
                string idsNf = "";

                // Entries are separated by commas, and only the digits of each entry are kept.
                var chavesNfe = listaNfeSelecionada.Split(',');

                for (int i = 0; i < chavesNfe.Length; i++)
                {
                    // A trailing comma is appended after every entry. For example, "12,34" builds
                    // "12,34,".
                    idsNf += TextoHelper.RetornaNumeros(chavesNfe[i]) + ",";
                }
                if (!string.IsNullOrEmpty(idsNf))
                {
                    // Dropping the last character removes that trailing comma, so "12,34," becomes
                    // "12,34".
                    idsNf = idsNf.Substring(0, idsNf.Length - 1);
                    // Invoices whose ntf_id is in the list are excluded from the candidates.
                    condicao += $" and NotaFiscal.ntf_id not in({idsNf})";
                }
            }

            // Newest invoice numbers come first.
            condicao += $" ORDER BY NotaFiscal.ntf_numero DESC";
            // The query is returned unexecuted together with its parameters, so it runs when the
            // caller enumerates it.
            return repositorio.ComandoSql(condicao, parametros);
        }

        /// <summary>
        /// Returns true when no item of the invoice still has quantity left to return. An invoice
        /// with no items also gives true, because the query then returns no rows.
        /// </summary>
        public bool VerificaDevolucaoTotal(long notaFiscalId)
        {
            List<object> parametros = new List<object>();
            parametros.Add(notaFiscalId);

            // Rows are read as NotaFiscalItemDevolvidoDTO; only the count of rows is used.
            RepositoryBase<NotaFiscalItemDevolvidoDTO> repositorio = new RepositoryBase<NotaFiscalItemDevolvidoDTO>(new MelbeTroContext());

            // The CTE pairs each item of the invoice with its returned quantity. Here only
            // invoices with status exactly 1 are counted, unlike the status-other-than-2 rule in
            // the listing queries. The outer select keeps the items that are not yet fully
            // returned.
            string condicao = @"with cte as(                 
                                    select notafiscalitem.nfi_id , nfi_qtde ,
                                    coalesce((select sum(nfi.nfi_qtde) from NotaFiscalItem as nfi 
                                    inner join NotaFiscal as ntf on(ntf.ntf_id = nfi.ntf_id and ntf.ntf_status = 1)
                                    inner join NfeCteReferenciadaItem on(nfi.nfi_id = NfeCteReferenciadaItem.nfi_id)
                                    where NotaFiscalItem.nfi_id = NfeCteReferenciadaItem.nfi_id_origem),0) as nfi_qtde_devolvida 
                                    from notafiscalitem where ntf_id ={0}) 
                                    select * from cte where cte.nfi_qtde > cte.nfi_qtde_devolvida";

            // All matching rows are materialized only to count them.
            int quantidadeRetorno = repositorio.ComandoSql(condicao, parametros).ToList().Count();

            // Any remaining row means a partial return. For example, items of 5 and 3 units with 5
            // and 1 returned leave the second row, so the result is false.
            return quantidadeRetorno > 0 ? false : true;
        }

        /// <summary>
        /// Lists every item of one invoice with its returned and remaining quantities, including
        /// items already fully returned.
        /// </summary>
        public IQueryable<NotaFiscalItemDTO> ListarItemDevolucao(long codigoLocal, long notaFiscalId)
        {
            // Index 1 is the invoice id used by the {1} placeholder; the local occupies index 0.
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(notaFiscalId);
            // A new context is used for the item query, just like in the other methods.
            RepositoryBase<NotaFiscalItemDTO> repositorio = new RepositoryBase<NotaFiscalItemDTO>(new MelbeTroContext());

            // The columns and joins match the item query in ListarNotaFiscalDevolucao. Here the
            // WHERE uses >= instead of >, so an item with 4 units and 4 returned still appears,
            // with qtdeRestante 0. The GROUP BY again collapses duplicates from the
            // NfeCteReferenciada join.
            string condicao = "select NotaFiscalItem.nfi_id, NotaFiscalItem.ntf_id, NotaFiscalItem.pre_id, NotaFiscalItem.cet_id as cet_codigo, NotaFiscalItem.nfi_numeroitem, NotaFiscalItem.nfi_ean, nfi_ncm, "
                                   + "NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, NotaFiscalItem.nfi_unidademedida, NotaFiscalItem.nfi_qtde, NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete, "
                                   + "NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto, NotaFiscalItem.nfi_valoroutros, NotaFiscalItem.nfi_compoevalornota, NotaFiscalItem.nfi_fci, "
                                   + "NotaFiscalItem.nfi_informacaoadicional, NotaFiscalItem.pro_id,Produto.pro_codigo,NotaFiscalItem.prg_id, NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, Produto.pro_descricao, "
                                   + "nfitemicms.nig_cst, nfitemipi.npi_valorbcipi, nfitemipi.npi_percaliquotaipi, nfitemipi.npi_percaliquotaipi, nfitemipi.npi_valoripi,"
                                   + "nfitemissqn.nfs_valorbc, nfitemissqn.nfs_percissqn, nfitemissqn.nfs_valorissqn, nfitemicms.nig_valorbc, nfitemicms.nig_percicms, nfitemicms.nig_valoricms, nfitemicms.nig_valoricmsst, nfitemicms.nig_valorbcst, "
                                   + "NfItemIcmsSimples.nis_csosn, NfItemIcmsSimples.nis_perccreditosn,NfItemIcmsSimples.nis_valorcreditoicmssn,NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicmsst, "
                                   + "NfItemIcmsSimples.nis_percmvast,NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percmvast,NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percreducaobcst,"
                                   + "NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,NfItemIcmsSimples.nis_valoricms,NfItemIcmsSimples.nis_valoricmsst,"
                                   + "nfitempis.nps_cstpis, nfitempis.nps_valorbcpis, NfItemPis.nps_percpis, NfItemPis.nps_valorpis, NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins, "
                                   + "nfitemcofins.nco_perccofins, NfItemCofins.nco_valorcofins,  NotaFiscal.ntf_chavenfe,"

                                   + "coalesce((select sum(nfi.nfi_qtde) from NotaFiscalItem as nfi "
                                   + "inner join NotaFiscal as ntf on(ntf.ntf_id = nfi.ntf_id and ntf.ntf_status <> 2 ) "
                                   + "inner join NfeCteReferenciadaItem on(nfi.nfi_id = NfeCteReferenciadaItem.nfi_id) "
                                   + "where NotaFiscalItem.nfi_id = NfeCteReferenciadaItem.nfi_id_origem),0) as qtdeDevolvida "

                                   + "from NotaFiscalItem "
                                   + "inner join NotaFiscal on(NotaFiscal.ntf_id = NotaFiscalitem.ntf_id) "
                                   + "inner join Produto on(produto.pro_id = NotaFiscalItem.pro_id) "
                                   + "left join nfitemicms on(nfitemicms.nfi_id = NotaFiscalItem.nfi_id) "
                                   + "left join NfItemIcmsSimples on(NfItemIcmsSimples.nfi_id = NotaFiscalItem.nfi_id) "
                                   + "left join nfitempis on(nfitempis.nfi_id = NotaFiscalItem.nfi_id) "
                                   + "left join NfItemCofins on(NfItemCofins.nfi_id = NotaFiscalItem.nfi_id) "
                                   + "left join nfitemipi on(nfitemipi.nfi_id = NotaFiscalItem.nfi_id) "
                                   + "left join nfitemissqn on(nfitemissqn.nfi_id = NotaFiscalItem.nfi_id) "
                                   + "left join NfeCteReferenciada on(NfeCteReferenciada.ntf_id = NotaFiscalItem.ntf_id) "
                                   + "WHERE NotaFiscalItem.ntf_id = {1} "
                                   + "AND NotaFiscalItem.nfi_qtde >=  coalesce((select sum(nfi.nfi_qtde) from NotaFiscalItem as nfi "
                                   + "inner join NotaFiscal as ntf on(ntf.ntf_id = nfi.ntf_id and ntf.ntf_status <> 2 ) "
                                   + "inner join NfeCteReferenciadaItem on(nfi.nfi_id = NfeCteReferenciadaItem.nfi_id) "
                                   + "where NotaFiscalItem.nfi_id = NfeCteReferenciadaItem.nfi_id_origem),0) "
                                   + " GROUP BY NotaFiscalItem.nfi_id, NotaFiscalItem.ntf_id, NotaFiscalItem.pre_id, NotaFiscalItem.cet_id, NotaFiscalItem.nfi_numeroitem,"
                                   + "NotaFiscalItem.nfi_ean, nfi_ncm,NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, NotaFiscalItem.nfi_unidademedida, NotaFiscalItem.nfi_qtde, "
                                   + "NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete, NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto, NotaFiscalItem.nfi_valoroutros,"
                                   + "NotaFiscalItem.nfi_compoevalornota, NotaFiscalItem.nfi_numeropedidocompra, NotaFiscalItem.nfi_itempedidocompra,NotaFiscalItem.nfi_fci, "
                                   + "NotaFiscalItem.nfi_informacaoadicional, NotaFiscalItem.pro_id,Produto.pro_codigo,NotaFiscalItem.prg_id, NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, Produto.pro_descricao, nfitemicms.nig_cst,"
                                   + "nfitemipi.npi_valorbcipi, nfitemipi.npi_percaliquotaipi, nfitemipi.npi_valoripi,nfitemissqn.nfs_valorbc, nfitemissqn.nfs_percissqn, nfitemissqn.nfs_valorissqn,"
                                   + "nfitemicms.nig_valorbc, nfitemicms.nig_percicms, nfitemicms.nig_valoricms, nfitemicms.nig_valoricmsst, nfitemicms.nig_valorbcst,"
                                   + "NfItemIcmsSimples.nis_csosn, NfItemIcmsSimples.nis_perccreditosn,NfItemIcmsSimples.nis_valorcreditoicmssn,NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicms,"
                                   + "NfItemIcmsSimples.nis_percicmsst, NfItemIcmsSimples.nis_percmvast,NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percmvast,"
                                   + "NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percreducaobcst, NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,"
                                   + "NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,NfItemIcmsSimples.nis_valoricms,NfItemIcmsSimples.nis_valoricmsst,"
                                   + "nfitempis.nps_cstpis, nfitempis.nps_valorbcpis, NfItemPis.nps_percpis, "
                                   + "NfItemPis.nps_valorpis, NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins,  NfItemCofins.nco_perccofins, NfItemCofins.nco_valorcofins,"
                                   + " NotaFiscal.ntf_chavenfe";

            // Results are collected into a list after enrichment, so what is returned is already
            // loaded in memory.
            List<NotaFiscalItemDTO> lista = new List<NotaFiscalItemDTO>();

            // ToList runs the item query once, before the per-item attribute queries begin.
            foreach (var item in repositorio.ComandoSql(condicao, parametros).ToList())
            {
                // The total follows the same rule as above. For example, 2 × 15.00 − 5.00 gives
                // 25.00, and with no discount the result is 30.00.
                if (item.nfi_valordesconto.HasValue)
                {
                    item.total = (item.nfi_qtde * item.nfi_valorunitario) - (item.nfi_valordesconto.Value);
                }
                else
                {
                    item.total = item.nfi_qtde * item.nfi_valorunitario;
                }

                // faz o calculo do restante das devoluções
                item.qtdeRestante = item.nfi_qtde - item.qtdeDevolvida;

                // Cst utilizado na devolução
                item.cst_id = item.nig_cst;

                // busca os atributos da grade do produto
                if (item.prg_id != null)
                {
                    // Attributes are loaded only for items with a grade id, one query per such
                    // item.
                    item.atributos = new List<AtributosGradeProdutoDTO>();
                    RepositoryBase<AtributosGradeProdutoDTO> repoAtributos = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());
                    var sqlAtributos = "select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade " +
                        "inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) " +
                        "where produto_modalidadegrade.prg_id =" + item.prg_id;

                    // Only the modality id and description are copied into each attribute DTO.
                    foreach (var atributo in repoAtributos.ComandoSql(sqlAtributos).ToList())
                    {
                        AtributosGradeProdutoDTO attr = new AtributosGradeProdutoDTO();
                        attr.mgp_id = atributo.mgp_id;
                        attr.mgp_descricao = atributo.mgp_descricao;
                        item.atributos.Add(attr);
                    }
                }

                // Every row from the query is kept. Fully returned items remain in the list and
                // show a remaining quantity of 0.
                lista.Add(item);
            }
            // AsQueryable wraps the in-memory list, so any further LINQ the caller applies runs in
            // memory and not in SQL.
            return lista.AsQueryable();
        }
    }
}
