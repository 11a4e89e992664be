/*
 * Declares notification operations: inclusion, deletion by Guid or in bulk per user, day-scoped
 * and full listings, and generating the day's notifications from a user id and an optional last
 * login.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotificacaoAppService
    {
        /// <summary>
        /// A statically typed Notificacao argument binds to the entity overload below, while a
        /// dynamic argument leaves the choice of overload to run time.
        /// </summary>
        bool Incluir(dynamic notificacao);
        bool Incluir(Notificacao notificacao);
        bool Excluir(Guid codigoNotificacao);
        bool ExcluirTodos(long codigoUsuario);
        bool ExcluirTodosDia(long codigoUsuario);
        IQueryable<Notificacao> ListarDoDia(int codigoUsuario, long? codigoLocal);
        IQueryable<Notificacao> ListarTodos(long codigoUsuario, long? codigoLocal);
        void GerarNotificacoesDoDia(long usuarioId, DateTime? ultimoLogin);
    }
}
