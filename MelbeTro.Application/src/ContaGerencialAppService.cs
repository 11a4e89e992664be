/*
 * Application service for a company's managerial accounts (ContaGerencial), each of which belongs
 * to a category and may point to a DRE line and to configuration rows that name a destination
 * account. Read methods either return entities filtered by company, activity and text, or build
 * DTO trees: categories holding accounts that hold their configurations, or a flat two-level list
 * of category headers followed by selectable accounts. Write methods read a dynamic payload member
 * by member, insert or update the account, and then write its configuration rows. Most methods
 * open their own repositories over fresh MelbeTroContext instances, and every change is persisted
 * by an explicit Commit.
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    /// <summary>
    /// Service for managerial accounts; the sync download comes from the EntidadeDownloadAppService
    /// base and the remaining members implement IContaGerencialAppService.
    /// </summary>
    public class ContaGerencialAppService : EntidadeDownloadAppService, IContaGerencialAppService
    {
        /// <summary>
        /// Category repository kept for the life of the service, so its single context is reused by
        /// ListarTodas, ListarCategoriaContaGerencial and ListarContaGerencial across calls.
        /// </summary>
        private CategoriaContaGerencialRepository repositorioCat = new CategoriaContaGerencialRepository(new MelbeTroContext());
        /// <summary>
        /// Sync download that returns every account of the company in one set; dataSincro, pagina,
        /// nroRegistros and codigoLocal are not read, and total is fixed at 1 whatever the row
        /// count.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<ContaGerencial> repositorio = new RepositoryBase<ContaGerencial>(new MelbeTroContext());
            RetornoSincroDTO retSincro = new RetornoSincroDTO();
            retSincro.dados = repositorio.Consultar(cg => cg.emp_id == codigoEmpresa);
            retSincro.total = 1;
            return retSincro;

        }

        /// <summary>
        /// Builds a category list in which each category holds its accounts and each account holds
        /// its configuration rows; categories with no account left after filtering are not
        /// returned.
        /// </summary>
        public IQueryable<CategoriaContasGerenciaisDTO> ListarTodas(int codigoEmpresa, string filtro = null)
        {

            // Several of the repositories below are created but not used; the ones read are the
            // account, configuration, DRE and plain account repositories plus the repositorioCat
            // field.
            ContaGerencialRepository contabancariaReposoitory = new ContaGerencialRepository(new MelbeTroContext());
            RepositoryBase<CategoriaContasGerenciaisDTO> repositorioDTOCategoria = new RepositoryBase<CategoriaContasGerenciaisDTO>(new MelbeTroContext());
            RepositoryBase<ContaGerencialConfiguracaoDTO> repositorioDTOConfiguracao = new RepositoryBase<ContaGerencialConfiguracaoDTO>(new MelbeTroContext());
            RepositoryBase<ContaGerencialConfiguracao> repositorioConfiguracao = new RepositoryBase<ContaGerencialConfiguracao>(new MelbeTroContext());
            List<CategoriaContaGerencial> ListaCategorias = repositorioCat.Consultar(ca => ca.emp_id == codigoEmpresa).ToList();
            List<CategoriaContasGerenciaisDTO> retorno = new List<CategoriaContasGerenciaisDTO>();
            RepositoryBase<ContaGerencial> repositorioContaGerencial = new RepositoryBase<ContaGerencial>(new MelbeTroContext());
            RepositoryBase<ContaGerencialDTO> repositorioDtoContagerencial = new RepositoryBase<ContaGerencialDTO>(new MelbeTroContext());
            RepositoryBase<Dre> repositorioDre = new RepositoryBase<Dre>(new MelbeTroContext());
            foreach (CategoriaContaGerencial item in ListaCategorias)
            {
                List<ContaGerencial> ListaContagerenciais = null;
                // The filter is matched case-insensitively by lowering both sides, and only
                // against the full description, unlike ListarAtivos which also checks the short
                // description.
                if (!String.IsNullOrEmpty(filtro))
                {
                    ListaContagerenciais = contabancariaReposoitory.Consultar(co => co.emp_id == codigoEmpresa
                                                                                && co.ctc_id == item.ctc_id
                                                                                && co.ctg_descricao.ToLower().Contains(filtro.ToLower()))
                                                                                    .ToList();
                }
                else
                {
                    ListaContagerenciais = contabancariaReposoitory.Consultar(co => co.emp_id == codigoEmpresa
                                                                                && co.ctc_id == item.ctc_id)
                                                                                    .ToList();
                }
                CategoriaContasGerenciaisDTO categoriacontagerencial = null;
                // The category DTO is created only when it has accounts; when the list is empty
                // the inner loop does not run, so the null DTO is never touched.
                if (ListaContagerenciais.Count > 0)
                {
                    categoriacontagerencial = new CategoriaContasGerenciaisDTO();
                    categoriacontagerencial.emp_id = item.emp_id;
                    categoriacontagerencial.ctc_id = item.ctc_id;
                    categoriacontagerencial.ctc_descricao = item.ctc_descricao;
                    retorno.Add(categoriacontagerencial);
                }
                foreach (ContaGerencial conta in ListaContagerenciais)
                {
                    string descricaodre = "";
                    if (conta.dre_id.HasValue)
                    {
                        // One query per account that has a DRE id, used only to copy its
                        // description; accounts without one keep an empty string.
                        descricaodre = repositorioDre.BuscarPorId(conta.dre_id.Value).dre_descricao;
                    }
                    ContaGerencialDTO contagerencial = new ContaGerencialDTO();
                    contagerencial.emp_id = codigoEmpresa;
                    contagerencial.ctc_id = conta.ctc_id;
                    contagerencial.ctg_id = conta.ctg_id;
                    contagerencial.ctg_descricao = conta.ctg_descricao;
                    contagerencial.ctg_descricaoResumida = conta.ctg_descricaoResumida;
                    contagerencial.ctg_observacoes = conta.ctg_observacoes;
                    contagerencial.dre_id = conta.dre_id;
                    contagerencial.dre_descricao = descricaodre;
                    contagerencial.ctg_ativo = conta.ctg_ativo;
                    categoriacontagerencial.contasGerenciais.Add(contagerencial);
                    // Configuration rows are fetched per account, so the cost grows with the
                    // number of accounts times their configurations.
                    List<ContaGerencialConfiguracao> ListaConfigurações = repositorioConfiguracao.Consultar(c => c.ctg_id == conta.ctg_id).ToList();
                    if (ListaConfigurações.Count() > 0)
                    {
                        foreach (ContaGerencialConfiguracao item2 in ListaConfigurações)
                        {
                            ContaGerencialConfiguracaoDTO contagerencialconfiguracaoDTO = new ContaGerencialConfiguracaoDTO();
                            // The destination account is loaded by id only to copy its description
                            // into the DTO.
                            ContaGerencial contagerencialconfiguracao = repositorioContaGerencial.BuscarPorId(item2.cgc_contagerencialdestino);
                            contagerencialconfiguracaoDTO.ctg_id = item2.ctg_id;
                            contagerencialconfiguracaoDTO.cgc_id = item2.cgc_id;
                            contagerencialconfiguracaoDTO.cgc_tipo = item2.cgc_tipo;
                            contagerencialconfiguracaoDTO.cgc_contagerencialdestino = item2.cgc_contagerencialdestino;
                            contagerencialconfiguracaoDTO.cgc_descricaocontadestino = contagerencialconfiguracao.ctg_descricao;
                            // Enum.GetName gives the TipoJuroDesconto member name for the stored
                            // integer, or null when the value matches no member.
                            contagerencialconfiguracaoDTO.cgc_descricaoTipo = Enum.GetName(typeof(TipoJuroDesconto), item2.cgc_tipo);
                            contagerencial.conta.Add(contagerencialconfiguracaoDTO);

                        }
                    }

                }
            }
            // The list is fully built in memory, so the returned IQueryable runs over that list
            // and not over the database.
            return retorno.AsQueryable();
        }

        /// <summary>
        /// Returns active accounts of the company, narrowed by the category's income/expense flag
        /// when one is given and by a text filter on full or short description.
        /// </summary>
        public IQueryable<ContaGerencial> ListarAtivos(int codigoEmpresa, int? receitaDespesa = null, string filtro = null)
        {
            ContaGerencialRepository contagerencialReposoitory = new ContaGerencialRepository(new MelbeTroContext());
            // For a null int? ToString returns an empty string, so this branch is taken exactly
            // when receitaDespesa has a value.
            if (!String.IsNullOrEmpty(receitaDespesa.ToString()))
            {
                if (!String.IsNullOrEmpty(filtro))
                {
                    // Text match is case-insensitive by lowering both sides, and a row passes if
                    // either the full or the short description contains the filter.
                    return contagerencialReposoitory.Consultar(
                        c => c.emp_id == codigoEmpresa
                        && c.ctg_ativo == true
                        && c.CategoriaContaGerencial.ctc_receitadespesa == receitaDespesa
                        && (c.ctg_descricao.ToLower().Contains(filtro.ToLower())
                            || c.ctg_descricaoResumida.ToLower().Contains(filtro.ToLower())));
                }
                else
                {
                    return contagerencialReposoitory.Consultar(
                        c => c.emp_id == codigoEmpresa
                        && c.ctg_ativo == true
                        && c.CategoriaContaGerencial.ctc_receitadespesa == receitaDespesa);

                }

            }
            else
            {
                if (!String.IsNullOrEmpty(filtro))
                {
                    return contagerencialReposoitory.Consultar(c => c.emp_id == codigoEmpresa
                                                                    && c.ctg_ativo == true
                                                                    && (c.ctg_descricao.ToLower().Contains(filtro.ToLower())
                                                                    || c.ctg_descricaoResumida.ToLower().Contains(filtro.ToLower())));
                }
                else
                {
                    return contagerencialReposoitory.Consultar(c => c.emp_id == codigoEmpresa
                                                                    && c.ctg_ativo == true);

                }


            }

        }

        /// <summary>
        /// Same flat header-plus-account list as ListarAtivosEstruturado, with an extra optional
        /// filter on the category's income/expense flag, built with raw SQL and then grouped in
        /// memory.
        /// </summary>
        public IQueryable<ContaGerencialEstruturadoCategoriaDTO> ListarAtivosEstruturadoPelaCategoria(int codigoEmpresa, int? receitaDespesa = null, string filtro = null)
        {
            RepositoryBase<ContaGerencialDTO> repContagerencial = new RepositoryBase<ContaGerencialDTO>(new MelbeTroContext());
            List<ContaGerencialDTO> contasAtivas = new List<ContaGerencialDTO>();

            // Base query for active accounts joined to their category; the company id is an int,
            // so it is appended as text while the other values go through placeholders.
            string sql = @"   select contagerencial.ctg_id,contagerencial.ctg_descricao, 
                                            contagerencial.ctc_id, categoriacontagerencial.ctc_descricao,
                                            contagerencial.ctg_descricaoResumida, contagerencial.ctg_observacoes,
                                            contagerencial.emp_id, contagerencial.dre_id, contagerencial.ctg_ativo
                                            from contagerencial 
                                            inner join categoriacontagerencial on (contagerencial.ctc_id = categoriacontagerencial.ctc_id)
                                            where contagerencial.ctg_ativo = true
                                            and contagerencial.emp_id = "+codigoEmpresa.ToString();

            List<Object> parametros = new List<Object>();
            // Has a value only when receitaDespesa is not null, since a null int? turns into an
            // empty string.
            if (!String.IsNullOrEmpty(receitaDespesa.ToString()))
            {
                if (!String.IsNullOrEmpty(filtro))
                {
                    parametros = new List<Object>();
                    parametros.Add(receitaDespesa);
                    // The filter is wrapped in percent signs so ilike, PostgreSQL's
                    // case-insensitive LIKE, matches it anywhere in the description.
                    parametros.Add("%" + filtro + "%");
                    // Placeholders are numbered by position in parametros, so the flag must be
                    // added before the filter pattern for {0} and {1} to line up.
                    sql = sql + @" and categoriacontagerencial.ctc_receitadespesa = {0}
                                            and (contagerencial.ctg_descricao ilike {1}
                                            or contagerencial.ctg_descricaoResumida ilike {1})";
                }
                else
                {
                    parametros = new List<Object>();
                    parametros.Add(receitaDespesa);
                    sql = sql + @" and categoriacontagerencial.ctc_receitadespesa = {0}";
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(filtro))
                {
                    parametros = new List<Object>();
                    parametros.Add("%" + filtro + "%");
                    // Without the flag the pattern is the only parameter, so it becomes {0} here.
                    sql = sql + @" and (contagerencial.ctg_descricao ilike {0}
                                            or contagerencial.ctg_descricaoResumida ilike {0})";
                }
            }
            // Ordering by category id keeps all rows of one category together, which the grouping
            // loop below relies on to place each header right before its accounts.
            sql = sql + " order by contagerencial.ctc_id ";
            List<ContaGerencialDTO> contagerencialsql = repContagerencial.ComandoSql(sql, parametros).ToList();

            RepositoryBase<ContaGerencialEstruturadoCategoriaDTO> contagerencialestruturadosql = new RepositoryBase<ContaGerencialEstruturadoCategoriaDTO>(new MelbeTroContext());

            List<ContaGerencialEstruturadoCategoriaDTO> retorno = new List<ContaGerencialEstruturadoCategoriaDTO>();
            // Example: rows (Despesas, Aluguel) and (Despesas, Luz) yield a Despesas header at
            // level 0, then Aluguel and Luz at level 1; the second row skips the header because
            // one already exists.
            foreach (ContaGerencialDTO conta in contagerencialsql)
            {
                // A header is recognised as a non-selectable entry whose description equals the
                // category description, so one header is added per distinct category name.
                if (retorno.Find(c => c.ctg_descricao == conta.ctc_descricao && !c.podeSelecionar) == null)
                {
                    retorno.Add(AdicionaContaGerencialEstruturado(conta, true));
                }
                // Any entry with the same description, header or account, blocks the account, so
                // an account named like an earlier account or like a category is left out.
                if (retorno.Find(c => c.ctg_descricao == conta.ctg_descricao) == null)
                {
                    retorno.Add(AdicionaContaGerencialEstruturado(conta, false));
                }
            }
            return retorno.AsQueryable();


        }


        /// <summary>
        /// Flat list of active accounts for selection: each category appears once as a
        /// non-selectable header followed by its accounts, optionally narrowed by a
        /// case-insensitive text filter.
        /// </summary>
        public IQueryable<ContaGerencialEstruturadoCategoriaDTO> ListarAtivosEstruturado(int codigoEmpresa, string filtro = null)
        {
            RepositoryBase<ContaGerencialDTO> repContagerencial = new RepositoryBase<ContaGerencialDTO>(new MelbeTroContext());
            List<ContaGerencialDTO> contasAtivas = new List<ContaGerencialDTO>();

            string sql = @"   select contagerencial.ctg_id,contagerencial.ctg_descricao, 
                                            contagerencial.ctc_id, categoriacontagerencial.ctc_descricao,
                                            contagerencial.ctg_descricaoResumida, contagerencial.ctg_observacoes,
                                            contagerencial.emp_id, contagerencial.dre_id, contagerencial.ctg_ativo
                                            from contagerencial 
                                            inner join categoriacontagerencial on (contagerencial.ctc_id = categoriacontagerencial.ctc_id)
                                            where contagerencial.ctg_ativo = true
                                            and contagerencial.emp_id = " + codigoEmpresa.ToString();

            List<Object> parametros = new List<Object>();
            // The pattern is the only parameter here, so both description checks use {0}.
            if (!String.IsNullOrEmpty(filtro))
            {
                parametros = new List<Object>();
                parametros.Add("%" + filtro + "%");
                sql = sql + @" and (contagerencial.ctg_descricao ilike {0}
                                            or contagerencial.ctg_descricaoResumida ilike {0})";
            }

            // Sorting by category id keeps each category's rows adjacent so its header is emitted
            // just before them.
            sql = sql + " order by contagerencial.ctc_id ";
            List<ContaGerencialDTO> contagerencialsql = repContagerencial.ComandoSql(sql, parametros).ToList();

            RepositoryBase<ContaGerencialEstruturadoCategoriaDTO> contagerencialestruturadosql = new RepositoryBase<ContaGerencialEstruturadoCategoriaDTO>(new MelbeTroContext());

            List<ContaGerencialEstruturadoCategoriaDTO> retorno = new List<ContaGerencialEstruturadoCategoriaDTO>();
            foreach (ContaGerencialDTO conta in contagerencialsql)
            {
                // Example: if category Receitas appears first on its third row, the header is
                // added there; the header test looks for a non-selectable entry named Receitas.
                if (retorno.Find(c => c.ctg_descricao == conta.ctc_descricao && !c.podeSelecionar) == null)
                {
                    retorno.Add(AdicionaContaGerencialEstruturado(conta, true));
                }
                // The second check compares against every entry added so far, so repeated account
                // descriptions appear only once.
                if (retorno.Find(c => c.ctg_descricao == conta.ctg_descricao) == null)
                {
                    retorno.Add(AdicionaContaGerencialEstruturado(conta, false));
                }
            }
            return retorno.AsQueryable();


        }
        /// <summary>
        /// Maps one SQL row to a list entry: with categoria true it becomes a level 0 header named
        /// after the category, with no account id, DRE id, short description or notes, and not
        /// selectable; otherwise a level 1 selectable account copied from the row.
        /// </summary>
        private ContaGerencialEstruturadoCategoriaDTO AdicionaContaGerencialEstruturado(ContaGerencialDTO contaGerencial, bool categoria)
        {
            ContaGerencialEstruturadoCategoriaDTO contaGerencialEstruturada = new ContaGerencialEstruturadoCategoriaDTO
            {
                emp_id = contaGerencial.emp_id,
                ctg_id = categoria ? (long?)null : contaGerencial.ctg_id,
                ctc_id = contaGerencial.ctc_id,
                dre_id = categoria ? (long?)null : contaGerencial.dre_id,
                ctg_descricao = categoria ? contaGerencial.ctc_descricao : contaGerencial.ctg_descricao,
                ctg_descricaoResumida = categoria ? null : contaGerencial.ctg_descricaoResumida,
                ctg_observacoes = categoria ? null : contaGerencial.ctg_observacoes,
                ctg_ativo = contaGerencial.ctg_ativo,
                nivel = !categoria ? 1 : 0,
                podeSelecionar = !categoria
            };
            return contaGerencialEstruturada;

        }

        /// <summary>
        /// Creates an active account for the company from a dynamic payload, then adds one
        /// configuration row per item in its conta list.
        /// </summary>
        public ContaGerencial Incluir(int codigoEmpresa, dynamic cta)
        {
            var contaGerencialReposoitory = new ContaGerencialRepository(new MelbeTroContext());
            int emp_id = codigoEmpresa;
            // Members are bound at run time, so a payload of another shape fails at these casts
            // rather than at compile time; category and DRE ids are read through their Value
            // member.
            long ctc_id = (long)cta.ctc_id.Value;
            long? dre_id = (long?)cta.dre_id.Value;
            string ctg_descricao = (string)cta.ctg_descricao;
            string ctg_descricaoResumida = (string)cta.ctg_descricaoResumida;
            string ctg_observacoes = (string)cta.ctg_observacoes;

            // The account is always created active, whatever the payload carries.
            ContaGerencial CategoriaNova = new ContaGerencial(emp_id, ctc_id, dre_id, ctg_descricao,
                                                                    ctg_descricaoResumida, ctg_observacoes, true);
            // The account is inserted and committed before its configurations, which then read
            // ctg_id from CategoriaNova.
            contaGerencialReposoitory.Inserir(CategoriaNova);
            contaGerencialReposoitory.Commit();

            if (cta.conta != null)
            {
                foreach (var conta in cta.conta)
                {
                    int cgc_tipo = (int)conta.cgc_tipo;
                    long ctg_id = CategoriaNova.ctg_id;
                    long cgc_contagerencialdestino = (long)conta.cgc_contagerencialdestino;
                    ContaGerencialConfiguracao novoCC = new ContaGerencialConfiguracao(cgc_tipo, ctg_id, cgc_contagerencialdestino);
                    // Each configuration gets a new repository and context and is committed on its
                    // own, so a failure midway keeps the rows already written.
                    ContaGerencialConfiguracaoRepository repCC = new ContaGerencialConfiguracaoRepository(new MelbeTroContext());
                    repCC.Inserir(novoCC);
                    repCC.Commit();

                }
            }
            return CategoriaNova;
        }

        /// <summary>
        /// Updates an existing account of the company from a dynamic payload and replaces all of
        /// its configuration rows with those in the payload.
        /// </summary>
        public ContaGerencial Editar(int codigoEmpresa, dynamic cta)
        {

            // One context is shared by the account and configuration repositories, so the deletes
            // and inserts below act on entities tracked together.
            var contexto = new MelbeTroContext();
            var contaGerencialReposoitory = new ContaGerencialRepository(contexto);
            var repContaGerencialConfiguracao = new ContaGerencialConfiguracaoRepository(contexto);
            // The id is cast to int before widening to long, so the payload value must fit in an
            // int.
            long idConta = (int)cta.ctg_id;
            // Lookup is scoped to the company, so an id belonging to another company is not
            // matched here.
            ContaGerencial contaEncontrada = contaGerencialReposoitory.Buscar(c => c.emp_id == codigoEmpresa && c.ctg_id == idConta);
            contaEncontrada.SetEmp_id(codigoEmpresa);
            // Unlike Incluir, the category id is read from a nested ctc object here.
            contaEncontrada.SetCtc_id((long)cta.ctc.ctc_id);
            // The DRE id changes only when a dre object is sent; without it the stored DRE id is
            // kept.
            if (cta.dre != null)
            {
                contaEncontrada.SetDre_id((long?)cta.dre.dre_id);
            }
            contaEncontrada.SetCtg_descricao((string)cta.ctg_descricao);
            contaEncontrada.SetCtg_descricaoResumida((string)cta.ctg_descricaoResumida);
            contaEncontrada.SetCtg_observacoes((string)cta.ctg_observacoes);
            contaEncontrada.SetCtg_ativo((bool)cta.ctg_ativo);
            contaGerencialReposoitory.Editar(contaEncontrada);
            contaGerencialReposoitory.Commit();


            // All current configurations are removed and committed before the new ones are
            // inserted, so a payload without conta leaves the account with none.
            IQueryable<ContaGerencialConfiguracao> listadeconfiguracoes = repContaGerencialConfiguracao.Consultar(c => c.ctg_id == contaEncontrada.ctg_id);
            // Count runs one query and the foreach enumerates the query again.
            if (listadeconfiguracoes.Count() > 0)
            {
                foreach (ContaGerencialConfiguracao contaconfiguracao in listadeconfiguracoes)
                {
                    repContaGerencialConfiguracao.Deletar(contaconfiguracao);
                }
                repContaGerencialConfiguracao.Commit();

            }
            if (cta.conta != null)
            {
                foreach (var conta in cta.conta)
                {
                    int cgc_tipo = (int)conta.cgc_tipo;
                    long ctg_id = contaEncontrada.ctg_id;
                    long cgc_contagerencialdestino = (long)conta.cgc_contagerencialdestino;
                    ContaGerencialConfiguracao novoCC = new ContaGerencialConfiguracao(cgc_tipo, ctg_id, cgc_contagerencialdestino);
                    repContaGerencialConfiguracao.Inserir(novoCC);
                    // Each new configuration is committed on its own inside the loop.
                    repContaGerencialConfiguracao.Commit();
                }
            }

            return contaEncontrada;
        }

        /// <summary>
        /// Deletes the account row by id alone, without a company check.
        /// </summary>
        public void Excluir(long idContaGerencial)
        {

            var contaGerencialReposoitory = new ContaGerencialRepository(new MelbeTroContext());
            var conta = contaGerencialReposoitory.BuscarPorId(idContaGerencial);
            contaGerencialReposoitory.Deletar(conta);
            contaGerencialReposoitory.Commit();
        }


        /// <summary>
        /// Returns the account only when it belongs to the given company.
        /// </summary>
        public ContaGerencial Buscar(int codigoEmpresa, long idContaGerencial)
        {
            var contaGerencialReposoitory = new ContaGerencialRepository(new MelbeTroContext());
            return contaGerencialReposoitory.Buscar(c => c.emp_id == codigoEmpresa && c.ctg_id == idContaGerencial);
        }

        /// <summary>
        /// Returns the income/expense flag of the account's category, reached through two lookups:
        /// account by id, then category by its ctc_id.
        /// </summary>
        public int BuscarContaCodigo(long idContaGerencial)
        {
            ContaGerencialRepository contagerencialreposity = new ContaGerencialRepository(new MelbeTroContext());
            ContaGerencial conta = contagerencialreposity.BuscarPorId(idContaGerencial);
            CategoriaContaGerencialRepository contagerencialrepositorycategoria = new CategoriaContaGerencialRepository(new MelbeTroContext());
            return contagerencialrepositorycategoria.BuscarPorId(conta.ctc_id).ctc_receitadespesa;
        }

        /// <summary>
        /// Raw SQL search of a company's accounts whose description contains the text
        /// case-insensitively via ilike; company id and pattern are passed as {0} and {1}, in that
        /// order.
        /// </summary>
        public IQueryable<ContaGerencial> BuscarContaGerencial(int codigoEmpresa, string descricaoContaGerencial)
        {
            var repositorioConta = new RepositoryBase<ContaGerencial>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add("%" + descricaoContaGerencial + "%");
            string sql = " SELECT distinct * from Contagerencial WHERE emp_id = {0} AND ctg_descricao ilike {1}";
            return repositorioConta.ComandoSql(sql, parametros);

        }

        /// <summary>
        /// Marks the account inactive and keeps the row, so the active-only listings above stop
        /// returning it.
        /// </summary>
        public ContaGerencial InativarConta(long idConta)
        {
            var repositorioGerencial = new RepositoryBase<ContaGerencial>(new MelbeTroContext());
            ContaGerencial contaGerencial = repositorioGerencial.BuscarPorId(idConta);
            contaGerencial.SetCtg_ativo(false);
            repositorioGerencial.Editar(contaGerencial);
            repositorioGerencial.Commit();

            return contaGerencial;
        }

        /// <summary>
        /// Lists the company's categories as bare DTOs holding only id and description, without
        /// accounts.
        /// </summary>
        public IQueryable<CategoriaContasGerenciaisDTO> ListarCategoriaContaGerencial(int codigoEmpresa, string filtro = null)
        {
            RepositoryBase<CategoriaContasGerenciaisDTO> repositorioDTOCategoria = new RepositoryBase<CategoriaContasGerenciaisDTO>(new MelbeTroContext());
            RepositoryBase<ContaGerencialConfiguracaoDTO> repositorioDTOConfiguracao = new RepositoryBase<ContaGerencialConfiguracaoDTO>(new MelbeTroContext());
            RepositoryBase<ContaGerencialConfiguracao> repositorioConfiguracao = new RepositoryBase<ContaGerencialConfiguracao>(new MelbeTroContext());

            List<CategoriaContaGerencial> ListaCategorias;
            // Only null skips the filter; an empty string is passed to Contains, which matches
            // every description.
            if (filtro != null)
            {
                ListaCategorias = repositorioCat.Consultar(ca => ca.emp_id == codigoEmpresa && ca.ctc_descricao.Contains(filtro)).ToList();
            }
            else
            {
                ListaCategorias = repositorioCat.Consultar(ca => ca.emp_id == codigoEmpresa).ToList();
            }
            List<CategoriaContasGerenciaisDTO> retorno = new List<CategoriaContasGerenciaisDTO>();
            foreach (CategoriaContaGerencial item in ListaCategorias)
            {
                CategoriaContasGerenciaisDTO categoriacontagerencial = new CategoriaContasGerenciaisDTO();
                categoriacontagerencial.ctc_descricao = item.ctc_descricao;
                categoriacontagerencial.ctc_id = item.ctc_id;
                retorno.Add(categoriacontagerencial);
            }
            return retorno.AsQueryable();
        }

        /// <summary>
        /// Returns a single DTO listing the company's accounts whose ctc_id equals
        /// codigoContaCorrente, each with category name, DRE data and configuration rows.
        /// </summary>
        public IQueryable<CategoriaContasGerenciaisDTO> ListarContaGerencial(int codigoEmpresa, long codigoContaCorrente)
        {
            ContaGerencialRepository contabancariaReposoitory = new ContaGerencialRepository(new MelbeTroContext());
            RepositoryBase<Dre> repositorioDre = new RepositoryBase<Dre>(new MelbeTroContext());
            // This local repository shadows the field, and the category lookup below goes through
            // this.repositorioCat, the field, instead.
            RepositoryBase<CategoriaContaGerencial> repositorioCat = new RepositoryBase<CategoriaContaGerencial>(new MelbeTroContext());
            RepositoryBase<ContaGerencialConfiguracao> repositorioConfiguracao = new RepositoryBase<ContaGerencialConfiguracao>(new MelbeTroContext());
            RepositoryBase<ContaGerencial> repositorioContaGerencial = new RepositoryBase<ContaGerencial>(new MelbeTroContext());

            List<CategoriaContasGerenciaisDTO> retorno = new List<CategoriaContasGerenciaisDTO>();
            List<ContaGerencial> ListaConta = contabancariaReposoitory.Consultar(co => co.emp_id == codigoEmpresa
                                                                        && co.ctc_id == codigoContaCorrente).ToList();
            CategoriaContasGerenciaisDTO categoriacontagerencial = null;

            // The DTO is created even when no account matches, so the result always holds exactly
            // one element, and its own category fields are never set.
            categoriacontagerencial = new CategoriaContasGerenciaisDTO();
            foreach (ContaGerencial conta in ListaConta)
            {
                string descricaodre = "";
                string codigoestruturado = "";
                if (conta.dre_id.HasValue)
                {
                    // The DRE is loaded once to take both its description and its structured code;
                    // accounts without a DRE keep empty strings for both.
                    Dre dre = repositorioDre.BuscarPorId(conta.dre_id.Value);
                    descricaodre = dre.dre_descricao;
                    codigoestruturado = dre.dre_codigoestruturado;
                }
                string categoria = this.repositorioCat.BuscarPorId(conta.ctc_id).ctc_descricao;
                ContaGerencialDTO contagerencial = new ContaGerencialDTO();
                contagerencial.emp_id = codigoEmpresa;
                contagerencial.ctc_id = conta.ctc_id;
                contagerencial.ctc_descricao = categoria;
                contagerencial.ctg_id = conta.ctg_id;
                contagerencial.ctg_descricao = conta.ctg_descricao;
                contagerencial.ctg_descricaoResumida = conta.ctg_descricaoResumida;
                contagerencial.ctg_observacoes = conta.ctg_observacoes;
                contagerencial.dre_id = conta.dre_id;
                contagerencial.dre_codigoestruturado = codigoestruturado;
                contagerencial.dre_descricao = descricaodre;
                contagerencial.ctg_ativo = conta.ctg_ativo;
                categoriacontagerencial.contasGerenciais.Add(contagerencial);
                // Configuration rows and their destination accounts are queried per account, as in
                // ListarTodas.
                List<ContaGerencialConfiguracao> ListaConfigurações = repositorioConfiguracao.Consultar(c => c.ctg_id == conta.ctg_id).ToList();
                if (ListaConfigurações.Count() > 0)
                {
                    foreach (ContaGerencialConfiguracao item2 in ListaConfigurações)
                    {
                        ContaGerencialConfiguracaoDTO contagerencialconfiguracaoDTO = new ContaGerencialConfiguracaoDTO();
                        ContaGerencial contagerencialconfiguracao = repositorioContaGerencial.BuscarPorId(item2.cgc_contagerencialdestino);
                        contagerencialconfiguracaoDTO.ctg_id = item2.ctg_id;
                        contagerencialconfiguracaoDTO.cgc_id = item2.cgc_id;
                        contagerencialconfiguracaoDTO.cgc_tipo = item2.cgc_tipo;
                        contagerencialconfiguracaoDTO.cgc_contagerencialdestino = item2.cgc_contagerencialdestino;
                        contagerencialconfiguracaoDTO.cgc_descricaocontadestino = contagerencialconfiguracao.ctg_descricao;
                        // Null when the stored type has no TipoJuroDesconto member.
                        contagerencialconfiguracaoDTO.cgc_descricaoTipo = Enum.GetName(typeof(TipoJuroDesconto), item2.cgc_tipo);
                        contagerencial.conta.Add(contagerencialconfiguracaoDTO);

                    }
                }
            }
            // The single DTO is added only after all accounts have been placed in it.
            retorno.Add(categoriacontagerencial);
            return retorno.AsQueryable();
        }
    }

}
