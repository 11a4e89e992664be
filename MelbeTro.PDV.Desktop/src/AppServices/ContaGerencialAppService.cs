/*
 * Returns management accounts from the local database as JSON for selection lists. Listar pages
 * active accounts through the repository's LINQ paging and counts them with the same predicate.
 * The two structured methods run the same SQL joined with the account categories, differing only
 * in the category's ctc_receitadespesa value. They then turn the rows into a flat list in which
 * each category header item is followed by its accounts, built through
 * AdicionaContaGerencialEstruturado. Their total is the size of that flat list, headers included.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ContaGerencialAppService
    {
        /// <summary>
        /// MÉTODO PARA RETORNAR AS CONTAS GERENCIAIS.
        /// </summary>
        /// <param name="pagina"></param>
        /// <param name="nroRegistros"></param>
        /// <param name="ordem"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public string Listar(int pagina,
                                                        int nroRegistros,
                                                        string ordem,
                                                        string filtro = null)
        {
            RepositorioBase<ContaGerencial> repositorioContaGerencial = new RepositorioBase<ContaGerencial>(new BancoDados());
            IQueryable<ContaGerencial> contasGerenciaisPaginadas;
            // Both branches order by ctg_descricao and page with the same pagina and nroRegistros.
            // Only the predicate changes, and the total below must repeat it.
            if (!string.IsNullOrEmpty(filtro))
            {
                contasGerenciaisPaginadas = repositorioContaGerencial.ConsultarComPaginacao<ContaGerencial>(pagina, nroRegistros, c => c.ctg_descricao.Contains(filtro) && c.ctg_ativo == true, c => c.ctg_descricao);
            }
            else
            {
                contasGerenciaisPaginadas = repositorioContaGerencial.ConsultarComPaginacao<ContaGerencial>(pagina, nroRegistros, c => c.ctg_ativo == true, c => c.ctg_descricao);
            }

            RetornoPaginacao<ContaGerencial> resultado = new RetornoPaginacao<ContaGerencial>();
            resultado.dados = contasGerenciaisPaginadas;
            // The total counts the active accounts that match the filter, when one is given.
            resultado.total = string.IsNullOrEmpty(filtro)
                ? repositorioContaGerencial.TotalRegistros(c => c.ctg_ativo == true)
                : repositorioContaGerencial.TotalRegistros(c => c.ctg_descricao.Contains(filtro) && c.ctg_ativo == true);


            // The serialized object carries dados and total, the same shape the other paged
            // listings return.
            return JsonConvert.SerializeObject(resultado);
        }

        /// <summary>
        /// Método para retornar todas as contas gerenciais com filtro Despesa ativas e em formato de estruturado por categoria
        /// </summary>
        /// <param name="pagina"></param>
        /// <param name="nroRegistros"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public string ListarAtivosDespesasEstruturado(int pagina,
                                                        int nroRegistros,
                                                        string filtro = null)
        {
            // Rows map to ContaGerencialDTO, which carries the joined category description
            // alongside the account columns.
            RepositorioBase<ContaGerencialDTO> repositorioContaGerencial = new RepositorioBase<ContaGerencialDTO>(new BancoDados());
            List<ContaGerencialDTO> contasGerenciaisPaginadas;
            // ctc_descricao comes from the category table, so each row carries its category's
            // description, which the loop below uses for header items. A ctc_receitadespesa value
            // of 1 selects the categories this method lists.
            string sqlExecutado = @"   select contagerencial.ctg_id,contagerencial.ctg_descricao, 
                                            contagerencial.ctc_id, categoriacontagerencial.ctc_descricao,
                                            contagerencial.ctg_descricaoResumida, contagerencial.ctg_observacoes,
                                            contagerencial.emp_id, contagerencial.dre_id, contagerencial.ctg_ativo
                                            from contagerencial 
                                            inner join categoriacontagerencial on (contagerencial.ctc_id = categoriacontagerencial.ctc_id)
                                            where contagerencial.ctg_ativo = 1 and categoriacontagerencial.ctc_receitadespesa = " + 1.ToString();
            // Both LIKE conditions are joined with OR, so a row must contain the filter in the
            // full description or in the short description.
            if (!string.IsNullOrEmpty(filtro))
            {
                sqlExecutado = sqlExecutado + " and (contagerencial.ctg_descricao like '%" + filtro.Replace("'", "''") + "%'";
                sqlExecutado = sqlExecutado + " or contagerencial.ctg_descricaoResumida like '%" + filtro.Replace("'", "''") + "%')";
            }

            // Ordering by category id keeps each category's accounts contiguous, so a header is
            // followed directly by its accounts. Within a category no further order is requested.
            sqlExecutado = sqlExecutado + " order by contagerencial.ctc_id ";

            contasGerenciaisPaginadas = repositorioContaGerencial.ComandoSql(sqlExecutado).ToList();

            // For example, the rows (category 1 Pessoal, account 10 Salarios), (1 Pessoal, 11
            // Encargos) and (2 Fixas, 20 Aluguel) become: header Pessoal, Salarios, Encargos,
            // header Fixas, Aluguel. The total is 5.
            List<ContaGerencialEstruturadoCategoriaDTO> listaContaGerencial = new List<ContaGerencialEstruturadoCategoriaDTO>();

            foreach (var conta in contasGerenciaisPaginadas)
            {
                // Headers are found by ctg_descricao because a header stores the category
                // description in that field. The search runs over every item already in the list,
                // account items included.
                var contCategoria = listaContaGerencial.Find(c => c.ctg_descricao == conta.ctc_descricao);
                if (contCategoria == null)
                {
                    listaContaGerencial.Add(AdicionaContaGerencialEstruturado(conta, true));
                }

                // An account is skipped only if an item with the same account id is already listed.
                var contConta = listaContaGerencial.Find(c => c.ctg_id == conta.ctg_id);
                if (contConta == null)
                {
                    listaContaGerencial.Add(AdicionaContaGerencialEstruturado(conta, false));
                }

            }
            // The total counts headers plus accounts, not database rows.
            RetornoPaginacao<ContaGerencialEstruturadoCategoriaDTO> resultado = new RetornoPaginacao<ContaGerencialEstruturadoCategoriaDTO>();
            resultado.dados = listaContaGerencial;
            resultado.total = listaContaGerencial.Count();
            return JsonConvert.SerializeObject(resultado);
        }


        /// <summary>
        /// Método para retornar todas as contas gerenciais com filtro Receita ativas e em formato de estruturado por categoria
        /// </summary>
        /// <param name="pagina"></param>
        /// <param name="nroRegistros"></param>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public string ListarAtivosReceitasEstruturado(int pagina,
                                                        int nroRegistros,
                                                        string filtro = null)
        {
            RepositorioBase<ContaGerencialDTO> repositorioContaGerencial = new RepositorioBase<ContaGerencialDTO>(new BancoDados());
            List<ContaGerencialDTO> contasGerenciaisPaginadas;
            // This is the same query as the despesas method except for ctc_receitadespesa = 2, so
            // any change to columns or joins must be made in both methods.
            string sqlExecutado = @"   select contagerencial.ctg_id,contagerencial.ctg_descricao, 
                                            contagerencial.ctc_id, categoriacontagerencial.ctc_descricao,
                                            contagerencial.ctg_descricaoResumida, contagerencial.ctg_observacoes,
                                            contagerencial.emp_id, contagerencial.dre_id, contagerencial.ctg_ativo
                                            from contagerencial 
                                            inner join categoriacontagerencial on (contagerencial.ctc_id = categoriacontagerencial.ctc_id)
                                            where contagerencial.ctg_ativo = 1 and categoriacontagerencial.ctc_receitadespesa = " + 2.ToString();
            // A row must contain the filter in the full description or in the short
            // description.
            if (!string.IsNullOrEmpty(filtro))
            {
                sqlExecutado = sqlExecutado + " and (contagerencial.ctg_descricao like '%" + filtro.Replace("'", "''") + "%'";
                sqlExecutado = sqlExecutado + " or contagerencial.ctg_descricaoResumida like '%" + filtro.Replace("'", "''") + "%')";
            }

            // Ordering by category id again keeps each header followed by its own accounts.
            sqlExecutado = sqlExecutado + " order by contagerencial.ctc_id ";

            contasGerenciaisPaginadas = repositorioContaGerencial.ComandoSql(sqlExecutado).ToList();


            List<ContaGerencialEstruturadoCategoriaDTO> listaContaGerencial = new List<ContaGerencialEstruturadoCategoriaDTO>();

            foreach (var conta in contasGerenciaisPaginadas)
            {
                // A category header is added the first time its description is met, just before
                // that category's first account.
                var contCategoria = listaContaGerencial.Find(c => c.ctg_descricao == conta.ctc_descricao);
                if (contCategoria == null)
                {
                    listaContaGerencial.Add(AdicionaContaGerencialEstruturado(conta, true));
                }

                // An account whose id is already in the list is not added again.
                var contConta = listaContaGerencial.Find(c => c.ctg_id == conta.ctg_id);
                if (contConta == null)
                {
                    listaContaGerencial.Add(AdicionaContaGerencialEstruturado(conta, false));
                }

            }
            RetornoPaginacao<ContaGerencialEstruturadoCategoriaDTO> resultado = new RetornoPaginacao<ContaGerencialEstruturadoCategoriaDTO>();
            resultado.dados = listaContaGerencial;
            // The total is the number of header and account items together.
            resultado.total = listaContaGerencial.Count();
            return JsonConvert.SerializeObject(resultado);
        }

        /// <summary>
        /// Método privado para adicionar a conta gerencial em um DTO para mostrar estruturad por categoria
        /// </summary>
        /// <param name="contaGerencial">Conta gerencial</param>
        /// <param name="categoria">Bool indicando se o registro e Categoria ou descricao da conta</param>
        /// <returns></returns>
        private ContaGerencialEstruturadoCategoriaDTO AdicionaContaGerencialEstruturado(ContaGerencialDTO contaGerencial, bool categoria)
        {
            ContaGerencialEstruturadoCategoriaDTO contConta = new ContaGerencialEstruturadoCategoriaDTO();
            contConta.emp_id = contaGerencial.emp_id;
            // Header items clear the account-specific fields (ctg_id, dre_id, short description
            // and observations) and take the category description as their text. emp_id, ctc_id
            // and ctg_ativo are copied in both cases, so a header takes them from the account row
            // that triggered it.
            contConta.ctg_id = categoria ? (long?)null : contaGerencial.ctg_id;
            contConta.ctc_id = contaGerencial.ctc_id;
            contConta.dre_id = categoria ? (long?)null : contaGerencial.dre_id;
            contConta.ctg_descricao = categoria ? contaGerencial.ctc_descricao : contaGerencial.ctg_descricao;
            contConta.ctg_descricaoResumida = categoria ? null : contaGerencial.ctg_descricaoResumida;
            contConta.ctg_observacoes = categoria ? null : contaGerencial.ctg_observacoes;
            contConta.ctg_ativo = contaGerencial.ctg_ativo;
            // nivel 0 with podeSelecionar false marks a category header, and nivel 1 with
            // podeSelecionar true marks an account. Because headers have a null ctg_id, the per-id
            // duplicate check in the loops never matches a header.
            contConta.nivel = categoria ? 0 : 1;
            contConta.podeSelecionar = categoria ? false : true;

            return contConta;
        }
    }
}
