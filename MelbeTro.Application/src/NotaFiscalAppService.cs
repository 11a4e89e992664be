/*
 * Lists and looks up fiscal notes (NotaFiscal) for one loc_id, either through repository
 * predicates or through SQL built by hand and run with ComandoSql. The SQL methods grow a query
 * string step by step. Fixed values such as codigoLocal are interpolated directly, while caller
 * values are appended to parametros and referenced by a {n} placeholder equal to their index. Each
 * {n} must therefore be written right after its value is added. Each SQL method reads the local's
 * LocalConfigNFe and, when one is found, can restrict notes to its lcn_ambienteemissao. Listar
 * then fills each row's operation description and payment forms in memory before returning.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Linq.Expressions;
using System.Xml.Serialization;
using MelbeTro.Agents.NFe;
using MelbeTro.Agents;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {
        /// <summary>
        /// Of these methods, only BuscarNotaFiscalPorGuid reads from this context; the others each
        /// open a new MelbeTroContext.
        /// </summary>
        private MelbeTroContext _contexto;
        int TextoRegular = 0;
        iTextSharp.text.Document DocumentoPdf;
        iTextSharp.text.Font arial = FontFactory.GetFont("Arial");
        int TextoNegrito = 1;

        public NotaFiscalAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        ///<summary>
        ///Buscar Nota Fiscal por chave de acesso
        ///</summary>
        public NotaFiscal BuscarNotaFiscalPorChaveAcesso(long codigoLocal, string chaveNFe)
        {
            // Opens its own new context instead of using _contexto. It matches on both loc_id and
            // the access key, so the same key under another local is not returned.
            return new NotaFiscalRepository(new MelbeTroContext()).Buscar(nf => nf.loc_id == codigoLocal && nf.ntf_chavenfe == chaveNFe);
        }

        public NotaFiscal BuscarNotaFiscalPorGuid(long codigoLocal, Guid guid)
        {
            var repositorio = new NotaFiscalRepository(_contexto);
            // FirstOrDefault returns null when no note of this local has the guid.
            return repositorio.Consultar(n => n.loc_id == codigoLocal && n.ntf_guid == guid).FirstOrDefault();
        }

        /// <summary>
        /// Returns the DTOs straight from ComandoSql, without the per-row enrichment that Listar
        /// does.
        /// </summary>
        public IQueryable<NotaFiscalParaInutilizacaoDTO> ListarRejeitadasInutilizacao(long codigoLocal)
        {
            var contexo = new MelbeTroContext();
            var repositorio = new RepositoryBase<NotaFiscalParaInutilizacaoDTO>(contexo);

            // Null when the local has no NFe config; in that case no environment filter is added
            // below.
            MelbeTro.Domain.Entities.LocalConfigNFe localConfigNFe = new LocalConfigNFeRepository(contexo).Buscar(c => c.loc_id == codigoLocal);

            // Selects the local's notes with ntf_status 4 and ntf_nroinutilizadosefaz false. For
            // an inner join, conditions in the ON clause filter the same way a WHERE would.
            string sql = $@"SELECT NotaFiscal.ser_id, NotaFiscal.ntf_numero, SerieFiscal.ser_serie, SerieFiscal.ser_numero, SerieFiscal.mdf_id, 
                    NotaFiscal.ntf_datainclusao FROM NotaFiscal 
                    INNER JOIN SerieFiscal ON (SerieFiscal.ser_id = NotaFiscal.ser_id) AND NotaFiscal.loc_id = {codigoLocal} AND NotaFiscal.ntf_status = 4 AND NotaFiscal.ntf_nroinutilizadosefaz = false";

            if (localConfigNFe != null)
            {
                // Unlike Listar, the environment filter is added whenever a config exists, even
                // when lcn_ambienteemissao is 0.
                sql += " and NotaFiscal.ntf_ambiente = " + localConfigNFe.lcn_ambienteemissao.ToString();
            }
            sql += " ORDER BY NotaFiscal.ntf_datainclusao DESC";
            // No parameter list is passed, since every value here is interpolated into the text.
            return repositorio.ComandoSql(sql);
        }

        public IQueryable<NotaFiscalParaInutilizacaoDTO> ListarNfEmDigitacaoInutilizacao(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var contexo = new MelbeTroContext();
            var repositorio = new RepositoryBase<NotaFiscalParaInutilizacaoDTO>(contexo);

            MelbeTro.Domain.Entities.LocalConfigNFe localConfigNFe = new LocalConfigNFeRepository(contexo).Buscar(c => c.loc_id == codigoLocal);

            List<object> parametros = new List<object>();

            // Same query as ListarRejeitadasInutilizacao, but for notes with ntf_status 0.
            string sql = $@"SELECT NotaFiscal.ser_id, NotaFiscal.ntf_numero, SerieFiscal.ser_serie, SerieFiscal.ser_numero, SerieFiscal.mdf_id, 
                    NotaFiscal.ntf_datainclusao FROM NotaFiscal 
                    INNER JOIN SerieFiscal ON (SerieFiscal.ser_id = NotaFiscal.ser_id) AND NotaFiscal.loc_id = {codigoLocal} AND NotaFiscal.ntf_status = 0 AND NotaFiscal.ntf_nroinutilizadosefaz = false";

            if (localConfigNFe != null)
            {
                sql += " AND NotaFiscal.ntf_ambiente = " + localConfigNFe.lcn_ambienteemissao.ToString();
            }
            if (dataInicial != null)
            {
                parametros.Add(dataInicial.Value.Date);
                // The triple braces in the interpolated string emit a literal placeholder. With
                // only dataInicial given, parametros.Count is 1 and the SQL gets '> {0}'. The
                // comparison is strict, so notes from the start day itself are left out, while the
                // end day below is kept by '<='. .Date drops the time part.
                sql += $" AND CAST(NotaFiscal.ntf_datainclusao as Date) > {{{parametros.Count - 1}}}";
            }
            if (dataFinal != null)
            {
                parametros.Add(dataFinal.Value.Date);
                // The index depends on what was added before: with both dates this becomes {1},
                // with only dataFinal it becomes {0}.
                sql += $" AND CAST(NotaFiscal.ntf_datainclusao as Date) <= {{{parametros.Count - 1}}}";
            }

            sql += " ORDER BY NotaFiscal.ntf_datainclusao DESC";
            return repositorio.ComandoSql(sql, parametros);
        }

        // lista de todas as notas(pré-venda, entrada e venda)
        public IQueryable<ListaNotaFiscalDTO> Listar(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null, string status = null, string finalidade = null, string tipoNota = null, string vendedor = null, string operacaoFiscal = null, string filtro = null, string formaPagamento = null, string condicaoPagamento = null, string modeloNota = null, string ordem = null, int? pagina = null, int? nroRegistros = null, string produtos = null)
        {
            // Runs one main query plus one payment-form query per returned row, each on a new
            // context.
            var contexo = new MelbeTroContext();
            var repositorio = new RepositoryBase<ListaNotaFiscalDTO>(contexo);

            Domain.Entities.LocalConfigNFe localConfigNFe = new LocalConfigNFeRepository(contexo).Buscar(c => c.loc_id == codigoLocal);

            List<object> parametros = new List<object>();
            // Both dates are always added so that the placeholders {0} and {1} keep their
            // positions. Without a value, the start is the minimum date and the end the maximum date.
            parametros.Add(dataInicial != null ? dataInicial : new DateTime().ToLocalTime());
            parametros.Add(dataFinal != null ? dataFinal : DateTime.MaxValue.Date);

            // DISTINCT collapses the duplicates from the left join to NotaFiscalFormaPgto, which
            // yields one row per payment form of a note. valor_total comes from the database
            // function f_valortotalnota, and vendedor from a subquery on the note's ven_id.
            string sql = $@"SELECT distinct NotaFiscal.ntf_id, NotaFiscal.ntf_status, NotaFiscal.ntf_ambiente, NotaFiscal.ntf_numero, NotaFiscal.ntf_cnpjcpfdest, NotaFiscal.ntf_nomedest, NotaFiscal.ntf_serie, SerieFiscal.ser_serie, NotaFiscal.pes_id, NotaFiscal.ntf_modelo,
                 SerieFiscal.ser_emitentedocumento,SerieFiscal.ser_id, SerieFiscal.mdf_id,modelodocfiscal.mdf_descricao, NotaFiscal.ntf_dataemissao, NotaFiscal.ntf_tipooperacao, NotaFiscal.ntf_tipoNota, NotaFiscal.ntf_cstat, NotaFiscal.ntf_xmotivo,
                 NotaFiscal.ntf_nroinutilizadosefaz, NotaFiscal.ntf_chavenfe, NotaFiscal.ntf_finalidade, NotaFiscal.ope_id, TipoOperacao.tip_descricao,  NotaFiscalTransferencia.nft_entrada, NotaFiscal.ntf_docfiscal, NotaFiscal.odc_id,--NfeCteReferenciada.dfr_id,
                 (select f_valortotalnota(NotaFiscal.ntf_id)) as valor_total,
                 (select pes_nome from pessoa left join vendedor on(vendedor.ven_id = notafiscal.ven_id) where pessoa.pes_id = vendedor.pes_id)as vendedor
                 FROM NotaFiscal
                 left join SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id)
                 left join modelodocfiscal on (NotaFiscal.ntf_modelo = modelodocfiscal.mdf_id)
                 left join Pessoa on (Pessoa.pes_id = NotaFiscal.pes_id)
                 left join PessoaFisica on(PessoaFisica.pes_id = NotaFiscal.pes_id)
                 left join PessoaJuridica on(PessoaJuridica.pes_id = NotaFiscal.pes_id)
                 left join OperacaoFiscal on(OperacaoFiscal.ope_id = NotaFiscal.ope_id)
                 left join TipoOperacao on (TipoOperacao.tip_id = OperacaoFiscal.tip_id)
                 left join NotaFiscalTransferencia on (NotaFiscalTransferencia.ntf_id = NotaFiscal.ntf_id)
                 --left join NfeCteReferenciada on(NfeCteReferenciada.dfr_chave = NotaFiscal.ntf_chavenfe)
                 left join NotaFiscalFormaPgto on (NotaFiscalFormaPgto.ntf_id = NotaFiscal.ntf_id)
                 WHERE NotaFiscal.loc_id = {codigoLocal}";

            if (string.IsNullOrEmpty(filtro))
            {
                // The date range applies only when no text filter is given, so a text search
                // covers all dates. Indexes 0 and 1 stay in parametros either way, so later
                // placeholders start at 2.
                sql += " AND cast(NotaFiscal.ntf_datainclusao as Date) between {0} and {1}";
            }

            if (localConfigNFe != null && localConfigNFe.lcn_ambienteemissao > 0) // se o parâmetro Ambiente(produção/homologação) da empresa não está vazio, verifica se o parâmetro Ambiente da nota é igual ao da empresa
            {
                // Example: with no other parameters added yet, this is index 2 and the SQL gets
                // 'ntf_ambiente = {2}'.
                parametros.Add(localConfigNFe.lcn_ambienteemissao);
                sql += $" and NotaFiscal.ntf_ambiente = {{{parametros.Count - 1}}}";
            }

            //filtro da combobox status
            if (!string.IsNullOrEmpty(status))
            {
                string valores = null;
                foreach (string s in status.Split(','))
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        // Only the digits of each item reach the SQL, because these values are
                        // concatenated into the IN list rather than passed as parameters. An input
                        // made only of commas leaves valores null, and Substring then throws.
                        valores += s.RetornaNumeros() + ",";
                    }
                }
                // For status '1,,4', the empty item is skipped, valores becomes '1,4,', and
                // Substring drops the trailing comma to give 'ntf_status in(1,4)'.
                sql += $" and NotaFiscal.ntf_status in({valores.Substring(0, valores.Length - 1)})";
            }

            //filtro da combobox finalidade
            if (!string.IsNullOrEmpty(finalidade))
            {
                string valores = null;
                foreach (string s in finalidade.Split(','))
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        valores += s.RetornaNumeros() + ",";
                    }
                }
                // Built like the status list: unquoted values joined by commas, with the last
                // comma removed.
                sql += $" and NotaFiscal.ntf_finalidade in({valores.Substring(0, valores.Length - 1)})";
            }

            //filtro da combobox tiponota
            if (!string.IsNullOrEmpty(tipoNota))
            {
                string valores = null;
                foreach (string s in tipoNota.Split(','))
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        valores += s.RetornaNumeros() + ",";
                    }
                }
                sql += $" and NotaFiscal.ntf_tiponota in({valores.Substring(0, valores.Length - 1)})";
            }

            //filtra campos específicos por estratégia
            if (!string.IsNullOrEmpty(vendedor))
            {
                // Convert.ToInt64 throws FormatException for non-numeric text, so a bad id makes
                // the whole call fail rather than being ignored.
                parametros.Add(Convert.ToInt64(vendedor));
                sql += $" and NotaFiscal.ven_id = {{{parametros.Count - 1}}}";
            }
            if (!string.IsNullOrEmpty(operacaoFiscal))
            {
                parametros.Add(Convert.ToInt64(operacaoFiscal));
                sql += $" and NotaFiscal.ope_id = {{{parametros.Count - 1}}}";
            }
            if (!string.IsNullOrEmpty(formaPagamento))
            {
                parametros.Add(Convert.ToInt64(formaPagamento));
                // Filters on the joined payment rows: a note qualifies if any of its payment forms
                // matches, and DISTINCT keeps it once.
                sql += $" and NotaFiscalFormaPgto.fpg_id = {{{parametros.Count - 1}}}";
            }
            if (!string.IsNullOrEmpty(condicaoPagamento))
            {
                parametros.Add(Convert.ToInt64(condicaoPagamento));
                sql += $" and NotaFiscalFormaPgto.cpg_id = {{{parametros.Count - 1}}}";
            }
            if (!string.IsNullOrEmpty(modeloNota))
            {
                string valores = null;
                foreach (string s in modeloNota.Split(','))
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        // Model values are quoted, so ntf_modelo is compared as text; for example,
                        // '1,2' gives in('1','2').
                        valores += "'" + s.RetornaNumeros() + "',";
                    }
                }
                sql += $" and NotaFiscal.ntf_modelo in({valores.Substring(0, valores.Length - 1)})";
            }
            if (!string.IsNullOrEmpty(produtos))
            {
                string valores = null;
                foreach (string s in produtos.Split(','))
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        valores += "'" + s.RetornaNumeros() + "',";
                    }
                }
                // EXISTS keeps a note if any of its items has one of the listed pro_id values,
                // without adding item rows to the result.
                sql += $" and exists (select 1 from NotaFiscalItem where Notafiscal.ntf_id = NotaFiscalItem.ntf_id and NotaFiscalItem.pro_id in ({valores.Substring(0, valores.Length - 1)}))";
            }

            if (!string.IsNullOrEmpty(filtro)) //busca do texto informado em campos específicos
            {
                // Two parameters are added. The one at Count-2 is the RetornaNumeros form of the
                // text plus '%', or an empty string when that form is empty. The one at Count-1 is
                // the whole text wrapped in '%'.
                parametros.Add(!string.IsNullOrEmpty(filtro.RetornaNumeros()) ? filtro.RetornaNumeros() + "%" : "");
                parametros.Add("%" + filtro + "%");
                // ntf_numero is compared with the number form after '%' is stripped and the result
                // is cut to 37 characters. With no wildcards left, ilike acts as a
                // case-insensitive equality. Example: filtro 'ab12' with RetornaNumeros giving
                // '12' matches note number 12, any CNPJ, CPF or RG starting with 12, and any name
                // or key containing 'ab12'.
                sql +=
                $" and (cast(NotaFiscal.ntf_numero as text) ilike (substring(replace({{{parametros.Count - 2}}},'%',''),1,37)) or NotaFiscal.ntf_chavenfe ilike {{{parametros.Count - 1}}}" +
                $" or NotaFiscal.ntf_nomedest ilike {{{parametros.Count - 1}}} or Pessoa.pes_nome ilike {{{parametros.Count - 1}}} ";
                sql +=
                $" or PessoaJuridica.pej_nomefantasia ilike {{{parametros.Count - 1}}} or PessoaJuridica.pej_cnpj ilike {{{parametros.Count - 2}}} or PessoaFisica.pef_cpf ilike {{{parametros.Count - 2}}}" +
                $" or PessoaFisica.pef_rg ilike {{{parametros.Count - 2}}} or PessoaFisica.pef_apelido ilike {{{parametros.Count - 1}}} ";
                // The seller name is matched through a correlated subquery limited to the note's
                // loc_id. The final parenthesis closes the OR group opened above.
                sql +=
                $" or (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = NotaFiscal.loc_id and Vendedor.ven_id = NotaFiscal.ven_id and Pessoa.pes_id = Vendedor.pes_id) ilike {{{parametros.Count - 1}}}) ";
            }

            if (!string.IsNullOrEmpty(ordem))
            {
                // The first character of ordem is the direction sign and is skipped. The rest
                // keeps only letters, digits, '_' and '.'; for example, '-ntf_numero' gives the
                // column 'ntf_numero' with DESC.
                string colunaOrdem = new string(ordem.Substring(1, ordem.Length - 1).Where(c => char.IsLetterOrDigit(c) || c == '_' || c == '.').ToArray());
                // Emission date descending always comes first, so the requested column only orders
                // notes that share an emission date. Any first character other than '-' means
                // ascending.
                sql += " ORDER BY NotaFiscal.ntf_dataemissao desc," + colunaOrdem + " " + (ordem[0] == '-' ? "DESC" : "ASC");
                if (pagina != null && nroRegistros != null)
                {
                    // pagina is 1-based: pagina 3 with 20 records gives OFFSET 40 ROWS FETCH NEXT
                    // 20 ROWS ONLY. Paging is applied only when ordem is given.
                    sql += " OFFSET " + ((pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }
            List<ListaNotaFiscalDTO> listaNotaFiscal = new List<ListaNotaFiscalDTO>();
            
            // The rows are read and adjusted here, so the returned IQueryable wraps an in-memory
            // list. Any later query operators run in memory, not in the database.
            foreach (ListaNotaFiscalDTO notaFiscal in repositorio.ComandoSql(sql, parametros))
            {
                // Empty when ope_id holds no value. Rows that do have an operation keep
                // tip_descricao from the TipoOperacao join.
                if (string.IsNullOrEmpty(notaFiscal.ope_id.ToString())) // verifica se tem operação fiscal relacionada. Se não tiver traz o tipo de operação do csosn/cst
                {
                    // A row without an operation and with a null type falls through to the
                    // entry/exit description.
                    if (notaFiscal.ntf_tiponota == (int)TipoNota.Transferencia)
                    {
                        // Here 0 means entry; every other value gives the exit text.
                        if (notaFiscal.ntf_tipooperacao == 0) // verifica se é entrada ou saída e retorna texto
                        {
                            notaFiscal.tip_descricao = "Transferência Entrada";
                        }
                        else
                        {
                            notaFiscal.tip_descricao = "Transferência Saída";
                        }
                    }
                    else if (notaFiscal.ntf_tiponota == (int)TipoNota.Consumidor) // verifica se é nota consumidor NFCe e retorna texto
                    {
                        notaFiscal.tip_descricao = EnumHelper.retornaDescricao(TipoNota.Consumidor);
                    }
                    else if (notaFiscal.ntf_tiponota == (int)TipoNota.NenhumaNfe) // verifica se é Nenhuma Nfe(Somente impressão) e retorna texto
                    {
                        notaFiscal.tip_descricao = EnumHelper.retornaDescricao(TipoNota.NenhumaNfe);
                    }
                    else if (notaFiscal.ntf_tiponota == (int)TipoNota.Produtor) // verifica se é nota produtor Nf Produtor Rural e retorna texto
                    {
                        notaFiscal.tip_descricao = EnumHelper.retornaDescricao(TipoNota.Produtor);
                    }
                    else // se não for nenhumas das opções acima então a nota é normal(pré-venda, venda, entrada)
                    {
                        // Gives the entry text only when ntf_tipooperacao equals
                        // TipoNFe.tnEntrada, and the exit text otherwise.
                        notaFiscal.tip_descricao = notaFiscal.ntf_tipooperacao == (int)TipoNFe.tnEntrada ? EnumHelper.retornaDescricao(TipoNFe.tnEntrada) : EnumHelper.retornaDescricao(TipoNFe.tnSaida);
                    }
                }

                //lista formas de pagamento 
                RepositoryBase<NotaFiscalFormaPgtoDTO> repositorioFormas = new RepositoryBase<NotaFiscalFormaPgtoDTO>(new MelbeTroContext());
                // Issues one query per note, with the ntf_id read from the database row
                // interpolated directly.
                string sqlFormas = $@"select NotaFiscalFormaPgto.nfp_id, NotaFiscalFormaPgto.ntf_id, NotaFiscalFormaPgto.fpg_id, FormaPagamento.fpg_descricao,FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_imprimecarne, NotaFiscalFormaPgto.cpg_id, CondicaoPagamento.cpg_descricao,NotaFiscalFormaPgto.nfp_valor from NotaFiscalFormaPgto 
                                    left join FormaPagamento on(FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id) 
                                    left join CondicaoPagamento on(CondicaoPagamento.cpg_id = NotaFiscalFormaPgto.cpg_id) 
                                    where NotaFiscalFormaPgto.ntf_id = {notaFiscal.ntf_id}";
                // ToList runs the query at once, so formasPgto holds loaded rows rather than a
                // deferred query.
                notaFiscal.formasPgto = repositorioFormas.ComandoSql(sqlFormas).ToList();

                listaNotaFiscal.Add(notaFiscal);
            }
            return listaNotaFiscal.AsQueryable();
        }
    }
}
