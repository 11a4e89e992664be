/*
 * Manages a company's credit-limit questions and their ordered answer options. It reads one
 * question with its answers sorted, lists questions with an optional text filter, inserts, edits
 * and deletes them, reorders them, and supplies them for sync download. Each method builds its own
 * context and repositories, so no state carries over between calls. Editar and Excluir share one
 * context between the question and answer repositories. Each question has a qlc_ordem position
 * within its company: Incluir appends at count+1, Excluir renumbers the remaining questions from
 * 1, and AlterarOrdemRegistros swaps positions with the question already at the target.
 */
using MelbeTro.Agents;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class QuestaoLimiteCreditoAppService : EntidadeDownloadAppService, IQuestaoLimiteCreditoAppService
    {
        public QuestaoLimiteCredito Buscar(long codigoQuestao)
        {
            QuestaoLimiteCreditoRepository repository = new QuestaoLimiteCreditoRepository(new MelbeTroContext());

            var questaoLimite = repository.BuscarPorId(codigoQuestao);
            // The answers are loaded explicitly after the question is fetched, so the collection
            // can be sorted on the next line.
            repository.carregarDadosRelacionados(questaoLimite, "RespostasLimiteCredito");
            // Replaces the collection with an array sorted by rlc_ordem, so callers see answers in
            // display order; stored orders 3, 1, 2 come back as 1, 2, 3.
            questaoLimite.RespostasLimiteCredito = questaoLimite.RespostasLimiteCredito.OrderBy(c => c.rlc_ordem).ToArray();
            return questaoLimite;
        }

        public IQueryable<QuestionarioLimiteCreditoDTO> ListarTodas(int codigoEmpresa, string filtro = null)
        {
            List<object> listaParams = new List<object>();
            listaParams.Add(codigoEmpresa); //0

            RepositoryBase<QuestionarioLimiteCreditoDTO> repositoryBase = new RepositoryBase<QuestionarioLimiteCreditoDTO>(new MelbeTroContext());

            // The left join yields one row per answer, but only question columns are selected, so
            // distinct collapses them back to one row per question.
            string sql = @"select distinct questaolimitecredito.qlc_ordem, questaolimitecredito.qlc_questao, questaolimitecredito.qlc_id, questaolimitecredito.qlc_tiporesposta,
                           questaolimitecredito.emp_id from questaolimitecredito 
                           left join RespostaLimiteCredito on(questaolimitecredito.qlc_id = respostalimitecredito.qlc_id)
                           where emp_id = {0}";

            List<QuestionarioLimiteCreditoDTO> listaRetorno = new List<QuestionarioLimiteCreditoDTO>();

            if (!string.IsNullOrEmpty(filtro))
            {
                // The filter is wrapped in % so ilike matches it anywhere in the question text,
                // ignoring case; "renda" matches "Qual a renda mensal". It goes in at index 1 to
                // match the {1} placeholder.
                listaParams.Add("%" + filtro + "%"); //1
                // Appended before the order by so the condition stays inside the where clause.
                sql = sql + @" and QuestaoLimiteCredito.qlc_questao ilike {1}";
            }

            sql = sql + @" order by questaolimitecredito.qlc_ordem";

            foreach (var q in repositoryBase.ComandoSql(sql, listaParams))
            {
                QuestionarioLimiteCreditoDTO questao = new QuestionarioLimiteCreditoDTO();
                questao.qlc_id = q.qlc_id;
                questao.qlc_ordem = q.qlc_ordem;
                questao.qlc_questao = q.qlc_questao;
                questao.qlc_tiporesposta = q.qlc_tiporesposta;

                // Questions of type 2 get their answers from a separate query per question. They
                // are returned only when at least one answer exists, so a question of this type
                // with no options is left out of the list.
                if (questao.qlc_tiporesposta == 2)
                {
                    RepositoryBase<RespostasLimiteCreditoDTO> repRespostasBase = new RepositoryBase<RespostasLimiteCreditoDTO>(new MelbeTroContext());
                    // Fetches only this question's answers, already in rlc_ordem order, so they
                    // are added to the DTO in display order.
                    string sqlRespostas = "select * from RespostaLimiteCredito where qlc_id = " + q.qlc_id + " order by rlc_ordem";

                    foreach (var r in repRespostasBase.ComandoSql(sqlRespostas))
                    {
                        RespostasLimiteCreditoDTO respostaLimite = new RespostasLimiteCreditoDTO();
                        respostaLimite.qlc_id = r.qlc_id;
                        respostaLimite.rlc_id = r.rlc_id;
                        respostaLimite.rlc_ordem = r.rlc_ordem;
                        respostaLimite.rlc_percentual = r.rlc_percentual;
                        respostaLimite.rlc_resposta = r.rlc_resposta;
                        respostaLimite.rlc_somasubtrai = r.rlc_somasubtrai;

                        questao.RespostasLimiteCredito.Add(respostaLimite);
                    }

                    if (questao.RespostasLimiteCredito.Count > 0)
                    {
                        listaRetorno.Add(questao);
                    }
                }
                else
                {
                    // Questions of any other type are returned with no answers loaded.
                    listaRetorno.Add(questao);
                    
                }
            }

            return listaRetorno.AsQueryable();
        }

        public IQueryable<QuestaoLimiteCredito> Listar(long codigoEmpresa)
        {
            QuestaoLimiteCreditoRepository repository = new QuestaoLimiteCreditoRepository(new MelbeTroContext());

            // Returns the repository's query filtered by company, with no sorting applied.
            return repository.Consultar(q => q.emp_id == codigoEmpresa);
        }

        public QuestaoLimiteCredito Incluir(dynamic qlc, int emp_id)
        {
            QuestaoLimiteCreditoRepository repository = new QuestaoLimiteCreditoRepository(new MelbeTroContext());

            // The new question is placed after the company's existing ones; with 4 questions
            // stored, it gets ordem 5.
            int ordem = repository.Consultar(i => i.emp_id == emp_id).ToList().Count + 1;

            // The answer type and each answer's rlc_somasubtrai are read from a key member of the
            // dynamic payload and cast to their enums; the question starts with id 0.
            QuestaoLimiteCredito qlcInserir = new QuestaoLimiteCredito(0, emp_id, (string)qlc.qlc_questao, ordem,
                (TipoResposta)qlc.qlc_tiporesposta.key);

            qlcInserir.RespostasLimiteCredito = new List<RespostaLimiteCredito>();

            RespostaLimiteCredito resLimite = null;

            if (qlc.respostasLimiteCredito != null)
            {
                foreach (var r in qlc.respostasLimiteCredito)
                {
                    // The question is not saved yet, so qlcInserir.qlc_id is still 0 here. The
                    // answers go into the question's collection and are saved with it by the
                    // single Inserir and Commit below.
                    resLimite = new RespostaLimiteCredito(qlcInserir.qlc_id,
                        (int)r.rlc_ordem,
                        (string)r.rlc_resposta,
                        (SomaSubtrai)r.rlc_somasubtrai.key,
                        (decimal)r.rlc_percentual);

                    qlcInserir.RespostasLimiteCredito.Add(resLimite);
                }
            }

            repository.Inserir(qlcInserir);
            repository.Commit();

            return qlcInserir;
        }

        public QuestaoLimiteCredito Editar(dynamic qlc, int emp_id)
        {
            MelbeTroContext context = new MelbeTroContext();

            QuestaoLimiteCreditoRepository repository = new QuestaoLimiteCreditoRepository(context);
            RespostaLimiteCreditoRepository respostaRepository = new RespostaLimiteCreditoRepository(context);

            // Both repositories share one context, so the loaded question, its answers and the
            // deletes below all go through the same context.
            QuestaoLimiteCredito qlcEditar = repository.BuscarPorId((long)qlc.qlc_id);
            repository.carregarDadosRelacionados(qlcEditar, "RespostasLimiteCredito");

            repository.TotalRegistros(i => i.emp_id == emp_id);

            qlcEditar.SetQlc_questao((string)qlc.qlc_questao);
            qlcEditar.SetQlc_tiporesposta((TipoResposta)qlc.qlc_tiporesposta.key);

            // For the columnar multiple-answer type, all stored answers are deleted by SQL and
            // committed first, then the payload answers are added again, so the payload must carry
            // the complete new set.
            if ((TipoResposta)qlc.qlc_tiporesposta.key == TipoResposta.Multiplas_Respostas_de_forma_colunar)
            {
                respostaRepository.ExecutarSql(string.Format(@"DELETE FROM RespostaLimiteCredito WHERE QLC_ID = {0}", qlcEditar.qlc_id));
                respostaRepository.Commit();

                RespostaLimiteCredito limiteCredito = null;

                if (qlc.respostasLimiteCredito != null)
                {
                    foreach (var r in qlc.respostasLimiteCredito)
                    {
                        limiteCredito = new RespostaLimiteCredito(qlcEditar.qlc_id, (int)r.rlc_ordem, (string)r.rlc_resposta,
                            (SomaSubtrai)r.rlc_somasubtrai.key, (decimal)r.rlc_percentual);

                        qlcEditar.RespostasLimiteCredito.Add(limiteCredito);
                    }
                }
            }
            else
            {
                // For any other type, stored answers no longer apply and are deleted; the delete
                // is skipped when none were loaded.
                if (qlcEditar.RespostasLimiteCredito.Count > 0)
                {
                    repository.ExecutarSql(string.Format(@"DELETE FROM RespostaLimiteCredito WHERE QLC_ID = {0}", qlcEditar.qlc_id));
                    repository.Commit();
                }
            }

            // The question is saved only after its answers have been handled, so the new text and
            // type are committed last.
            repository.Editar(qlcEditar);
            repository.Commit();

            return qlcEditar;
        }

        public void Excluir(int codigoEmpresa, long codigoQuestao)
        {
            MelbeTroContext context = new MelbeTroContext();

            QuestaoLimiteCreditoRepository repository = new QuestaoLimiteCreditoRepository(context);
            RespostaLimiteCreditoRepository respostaRepository = new RespostaLimiteCreditoRepository(context);

            // The subquery also checks emp_id, so a question id belonging to another company
            // deletes no answers. The answers are removed before the question that owns them.
            respostaRepository.ExecutarSql($@"delete from RespostaLimiteCredito where qlc_id in (select qlc_id from QuestaoLimiteCredito where qlc_id = {codigoQuestao} and emp_id = {codigoEmpresa})");
            respostaRepository.Commit();

            repository.ExecutarSql($@"delete from QuestaoLimiteCredito where qlc_id = {codigoQuestao} and emp_id = {codigoEmpresa}");
            repository.Commit();


            // Renumbers the remaining questions from 1 in their current order, committing each
            // one; orders 1, 2, 4 become 1, 2, 3 after the third is deleted.
            var questoes = repository.ListarTodos().Where(c => c.emp_id == codigoEmpresa).OrderBy(c => c.qlc_ordem);

            int ordem = 1;
            foreach (var q in questoes.ToList())
            {
                q.SetQlc_ordem(ordem);
                repository.Editar(q);
                repository.Commit();
                ordem++;
            }
        }

        /// <summary>
        /// Counts the company's other questions at the given order, leaving out the question
        /// itself; 0 means the position is free.
        /// </summary>
        public int BuscaRegistrosOrdem(long idQuestao, int ordem, long CodigoEmpresa)
        {
            QuestaoLimiteCreditoRepository repository = new QuestaoLimiteCreditoRepository(new MelbeTroContext());
            return repository.Consultar(x => x.emp_id == CodigoEmpresa && x.qlc_ordem == ordem && x.qlc_id != idQuestao).Count();
        }

        public bool AlterarOrdemRegistros(long codigoEmpresa, long codigoQuestao, long novaOrdem)
        {
            QuestaoLimiteCreditoRepository repository = new QuestaoLimiteCreditoRepository(new MelbeTroContext());

            QuestaoLimiteCredito questaoEditar = repository.BuscarPorId(codigoQuestao);

            // Looks up whichever question of the company already holds the target order.
            var questaoBuscar = repository.Buscar(c => c.emp_id == codigoEmpresa && c.qlc_ordem == novaOrdem);

            int antigaOrdem = questaoEditar.qlc_ordem;
            int alterarNovaOrdem = (int)novaOrdem;

            // If the target is taken, the two questions swap. Moving the question at 2 to 5 sends
            // the question at 5 to 2. If the target is free, only the moved question changes.
            if (questaoBuscar != null)
            {
                questaoBuscar.SetQlc_ordem(antigaOrdem);
                repository.Editar(questaoBuscar);
                repository.Commit();
            }


            questaoEditar.SetQlc_ordem(alterarNovaOrdem);
            repository.Editar(questaoEditar);
            repository.Commit();

            // Always returns true once both updates are committed.
            return true;
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            QuestaoLimiteCreditoRepository repository = new QuestaoLimiteCreditoRepository(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa); //0

            // Selects every question of the company with one parameterised query.
            string sql = @"select * from QuestaoLimiteCredito where emp_id = {0}";

            // All rows are returned in a single result, with total fixed at 1.
            return new RetornoSincroDTO()
            {
                dados = repository.ComandoSql(sql, parametros),
                total = 1
            };
        }
    }
}
