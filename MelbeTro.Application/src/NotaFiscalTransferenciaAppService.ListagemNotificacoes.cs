/*
 * Builds the raw SQL behind the transfer-invoice screens and keeps the in-app notifications for
 * transfers in step with them. Listar and TotalRegistros apply the same date, branch, status,
 * environment and text filters, so a page of rows and the total count agree; Listar adds sorting
 * and paging. DadosNotaFiscal loads one invoice header and attaches its items, while
 * ListarItensNotaFiscal returns a lighter item list. GerarNotificacaoNotaTransferencia writes one
 * MongoDB notification per user of the receiving branch, and ExcluirNotificacaoNotaTransferencia
 * finds those notifications again by rebuilding the same description text.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MelbeTro.Domain.Entities;
using MelbeTro.Agents;
using System.Data.Entity;
using MelbeTro.Domain.DTO;
using MelbeTro.Helpers;
using MelbeTro.Data;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Application
{
    public partial class NotaFiscalTransferenciaAppService : INotaFiscalTransferenciaAppService
    {

        /// <summary>
        /// Returns transfer invoices from a query built out of the filters; ComandoSql receives SQL
        /// with {n} placeholders plus the parametros list, where {0} and {1} are the date bounds.
        /// </summary>
        public IQueryable<ListaNotaFiscalDTO> Listar(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, TipoNFe tipoNFTransferencia, string status = null, string situacao = null, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            var rep = new RepositoryBase<ListaNotaFiscalDTO>(new MelbeTroContext());

            LocalConfigNFeRepository locRep = new LocalConfigNFeRepository(new MelbeTroContext());
            // The branch's NF-e configuration is read so that, when its emission environment is
            // positive, only invoices issued in that environment are listed.
            var lt = locRep.Buscar(c => c.loc_id == codigoLocal);

            // A null end date becomes DateTime.MaxValue.Date, which leaves the range open at the
            // top; the order of these two entries fixes them as {0} and {1}.
            List<object> parametros = new List<object> { dataInicial, dataFinal == null ? DateTime.MaxValue.Date : dataFinal };
            // valor_total sums, over items flagged to count toward the invoice value, unit price
            // times quantity plus freight, insurance and other charges, minus discount; e.g. 2 at
            // 10.00 with 5.00 freight and 3.00 discount gives 22.00. The inner join keeps only
            // invoices with a transfer row, and only the date part of the inclusion timestamp is
            // compared.
            var sql = " SELECT NotaFiscal.ntf_id, NotaFiscal.ntf_status, NotaFiscal.ntf_numero, NotaFiscal.ntf_nomedest, SerieFiscal.ser_serie, NotaFiscal.ntf_dataemissao, NotaFiscal.ntf_tipooperacao, NotaFiscal.ntf_docfiscal, \r\n                         NotaFiscal.ntf_chavenfe, NotaFiscal.ntf_finalidade, NotaFiscalTransferencia.nft_status as statusTransferencia, \r\n                         (select sum(((NotaFiscalItem.nfi_valorunitario * NotaFiscalItem.nfi_qtde) + NotaFiscalItem.nfi_valorfrete + NotaFiscalItem.nfi_valorseguro + NotaFiscalItem.nfi_valoroutros) - NotaFiscalItem.nfi_valordesconto) from NotaFiscalItem where NotaFiscalItem.ntf_id = NotaFiscal.ntf_id and NotaFiscalItem.nfi_compoevalornota = true) as valor_total \r\n                         FROM NotaFiscal \r\n                         left join SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id) \r\n                         inner join NotaFiscalTransferencia on(NotaFiscalTransferencia.ntf_id = NotaFiscal.ntf_id) \r\n                         left join Pessoa on (Pessoa.pes_id = NotaFiscal.pes_id)\r\n                         left join PessoaJuridica on(PessoaJuridica.pes_id = NotaFiscal.pes_id)\r\n                         left join TipoOperacao on(NotaFiscal.ntf_tipooperacao = TipoOperacao.tip_id) \r\n                         WHERE cast(NotaFiscal.ntf_datainclusao as date) between {0} and {1} ";

            // trata o tipo de nota fiscal de tranferencia
            if (tipoNFTransferencia == TipoNFe.tnEntrada)
            {
                // Entries (tnEntrada) list invoices addressed to this branch (the transfer's loc_id), so only
                // approved ones can be picked up by the receiver.
                sql += " and NotaFiscalTransferencia.loc_id = " + codigoLocal;
                sql += " and NotaFiscal.ntf_status = 1";//Apenas notas aprovadas podem ser importadas

                // situacao filters on the transfer's own status, not the invoice status, since
                // entries are already fixed to approved invoices.
                if (!string.IsNullOrEmpty(situacao))
                {
                    var stNF = string.Empty;
                    foreach (var item in situacao.Split(','))
                    {
                        if (string.IsNullOrEmpty(item))
                            continue;

                        // Each non-empty comma-separated piece goes through
                        // TextoHelper.RetornaNumeros and gets a trailing comma, which the
                        // Substring below cuts off; empty pieces such as the middle one in "1,,2"
                        // are skipped.
                        stNF += TextoHelper.RetornaNumeros(item) + ",";
                    }

                    sql += " and NotaFiscalTransferencia.nft_status in(" +
                        stNF.Substring(0, stNF.Length - 1) + ")";
                }
            }
            else
            {
                // Outgoing transfers are filtered by the issuing branch on NotaFiscal, and the
                // optional status list applies to the invoice status instead of the transfer
                // status.
                sql += " and NotaFiscal.loc_id = " + codigoLocal;
                if (!string.IsNullOrEmpty(status))
                {
                    var stNF = string.Empty;
                    foreach (var item in status.Split(','))
                    {
                        if (string.IsNullOrEmpty(item))
                            continue;

                        stNF += TextoHelper.RetornaNumeros(item) + ",";
                    }

                    sql += " and NotaFiscal.ntf_status in(" +
                        stNF.Substring(0, stNF.Length - 1) + ")";
                }
            }

            // The environment is concatenated into the text here, not added to parametros, so the
            // filter parameters below land at {2} and {3}; TotalRegistros adds it as a parameter
            // and computes its indices instead.
            if (lt != null && lt.lcn_ambienteemissao > 0)
                sql += " and NotaFiscal.ntf_ambiente = " + lt.lcn_ambienteemissao;

            if (!string.IsNullOrEmpty(filtro))
            {
                // {2} holds the filter's digits plus '%', or an empty string when RetornaNumeros
                // yields nothing, and serves the invoice number and CNPJ/CPF matches; {3} wraps
                // the raw filter in '%' for substring matches on key, names and trade name.
                parametros.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                parametros.Add("%" + filtro + "%");

                // The CASE strips the '%' back off {2}, keeps at most 37 characters to fit
                // decimal(37,0) and compares the invoice number exactly, or compares it with 0
                // when there are no digits; ilike makes the text matches case-insensitive in
                // PostgreSQL. Example: a filter whose digit form is 123 gives {2} = '123%',
                // matching invoice number 123 and any CNPJ/CPF starting with 123.
                sql += " and ( (CASE WHEN SUBSTRING(REPLACE({2},'%',''),1,37) <> '' THEN NotaFiscal.ntf_numero = CAST(SUBSTRING(REPLACE({2},'%',''),1,37) AS decimal(37,0)) ELSE  NotaFiscal.ntf_numero = 0 END) or NotaFiscal.ntf_chavenfe ilike {3} " +
                       "or NotaFiscal.ntf_nomedest ilike {3} or Pessoa.pes_nome ilike {3} or PessoaJuridica.pej_nomefantasia ilike {3} or NotaFiscal.ntf_cnpjcpfdest ilike {2} or PessoaJuridica.pej_cnpj ilike {2})";
            }


            if (!string.IsNullOrEmpty(ordem))
            {
                // The first character of ordem gives the direction, '+' for ascending and anything
                // else for descending; the rest is reduced to letters, digits, underscores and
                // dots and used as the column, so "-ntf_numero" yields ORDER BY ntf_numero DESC.
                var colunaOrdem = Regex.Replace(ordem.Substring(1, ordem.Length - 1), @"[^A-Za-z0-9_\.]", "");
                sql += " ORDER BY " + colunaOrdem + " " + (ordem[0] == '+' ? "ASC" : "DESC");

                // Paging sits inside the ordering branch, so without ordem all matching rows come
                // back; pages are 1-based, so pagina 3 with 20 rows gives OFFSET 40 ROWS FETCH
                // NEXT 20 ROWS ONLY.
                if (pagina != null && nroRegistros != null)
                {
                    sql += " OFFSET " + ((pagina - 1)*nroRegistros) + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }


            rep.ComandoSql(sql, parametros);

            return rep.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Counts the rows Listar returns for the same arguments, without ordering or paging; its
        /// WHERE clause has to be kept in step with Listar's so page counts match the listed rows.
        /// </summary>
        public int TotalRegistros(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, TipoNFe tipoNFTransferencia, string status = null, string situacao = null, string filtro = null)
        {
            var rep = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            LocalConfigNFeRepository locRep = new LocalConfigNFeRepository(new MelbeTroContext());
            var lt = locRep.Buscar(c => c.loc_id == codigoLocal);

            List<object> parametros = new List<object> { dataInicial, dataFinal == null ? DateTime.MaxValue.Date : dataFinal };
            // Keeps Listar's joins so the Pessoa and PessoaJuridica columns used by the text
            // filter are available, and counts invoice ids.
            var sql = "SELECT count(NotaFiscal.ntf_id) as TotalRegistros \r\n                         FROM NotaFiscal \r\n                         left join SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id) \r\n                         inner join NotaFiscalTransferencia on(NotaFiscalTransferencia.ntf_id = NotaFiscal.ntf_id) \r\n                         left join Pessoa on (Pessoa.pes_id = NotaFiscal.pes_id)\r\n                         left join PessoaJuridica on(PessoaJuridica.pes_id = NotaFiscal.pes_id)\r\n                         left join TipoOperacao on(NotaFiscal.ntf_tipooperacao = TipoOperacao.tip_id) \r\n                         WHERE cast(NotaFiscal.ntf_datainclusao as date) between {0} and {1}";

            // trata o tipo de nota fiscal de tranferencia
            if (tipoNFTransferencia == TipoNFe.tnEntrada)
            {
                sql += " and NotaFiscalTransferencia.loc_id = " + codigoLocal;
                sql += " and NotaFiscal.ntf_status = 1";//Apenas notas aprovadas podem ser importadas

                if (!string.IsNullOrEmpty(situacao))
                {
                    var stNF = string.Empty;
                    foreach (var item in situacao.Split(','))
                    {
                        if (string.IsNullOrEmpty(item))
                            continue;

                        stNF += TextoHelper.RetornaNumeros(item) + ",";
                    }

                    sql += " and NotaFiscalTransferencia.nft_status in(" +
                        stNF.Substring(0, stNF.Length - 1) + ")";
                }
            }
            else
            {
                sql += " and NotaFiscal.loc_id = " + codigoLocal;
                if (!string.IsNullOrEmpty(status))
                {
                    var stNF = string.Empty;
                    foreach (var item in status.Split(','))
                    {
                        if (string.IsNullOrEmpty(item))
                            continue;

                        stNF += TextoHelper.RetornaNumeros(item) + ",";
                    }

                    sql += " and NotaFiscal.ntf_status in(" +
                        stNF.Substring(0, stNF.Length - 1) + ")";
                }
            }

            if (lt != null && lt.lcn_ambienteemissao > 0)
            {
                // Here the environment is a parameter; its placeholder index comes from the list
                // size, which after the two dates makes it {2}.
                parametros.Add(lt.lcn_ambienteemissao);
                sql += " and NotaFiscal.ntf_ambiente = {" + (parametros.Count - 1) + "}";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                parametros.Add("%" + filtro + "%");

                // Placeholder indices follow the current list size: {3} and {4} when the
                // environment was added, {2} and {3} otherwise.
                var pNumeros = "{" + (parametros.Count - 2) + "}";
                var pTexto = "{" + (parametros.Count - 1) + "}";

                // Same match as in Listar, with the CASE inside the equality: an empty digit
                // string compares the number with 0, otherwise the first 37 characters, '%'
                // removed, are cast to decimal(37,0).
                sql += " and (NotaFiscal.ntf_numero = case when " + pNumeros + " = '' then 0 else cast(substring(replace(" + pNumeros + ",'%',''),1,37) as decimal(37,0)) end or NotaFiscal.ntf_chavenfe ilike " + pTexto + " " +
                       "or NotaFiscal.ntf_nomedest ilike " + pTexto + " or Pessoa.pes_nome ilike " + pTexto + " or PessoaJuridica.pej_nomefantasia ilike " + pTexto + " or NotaFiscal.ntf_cnpjcpfdest ilike " + pNumeros + " or PessoaJuridica.pej_cnpj ilike " + pNumeros + ")";
            }

            // A COUNT query without grouping yields exactly one row, so First() reads the total
            // from it.
            return rep.ComandoSql(sql, parametros).First().TotalRegistros;
        }

        /// <summary>
        /// Loads one transfer invoice with its items; the header must have codigoLocal as its
        /// issuing branch, while the items are read by invoice id alone.
        /// </summary>
        public IEnumerable<NotaFiscalTransferenciaDTO> DadosNotaFiscal(long codigoLocal, long codigoNotaFiscal)
        {
            var rep = new RepositoryBase<NotaFiscalTransferenciaDTO>(new MelbeTroContext());
            // localDestino is the transfer's receiving branch; the inner join on SerieFiscal
            // leaves out invoices without a series.
            var sql = " SELECT NotaFiscal.ntf_id, NotaFiscal.loc_id, SerieFiscal.ser_id, SerieFiscal.ser_serie, SerieFiscal.ser_numero,  NotaFiscal.ntf_ambiente, NotaFiscal.ntf_status, NotaFiscal.ntf_dataemissao, NotaFiscal.ntf_numero,  NotaFiscal.ntf_identificadordestino, NotaFiscal.ntf_tipoemissao,  NotaFiscalTransferencia.loc_id as localDestino,  NotaFiscal.ntf_cnpjcpfdest, NotaFiscal.ntf_idestrangeirodest, NotaFiscal.ntf_nomedest, NotaFiscal.ntf_logradourodest,  NotaFiscal.ntf_numeroenderecodest, NotaFiscal.ntf_complementodest, NotaFiscal.ntf_bairrodest, NotaFiscal.ntf_codigoibgemundest,  NotaFiscal.ntf_municipiodest, NotaFiscal.ntf_ufdest, NotaFiscal.ntf_cepdest, NotaFiscal.ntf_bacenpaisdest,  NotaFiscal.ntf_paisdest, NotaFiscal.ntf_telefonedest, NotaFiscal.ntf_iedest, NotaFiscal.ntf_inscsuframadest,  NotaFiscal.ntf_inscmunicipaldest, NotaFiscal.ntf_emaildest, NotaFiscal.ntf_modalidadefrete " +
                        " FROM NotaFiscal " +
                        " inner join NotaFiscalTransferencia on(NotaFiscalTransferencia.ntf_id = NotaFiscal.ntf_id) " +
                        " inner join SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id) " +
                        " WHERE NotaFiscal.loc_id = " + codigoLocal + " AND NotaFiscal.ntf_id = " + codigoNotaFiscal;

            var repIN = new RepositoryBase<NotaFiscalTransferenciaItensDTO>(new MelbeTroContext());
            // Inner joins on Cfop, TributacaoIcms, Produto, nfitempis and NfItemCofins keep only
            // items that have all of those rows; ICMS, IPI and ISSQN details come through left
            // joins and may be absent.
            var sqlIN = "select NotaFiscalItem.nfi_id, NotaFiscalItem.pre_id, NotaFiscalItem.cet_id, NotaFiscalItem.nfi_numeroitem, NotaFiscalItem.nfi_ean, nfi_ncm, " +
                        " NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, Cfop.cfo_descricao, Cfop.cfo_id, NotaFiscalItem.nfi_unidademedida as ump_id, NotaFiscalItem.nfi_qtde, NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete, " +
                        " NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto, NotaFiscalItem.nfi_valoroutros, NotaFiscalItem.nfi_compoevalornota, NotaFiscalItem.nfi_numeropedidocompra, NotaFiscalItem.nfi_itempedidocompra, "+
                        " NotaFiscalItem.nfi_fci, NotaFiscalItem.nfi_informacaoadicional, NotaFiscalItem.pro_id, NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, TributacaoIcms.icm_descricao, Produto.pro_descricao, nfitemicms.nig_cst, nfitemipi.npi_valorbcipi, " +
                        " nfitemipi.npi_percaliquotaipi, nfitemipi.npi_valoripi, nfitemissqn.nfs_valorbc, nfitemissqn.nfs_percissqn, nfitemissqn.nfs_valorissqn, nfitemicms.nig_valorbc, nfitemicms.nig_percicms, nfitemicms.nig_valoricms, " +
                        " nfitempis.nps_cstpis, nfitempis.nps_valorbcpis, NfItemPis.nps_percpis, NfItemPis.nps_valorpis, NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins, " +
                        " nfitemcofins.nco_perccofins, NfItemCofins.nco_valorcofins " +
                        " from NotaFiscalItem inner join Cfop on (Cfop.cfo_cfop = NotaFiscalItem.nfi_cfop) " +
                        " inner join TributacaoIcms on (TributacaoIcms.icm_id = NotaFiscalItem.icm_id) " +
                        " inner join Produto on(produto.pro_id = NotaFiscalItem.pro_id)"+
                        " left join nfitemicms on(nfitemicms.nfi_id = NotaFiscalItem.nfi_id)"+
                        " inner join nfitempis on(nfitempis.nfi_id = NotaFiscalItem.nfi_id)"+
                        " inner join NfItemCofins on(NfItemCofins.nfi_id = NotaFiscalItem.nfi_id) " +
                        " left join nfitemipi on(nfitemipi.nfi_id = NotaFiscalItem.nfi_id)"+
                        " left join nfitemissqn on(nfitemissqn.nfi_id = NotaFiscalItem.nfi_id)"+
                        " where NotaFiscalItem.ntf_id = " + codigoNotaFiscal;

            var returno = rep.ComandoSql(sql).ToList();
            // With no header row, the item query is never run and the empty list is returned.
            if (returno.Count == 0)
                return returno;

            foreach (var i in repIN.ComandoSql(sqlIN))
            {
                // total is quantity times unit price only, without freight, insurance, other
                // charges or discount, unlike valor_total in Listar; e.g. 3 at 4.50 gives 13.50.
                // cst_id and pro_ean copy the ICMS CST and the item EAN into the fields the DTO
                // exposes.
                i.total = i.nfi_qtde * i.nfi_valorunitario;
                i.cst_id = i.nig_cst;
                i.pro_ean = i.nfi_ean;
                // Every item is attached to the first header row.
                returno[0].listaItemNotaFiscal.Add(i);
            }

            return returno;
        }

        /// <summary>
        /// Returns a short item list for one invoice; the inner join on Produto leaves out items
        /// without a product row.
        /// </summary>
        public IQueryable<ListaItensNotaFiscalDTO> ListarItensNotaFiscal(long codigoNotaFiscal)
        {
            var rep = new RepositoryBase<ListaItensNotaFiscalDTO>(new MelbeTroContext());
            var sql = "select NotaFiscalItem.nfi_numeroitem, NotaFiscalItem.nfi_ean, " +
                      "NotaFiscalItem.nfi_unidademedida, NotaFiscalItem.nfi_qtde, NotaFiscalItem.nfi_valorunitario, " +
                      "NotaFiscalItem.pro_id, Produto.pro_descricao " +
                      "from NotaFiscalItem inner join Produto on(Produto.pro_id = NotaFiscalItem.pro_id) where NotaFiscalItem.ntf_id = " + codigoNotaFiscal;



            return rep.ComandoSql(sql);

        }

        /// <summary>
        /// Adds one notification for each user linked to the receiving branch, naming the issuing
        /// branch in the text. The text must stay identical to the one rebuilt in
        /// ExcluirNotificacaoNotaTransferencia, which finds notifications by exact description.
        /// </summary>
        private void GerarNotificacaoNotaTransferencia(long localIdEmissor, long localIdDestinatario)
        {
            var repMongo = new MongoDbRepository<Notificacao>();
            // Uses the service's shared _contexto, whereas the delete method opens its own
            // MelbeTroContext.
            var locRep = new LocalRepository(_contexto);
            var localEmissor = locRep.BuscarPorId(localIdEmissor);
            var localDestinatario = locRep.BuscarPorId(localIdDestinatario);
            // The receiving branch's Usuarios are loaded explicitly so the loop below has them to
            // iterate.
            locRep.carregarDadosRelacionados(localDestinatario, "Usuarios");
            foreach (var usuario in localDestinatario.Usuarios)
            {
                Notificacao n = new Notificacao()
                {
                    loc_id = localIdDestinatario,
                    not_datahora = DateTime.Now,
                    not_icone = "zmdi-alert-circle",
                    not_tipo = 1,
                    usu_id = usuario.usu_id,
                    not_descricao = "Foi emitida uma nota de transferência da empresa " + localEmissor.loc_descricao + " para a sua!",
                    not_acao = "melbetro.notafiscaltransferencia-lista"
                };
                // Each user gets a separate MongoDB document, stamped with the local DateTime.Now
                // that the delete method later compares by day.
                repMongo.Incluir(n);
            }
        }

        /// <summary>
        /// Removes the notifications GerarNotificacaoNotaTransferencia created for a transfer,
        /// matching on receiving branch, user, exact description and day.
        /// </summary>
        private void ExcluirNotificacaoNotaTransferencia(long localIdEmissor, long localIdDestinatario, DateTime dataEmissaoNotaTransferencia)
        {
            var repMongo = new MongoDbRepository<Notificacao>();
            var locRep = new LocalRepository(new MelbeTroContext());
            var localEmissor = locRep.BuscarPorId(localIdEmissor);
            var localDestinatario = locRep.BuscarPorId(localIdDestinatario);
            locRep.carregarDadosRelacionados(localDestinatario, "Usuarios");
            // Rebuilt from the issuing branch's current loc_descricao, so a notification only
            // matches while that description reads the same as when it was written.
            var descricaoNotificacao = "Foi emitida uma nota de transferência da empresa " + localEmissor.loc_descricao + " para a sua!";
            foreach (var usuario in localDestinatario.Usuarios)
            {
                var notificacoes = repMongo.BuscarPor(n => n.loc_id == localIdDestinatario && n.usu_id == usuario.usu_id &&
                                                      n.not_descricao == descricaoNotificacao).ToList();
                foreach (var notificacao in notificacoes)
                {
                    // Only the date part is compared, formatted with the current culture, so every
                    // notification from this issuer to this user dated on the emission day is
                    // removed, including ones written for other transfers that day.
                    if (notificacao.not_datahora.ToShortDateString() == dataEmissaoNotaTransferencia.ToShortDateString())
                    {
                        repMongo.Excluir(notificacao);
                    }
                }
            }
        }
    }
}
