/*
 * Serves the store's payment methods to callers as JSON lists and as single lookups. Every list
 * keeps active methods that belong to the current store (Program.CodigoLocal) or to no store. The
 * first two lists build raw SQL text and run it through ComandoSql. The paged lists pass a filter
 * lambda and a description sort key to ConsultarComPaginacao, and pair that page with a
 * TotalRegistros count in a RetornoPaginacao. Most methods share one repository field; the two
 * default-method lookups open their own.
 */
using Newtonsoft.Json;
using System;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local.Entidades;
using System.Linq;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class FormaPagamentoAppService
    {
        /// <summary>
        /// Created once per service instance over a new BancoDados. Every method except
        /// RetornoFormaPagamentoDinheiro and RetornoFormaPagamentoAntecipacao reads through it.
        /// </summary>
        private RepositorioBase<FormaPagamento> _repositorioFormaPagamento = new RepositorioBase<FormaPagamento>(new MelbeTro.Data.Local.BancoDados());

        /// <summary>
        /// Builds the SQL step by step: base select, optional type exclusion, optional description
        /// filter, then the sort. It returns the rows as a JSON array. Principal methods come first
        /// (fpg_principal desc), then methods sort by description, with fpg_id breaking ties
        /// between equal descriptions.
        /// </summary>
        public string ListaFormaPagamento(string filtro = null, bool listarCreditoLoja = true)
        {
            var loc_id = Program.CodigoLocal;

            // The store condition is bracketed so its OR does not escape the AND with fpg_ativo.
            // Later conditions are appended with " and ..." and rely on this where clause already
            // being open.
            string query = @"select distinct FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_condicaopadrao, FormaPagamento.fpg_principal, 
                            FormaPagamento.fpg_ativo, FormaPagamento.fpg_emiteboleto, FormaPagamento.fpg_imprimecarne, FormaPagamento.fpg_descontopadrao, FormaPagamento.fpg_tipointegracao,
                            FormaPagamento.fpg_usatef, FormaPagamento.fpg_codigofuncaotef
                            from FormaPagamento 
                            where fpg_ativo = 1 and (FormaPagamento.loc_id = " + loc_id + @" or FormaPagamento.loc_id is null) ";

            // The enum value is cast to its number and written into the IN list, so the
            // store-credit type is removed from the result.
            if (!listarCreditoLoja)
                query += " and fpg_tipopagamento not in(" + ((int)FormaPagamento.TiposFormaPagamento.CreditoLoja).ToString() + ") ";

            if (!string.IsNullOrEmpty(filtro))
            {
                // Each single quote in filtro is doubled, so text such as D'Or becomes D''Or and
                // stays inside the LIKE string literal. The % on both sides makes this a substring
                // match.
                query += " and FormaPagamento.fpg_descricao like '%" + filtro.Replace("'", "''") + "%'";
            }

            // The order by must be appended last, after every where condition, or the SQL would be
            // out of order.
            query += " order by fpg_principal desc, fpg_descricao, FormaPagamento.fpg_id";

            var _formaPagamentoList2 = _repositorioFormaPagamento.ComandoSql(query);


            // ToList turns the ComandoSql result into a list before it is serialized.
            return JsonConvert.SerializeObject(_formaPagamentoList2.ToList());
        }

        /// <summary>
        /// Uses the same column list, store condition, filter and sort as ListaFormaPagamento.
        /// Instead of a store-credit switch, it keeps only the fixed set of types listed below.
        /// </summary>
        public string ListaFormaPagamentoRecebimentoParcela(string filtro = null)
        {
            var loc_id = Program.CodigoLocal;

            string query = @"select distinct FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_condicaopadrao, FormaPagamento.fpg_principal, 
                            FormaPagamento.fpg_ativo, FormaPagamento.fpg_emiteboleto, FormaPagamento.fpg_imprimecarne, FormaPagamento.fpg_descontopadrao,FormaPagamento.fpg_tipointegracao,
                            FormaPagamento.fpg_usatef, FormaPagamento.fpg_codigofuncaotef
                            from FormaPagamento 
                            where fpg_ativo = 1 and (FormaPagamento.loc_id = " + loc_id + @" or FormaPagamento.loc_id is null) ";
            // Eight type codes go into the IN list: Dinheiro, Cheque, CartaoCredito, CartaoDebito,
            // ValePresente, ValePresenteCiashop, BoletoCaixa104 and Outros. Any other type, such
            // as CreditoLoja, is left out.
            query += " and fpg_tipopagamento in(" + ((int)FormaPagamento.TiposFormaPagamento.Dinheiro).ToString() + ", " + ((int)FormaPagamento.TiposFormaPagamento.Cheque).ToString() + ", " + ((int)FormaPagamento.TiposFormaPagamento.CartaoCredito).ToString() + ", " + ((int)FormaPagamento.TiposFormaPagamento.CartaoDebito).ToString() + ", " + ((int)FormaPagamento.TiposFormaPagamento.ValePresente).ToString() + ", " + ((int)FormaPagamento.TiposFormaPagamento.ValePresenteCiashop).ToString() + ", " + ((int)FormaPagamento.TiposFormaPagamento.BoletoCaixa104).ToString() + ", " + ((int)FormaPagamento.TiposFormaPagamento.Outros).ToString() + ") ";

            if (!string.IsNullOrEmpty(filtro))
            {
                // Single quotes are doubled here just as in ListaFormaPagamento, so the filter
                // text stays inside the SQL literal.
                query += " and FormaPagamento.fpg_descricao like '%" + filtro.Replace("'", "''") + "%'";
            }

            query += " order by fpg_principal desc, fpg_descricao, FormaPagamento.fpg_id";

            var _formaPagamentoList2 = _repositorioFormaPagamento.ComandoSql(query);


            return JsonConvert.SerializeObject(_formaPagamentoList2.ToList());
        }

        /// <summary>
        /// Returns one page of active methods of the three types below, sorted by description, as
        /// JSON. The page is wrapped with the count of all matching rows.
        /// </summary>
        public string ListaFormaPagtoEntrada(int pagina, int nroRegistros, string ordem, string filtro = null)
        {
            var loc_id = Program.CodigoLocal;

            // The filter lambdas test fpg_tipopagamento against this array, so only these three
            // codes pass.
            int[] tipos_pagamento = new int[]{
                (int)FormaPagamento.TiposFormaPagamento.Dinheiro,
                (int)FormaPagamento.TiposFormaPagamento.ValePresente,
                (int)FormaPagamento.TiposFormaPagamento.ValePresenteCiashop                
            };

            // The same predicate is written again in the TotalRegistros call below. Change both
            // together, or total will not match the rows the pages can return.
            IQueryable<FormaPagamento> formaPagamentoLista = _repositorioFormaPagamento.ConsultarComPaginacao(pagina, nroRegistros,
                c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_ativo == true && tipos_pagamento.Contains(c.fpg_tipopagamento) && c.fpg_descricao.Contains(filtro),
                v => v.fpg_descricao
                );

            // total is the count of every matching row, not only of the returned page.
            return JsonConvert.SerializeObject(new RetornoPaginacao<FormaPagamento>
            {
                dados = formaPagamentoLista,
                total = _repositorioFormaPagamento.TotalRegistros(c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_ativo == true && tipos_pagamento.Contains(c.fpg_tipopagamento) && c.fpg_descricao.Contains(filtro))
            });
        }

        /// <summary>
        /// Three inputs pick one of eight queries. A non-empty filtro adds a description substring
        /// test. listarValePresente false drops the Ciashop type. listarCreditoLoja false drops
        /// CreditoLoja and LinxPayCreditoLoja. Every branch also drops inactive methods and those
        /// with fpg_quitacaoantecipacao set, and sorts by description.
        /// </summary>
        public string ListaFormaPagamentoPaginacao(int pagina, int nroRegistros, string ordem, string filtro = null, bool listarCreditoLoja = true, bool listarValePresente = true)
        {
            var loc_id = Program.CodigoLocal;
            IQueryable<FormaPagamento> formaPagamentoLista;

            // Every branch limits the list to the current store or shared methods (null loc_id).
            if (listarCreditoLoja)
            {
                // This branch keeps store-credit types; the nested checks decide the description
                // test and whether Ciashop is dropped.
                if (!string.IsNullOrEmpty(filtro))
                {
                    if (listarValePresente)
                    {
                        formaPagamentoLista = _repositorioFormaPagamento.ConsultarComPaginacao(pagina, nroRegistros,
                        c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_descricao.Contains(filtro) && c.fpg_ativo == true && c.fpg_quitacaoantecipacao == false,
                        v => v.fpg_descricao
                        );
                    }
                    else
                    {
                        // Same as the branch above, but it also removes the Ciashop type.
                        formaPagamentoLista = _repositorioFormaPagamento.ConsultarComPaginacao(pagina, nroRegistros,
                        c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_descricao.Contains(filtro) && c.fpg_ativo == true && c.fpg_quitacaoantecipacao == false && c.fpg_tipopagamento != (int)FormaPagamento.TiposFormaPagamento.Ciashop,
                        v => v.fpg_descricao
                        );
                    }
                }
                else
                {
                    if (listarValePresente)
                    {
                        formaPagamentoLista = _repositorioFormaPagamento.ConsultarComPaginacao(pagina, nroRegistros,
                        c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_ativo == true && c.fpg_quitacaoantecipacao == false,
                        v => v.fpg_descricao
                        );
                    }
                    else
                    {
                        formaPagamentoLista = _repositorioFormaPagamento.ConsultarComPaginacao(pagina, nroRegistros,
                        c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_ativo == true && c.fpg_quitacaoantecipacao == false && c.fpg_tipopagamento != (int)FormaPagamento.TiposFormaPagamento.Ciashop,
                        v => v.fpg_descricao
                        );
                    }
                }

            }
            else
            {
                // This branch drops CreditoLoja and LinxPayCreditoLoja; the nested checks decide
                // the description test and whether Ciashop is dropped.
                if (!string.IsNullOrEmpty(filtro))
                {
                    if (listarValePresente)
                    {
                        formaPagamentoLista = _repositorioFormaPagamento.ConsultarComPaginacao(pagina, nroRegistros,
                            c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_descricao.Contains(filtro) && c.fpg_ativo == true && c.fpg_quitacaoantecipacao == false && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.CreditoLoja && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.LinxPayCreditoLoja,
                            v => v.fpg_descricao
                            );
                    }
                    else
                    {
                        formaPagamentoLista = _repositorioFormaPagamento.ConsultarComPaginacao(pagina, nroRegistros,
                            c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_descricao.Contains(filtro) && c.fpg_ativo == true && c.fpg_quitacaoantecipacao == false && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.CreditoLoja && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.LinxPayCreditoLoja && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.Ciashop,
                            v => v.fpg_descricao
                            );
                    }
                }
                else
                {
                    if (listarValePresente)
                    {
                        formaPagamentoLista = _repositorioFormaPagamento.ConsultarComPaginacao(pagina, nroRegistros,
                        c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_ativo == true && c.fpg_quitacaoantecipacao == false && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.CreditoLoja && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.LinxPayCreditoLoja,
                        v => v.fpg_descricao
                        );
                    }
                    else
                    {
                        // This is the narrowest case: it removes both store-credit types and
                        // Ciashop, with no description test.
                        formaPagamentoLista = _repositorioFormaPagamento.ConsultarComPaginacao(pagina, nroRegistros,
                        c => (c.loc_id == loc_id || c.loc_id == null) && c.fpg_ativo == true && c.fpg_quitacaoantecipacao == false && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.CreditoLoja && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.LinxPayCreditoLoja && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.Ciashop,
                        v => v.fpg_descricao
                        );
                    }
                }
            }


            // The page chosen by the branches above becomes dados; total is filled separately
            // below.
            var retorno = new RetornoPaginacao<FormaPagamento>();
            retorno.dados = formaPagamentoLista;

            // total counts the methods that the same store, type and filtro conditions allow.
            var semFiltro = string.IsNullOrEmpty(filtro);
            // One predicate covers all eight branches by turning each switch into an OR. For
            // example, with listarCreditoLoja false, listarValePresente true and filtro "cart", it
            // counts active, non-advance methods of this store or of no store whose description
            // contains "cart" and whose type is neither CreditoLoja nor LinxPayCreditoLoja.
            retorno.total = _repositorioFormaPagamento.TotalRegistros(c => (c.loc_id == loc_id || c.loc_id == null) && (semFiltro || c.fpg_descricao.Contains(filtro)) && c.fpg_ativo == true && c.fpg_quitacaoantecipacao == false && (listarValePresente || c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.Ciashop) && (listarCreditoLoja || (c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.CreditoLoja && c.fpg_tipopagamento != (Int32)FormaPagamento.TiposFormaPagamento.LinxPayCreditoLoja)));

            return JsonConvert.SerializeObject(retorno);
        }

        /// <summary>
        /// Returns the first cash method flagged fpg_padraosistema, or null when none matches. No
        /// store or active condition is applied. It builds its own repository over a new BancoDados
        /// instead of using the field.
        /// </summary>
        public FormaPagamento RetornoFormaPagamentoDinheiro()
        {
            RepositorioBase<FormaPagamento> _repositorioFormaPagamento = new RepositorioBase<FormaPagamento>(new MelbeTro.Data.Local.BancoDados());
            return _repositorioFormaPagamento.Consultar<FormaPagamento>(c => c.fpg_tipopagamento == (int)FormaPagamento.TiposFormaPagamento.Dinheiro && c.fpg_padraosistema == true, null).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first method with fpg_quitacaoantecipacao set, or null. This is the same
        /// flag the paged list excludes. No store or active condition is applied.
        /// </summary>
        public FormaPagamento RetornoFormaPagamentoAntecipacao()
        {
            RepositorioBase<FormaPagamento> _repositorioFormaPagamento = new RepositorioBase<FormaPagamento>(new MelbeTro.Data.Local.BancoDados());
            return _repositorioFormaPagamento.Consultar<FormaPagamento>(c => c.fpg_quitacaoantecipacao == true, null).FirstOrDefault();
        }

        /// <summary>
        /// Serializes whatever BuscarPorId returns for this id.
        /// </summary>
        public string BuscarFormaPagamento(long idFormaPagamento)
        {
            return JsonConvert.SerializeObject(_repositorioFormaPagamento.BuscarPorId(idFormaPagamento));
        }

        /// <summary>
        /// Returns the entity itself rather than its JSON, for callers that work with
        /// FormaPagamento directly.
        /// </summary>
        public FormaPagamento GetFormaPagamento(long idFormaPagamento)
        {
            return _repositorioFormaPagamento.BuscarPorId(idFormaPagamento);
        }

        public int RetornaTipoPagamento( long idFormaPagamento)
        {
            // Reads fpg_tipopagamento straight off the entity BuscarPorId returns.
            return _repositorioFormaPagamento.BuscarPorId(idFormaPagamento).fpg_tipopagamento;
        }
    }
}
