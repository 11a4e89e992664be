/*
 * Stores and reorders answers to credit-limit questions, and serves them for sync download. Each
 * method builds its own repository over a new MelbeTroContext, so no context or tracked state is
 * shared between calls, and writes are saved only when Commit runs. Inserir and
 * AlterarOrdemRegistros read members of dynamic input at runtime, so a missing member or a failed
 * cast throws. DownloadDados filters answers by company through their question.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;


namespace MelbeTro.Application
{
    /// <summary>
    /// CLASSE PARA AS OPERAÇÕES DO MÉTODO RespostaLimiteCredito
    /// </summary>

    public class RespostaLimiteCreditoAppService : EntidadeDownloadAppService, IRespostaLimiteCreditoAppService
    {

        /// <summary>
        /// INSERE A RESPOSTA DO LIMITE DE CREDITO
        /// </summary>
        /// <returns>RespostaLimiteCredito</returns>

        public RespostaLimiteCredito Inserir(dynamic dados)
        {

            RepositoryBase<RespostaLimiteCredito> repos = new RepositoryBase<RespostaLimiteCredito>(new MelbeTroContext());

            // Each item carries a resposta object and a pergunta object, and their fields feed the
            // entity constructor below.
            foreach (var item in dados)
            {
                SomaSubtrai soma = item.resposta.rlc_somasubtrai;
                long idQuestao = (long)item.pergunta.qlc_id;
                int ordem = (int)item.resposta.rlc_ordem;
                string resposta = (string)item.resposta.rlc_resposta;
                Decimal valor = (Decimal)item.resposta.rlc_percentual;


                RespostaLimiteCredito respostaLimiteCredito = new RespostaLimiteCredito(idQuestao, ordem, resposta, soma, valor);
                // The entity is saved with Commit, and the returned object is the same instance
                // that was inserted.
                repos.Inserir(respostaLimiteCredito);
                repos.Commit();
                return respostaLimiteCredito;

            }

            // Reached when dados has no elements, so callers must handle null.
            return null;


        }
        /// <summary>
        /// ALTERA A ORDEM DA RESPOSTA DO LIMITE DE CREDITO
        /// </summary>
        /// <returns>bool</returns>
        public bool AlterarOrdemRegistros(dynamic dadosRespostas)
        {
            RepositoryBase<RespostaLimiteCredito> repos = new RepositoryBase<RespostaLimiteCredito>(new MelbeTroContext());

            foreach (var item in dadosRespostas)
            {
                // rlc_id is cast to int for the lookup, and each answer found gets its new order
                // and is marked for update.
                RespostaLimiteCredito dados = repos.BuscarPorId((int)item.rlc_id);
                dados.rlc_ordem = (int)item.rlc_ordem;
                repos.Editar(dados);
                
               
            }
            // A single Commit after the loop saves all new orders together. If the loop throws,
            // this Commit is not reached.
            repos.Commit();            
            return true;
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {

            RepositoryBase<RespostaLimiteCredito> repos = new RepositoryBase<RespostaLimiteCredito>(new MelbeTroContext());

            var p = new List<dynamic>();
            // codigoEmpresa sits at index 0 of p, which matches the {0} placeholder in the query.
            p.Add(codigoEmpresa);

            // An answer is selected only when its question's emp_id equals the given company,
            // through the join on qlc_id.
            string sql = @"select RespostaLimiteCredito.* from RespostaLimiteCredito inner join QuestaoLimiteCredito on (QuestaoLimiteCredito.qlc_id = RespostaLimiteCredito.qlc_id AND QuestaoLimiteCredito.emp_id = {0})";
             
            var retorno = new RetornoSincroDTO()
            {
                dados = repos.ComandoSql(sql, p),
                total = 1
            };

            return retorno;

        }


    }
}
