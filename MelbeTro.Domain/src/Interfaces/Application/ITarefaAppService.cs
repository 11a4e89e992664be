/*
 * Contract for user tasks identified by Guid: add for a user, edit, edit dates, delete as the
 * logged user, and list a user's tasks. Writes take dynamic payloads.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITarefaAppService
    {
        Tarefa Incluir(long idUsuario, dynamic dadosTarefa);

        Tarefa Editar(dynamic dadosTarefa);

        bool Excluir(long idUsuarioLogado, Guid codigoTarefa);

        IQueryable<Tarefa> ListarTarefas(long idUsuario, string filtro = null);

        Tarefa EditarDatasTarefa(dynamic dadosTarefa);
    }
}
