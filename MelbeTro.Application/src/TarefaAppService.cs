/*
 * Manages users' tasks by turning loosely typed input into Tarefa entities and storing them
 * through a MongoDbRepository. Each method builds its own repository, so no state is shared
 * between calls and they can be made in any order. Creation records the calling user as creator.
 * The edit methods load a task by id and overwrite its fields before saving it back. Deletion is
 * allowed only to the creator, and listing returns the tasks assigned to a user.
 */
#region

using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

#endregion

namespace MelbeTro.Application
{
    public class TarefaAppService : ITarefaAppService
    {
        /// <summary>
        /// The executor id and priority come from nested members (usu.usu_id and trf.key), unlike
        /// the flat names Editar reads; inclusion and start dates are both set to the current local
        /// time.
        /// </summary>
        public Tarefa Incluir(long idUsuario, dynamic dadosTarefa)
        {
            var repositorio = new MongoDbRepository<Tarefa>();
            var tarefa = new Tarefa
            {
                usu_respexecucao = (long)dadosTarefa.usu.usu_id,
                usu_respinclusao = idUsuario,
                trf_datainclusao = DateTime.Now,
                trf_datainicio = DateTime.Now,
                trf_datamaximaconclusao = (DateTime?)dadosTarefa.trf_datamaximaconclusao,
                trf_dataconclusao = (DateTime?)dadosTarefa.trf_dataconclusao,
                trf_prioridade = (int)dadosTarefa.trf.key,
                trf_descricao = (string)dadosTarefa.trf_descricao
            };

            repositorio.Incluir(tarefa);

            return tarefa;
        }

        public Tarefa Editar(dynamic dadosTarefa)
        {
            var repositorio = new MongoDbRepository<Tarefa>();
            var tarefa = repositorio.RetornarPorId((Guid)dadosTarefa.id);
            // When no task matches the id, nothing is saved and null is returned to the caller.
            if (tarefa != null)
            {
                // The executor and priority are read here as flat members, and the creator field
                // is left as stored.
                tarefa.usu_respexecucao = (long)dadosTarefa.usu_respexecucao;
                tarefa.trf_datainclusao = (DateTime)dadosTarefa.trf_datainclusao;
                tarefa.trf_datainicio = (DateTime)dadosTarefa.trf_datainicio;
                tarefa.trf_datamaximaconclusao = (DateTime?)dadosTarefa.trf_datamaximaconclusao;
                tarefa.trf_dataconclusao = (DateTime?)dadosTarefa.trf_dataconclusao;
                tarefa.trf_prioridade = (int)dadosTarefa.trf_prioridade;
                tarefa.trf_descricao = (string)dadosTarefa.trf_descricao;

                repositorio.Alterar((Guid)dadosTarefa.id, tarefa);
            }

            return tarefa;
        }

        public bool Excluir(long idUsuarioLogado, Guid codigoTarefa)
        {
            var repositorio = new MongoDbRepository<Tarefa>();
            var excluido = false;
            var tarefa = repositorio.RetornarPorId(codigoTarefa);
            // Only the user who created the task may delete it; a missing task and another user's
            // id both give false.
            if (tarefa != null && tarefa.usu_respinclusao == idUsuarioLogado)
            {
                repositorio.Excluir(tarefa);
                excluido = true;
            }

            return excluido;
        }

        public IQueryable<Tarefa> ListarTarefas(long idUsuario, string filtro = null)
        {
            var repositorio = new MongoDbRepository<Tarefa>();
            // A null or empty filter lists every task assigned to the user; otherwise the
            // description must equal the filter exactly.
            var listaTarefas = string.IsNullOrEmpty(filtro) ?
                repositorio.BuscarPor(t => t.usu_respexecucao == idUsuario) :
                repositorio.BuscarPor(t => t.usu_respexecucao == idUsuario && t.trf_descricao == filtro);

            return listaTarefas.AsQueryable();
        }

        /// <summary>
        /// Works like Editar but leaves executor and priority untouched, changing only the four
        /// dates and the description.
        /// </summary>
        public Tarefa EditarDatasTarefa(dynamic dadosTarefa)
        {
            var repositorio = new MongoDbRepository<Tarefa>();
            var tarefa = repositorio.RetornarPorId((Guid)dadosTarefa.id);
            if (tarefa != null)
            {
                tarefa.trf_datainclusao = (DateTime)dadosTarefa.trf_datainclusao;
                tarefa.trf_datainicio = (DateTime)dadosTarefa.trf_datainicio;
                tarefa.trf_datamaximaconclusao = (DateTime?)dadosTarefa.trf_datamaximaconclusao;
                tarefa.trf_dataconclusao = (DateTime?)dadosTarefa.trf_dataconclusao;
                tarefa.trf_descricao = (string)dadosTarefa.trf_descricao;

                repositorio.Alterar((Guid)dadosTarefa.id, tarefa);
            }

            return tarefa;
        }
    }
}
