/*
 * Reads payment conditions from the local database through RepositorioBase and returns them to
 * callers as JSON strings. The list queries join CondicaoPagamento with FormaPgtoCondicaoPgto, so
 * only active conditions linked to the given payment form come back, optionally narrowed by a
 * description filter. The paged variant runs the filter twice: once with limit and offset for the
 * page rows, and once through TotalRegistrosCondicaoRelacionadaPaginacao for the overall count, so
 * both queries must keep identical where clauses. Installment rows and a single condition by id
 * are read by separate methods.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class CondicaoPagamentoAppService
    {
        /// <summary>
        /// Shared by the listing methods and BuscarCondicaoPagamento, with its own BancoDados per
        /// service instance. The count and installment queries build separate repositories for
        /// their own row types.
        /// </summary>
        private RepositorioBase<CondicaoPagamento> _repositorioCondicaoPagamento = new RepositorioBase<CondicaoPagamento>(new BancoDados());

        /// <summary>
        /// Método para listar as condições relacionadas a uma forma de pagto.
        /// </summary>
        /// <param name="fpg_id"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public string ListaCondicaoRelacionada(long fpg_id, string filtro = null)
        {
            string sqlExecutado = @"select CondicaoPagamento.cpg_id, CondicaoPagamento.cpg_descricao, 
                                  CondicaoPagamento.cpg_descontopadrao, 
                                  CondicaoPagamento.cpg_percentualjuros, CondicaoPagamento.cpg_ativo 
                           from CondicaoPagamento
                           inner join FormaPgtoCondicaoPgto on(FormaPgtoCondicaoPgto.cpg_id = CondicaoPagamento.cpg_id)
                           where CondicaoPagamento.cpg_ativo = 1 and FormaPgtoCondicaoPgto.fpg_id = " + fpg_id.ToString();
            // An empty or null filter adds no condition, so every active linked condition is
            // returned. Otherwise single quotes are doubled to keep the text inside the SQL
            // literal: d'agua becomes d''agua and matches descriptions containing d'agua.
            if (!string.IsNullOrEmpty(filtro))
            {
                sqlExecutado += " and CondicaoPagamento.cpg_descricao like '%" + filtro.Replace("'", "''") + "%'";
            }

            return JsonConvert.SerializeObject(_repositorioCondicaoPagamento.ComandoSql(sqlExecutado).ToList());
        }

        /// <summary>
        /// Método para retornar uma lista de condicoes a partir de uma forma de pagto.
        /// </summary>
        /// <param name="pagina"></param>
        /// <param name="nroRegistros"></param>
        /// <param name="ordem"></param>
        /// <param name="idFormaPagamento"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public string ListaCondicaoRelacionadaPaginacao(int pagina, int nroRegistros, string ordem, long idFormaPagamento, string filtro = null)
        {
            string sqlExecutado = @"select CondicaoPagamento.cpg_id, CondicaoPagamento.cpg_descricao, 
                                  CondicaoPagamento.cpg_descontopadrao, 
                                  CondicaoPagamento.cpg_percentualjuros, CondicaoPagamento.cpg_ativo 
                           from CondicaoPagamento
                           inner join FormaPgtoCondicaoPgto on(FormaPgtoCondicaoPgto.cpg_id = CondicaoPagamento.cpg_id)
                           where CondicaoPagamento.cpg_ativo = 1 and FormaPgtoCondicaoPgto.fpg_id = " + idFormaPagamento.ToString();
            if (!string.IsNullOrEmpty(filtro))
            {
                sqlExecutado += " and CondicaoPagamento.cpg_descricao like '%" + filtro.Replace("'", "''") + "%'";
            }
            // Pages start at 1. For example, pagina 3 with nroRegistros 10 yields limit 10
            // offset(2 * 10), which is rows 21 to 30, and pagina 1 gives offset 0. Rows are
            // ordered by description.
            sqlExecutado = sqlExecutado + @" order by CondicaoPagamento.cpg_descricao
                      limit " + nroRegistros.ToString() + " offset(" + (pagina - 1).ToString() + " * " + nroRegistros.ToString() + ")";

            var result = _repositorioCondicaoPagamento.ComandoSql(sqlExecutado).ToList();

            // The total is counted without limit, so the caller gets the full number of matches
            // together with one page of rows.
            RetornoPaginacao<CondicaoPagamento> resultado = new RetornoPaginacao<CondicaoPagamento>()
            {
                dados = result,
                total = this.TotalRegistrosCondicaoRelacionadaPaginacao(idFormaPagamento, filtro)
            };

            return JsonConvert.SerializeObject(resultado);
        }

        /// <summary>
        /// Método privado para retornar a quantidade de registros relacionados a uma condição e forma de pagto.
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns></returns>
        private int TotalRegistrosCondicaoRelacionadaPaginacao(long idFormaPagamento, string filtro = null)
        {
            string sqlExecutado = @"select count(CondicaoPagamento.cpg_id) as total
                            from CondicaoPagamento
                            inner join FormaPgtoCondicaoPgto on(FormaPgtoCondicaoPgto.cpg_id = CondicaoPagamento.cpg_id)
                            where CondicaoPagamento.cpg_ativo = 1 and FormaPgtoCondicaoPgto.fpg_id = " + idFormaPagamento.ToString();
            if (!string.IsNullOrEmpty(filtro))
            {
                sqlExecutado += " and CondicaoPagamento.cpg_descricao like '%" + filtro.Replace("'", "''") + "%'";
            }

            // Count results map onto TotalRegistrosDTO, so this repository is typed for it. The
            // result is read from the single row the aggregate query returns.
            RepositorioBase<TotalRegistrosDTO> repositorioCondicaoPagamento = new RepositorioBase<TotalRegistrosDTO>(new BancoDados());
            return repositorioCondicaoPagamento.ComandoSql(sqlExecutado).First().total;
        }

        /// <summary>
        /// Método para retornar uma lista de parcelas de um plano.
        /// </summary>
        /// <param name="cpg_id"></param>
        /// <returns></returns>
        public string ListaParcelasCondicao(long cpg_id)
        {
            RepositorioBase<Parcelamento> repositorioCondicaoPagamento = new RepositorioBase<Parcelamento>(new BancoDados());
            // The condition's installments come back in ascending order of pcl_numeroparcela,
            // which is their payment sequence.
            string sqlExecutado = @" select pcl_id, cpg_id, pcl_numeroparcela, pcl_numerodias, pcl_percparcela from Parcelamento where cpg_id = " + cpg_id.ToString() + "" +
                                  " order by pcl_numeroparcela asc";

            return JsonConvert.SerializeObject(repositorioCondicaoPagamento.ComandoSql(sqlExecutado).ToList());
        }

        /// <summary>
        /// Serializes whatever BuscarPorId returns for the id. Unlike the listing methods, no
        /// active flag or payment-form link is checked here.
        /// </summary>
        public string BuscarCondicaoPagamento(long idCondicaoPagamento)
            => JsonConvert.SerializeObject(_repositorioCondicaoPagamento.BuscarPorId(idCondicaoPagamento));
    }
}
