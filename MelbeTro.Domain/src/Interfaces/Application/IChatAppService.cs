/*
 * Chat service: conversations keyed by Guid, messages between the logged-in user and a recipient
 * found by email, attachments per message, and notifications per company and user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IChatAppService
    {
        IEnumerable<Chat> ListarTodos(long codigoEmpresa, long codigoUsuario);

        Chat CriarConversa(long codigoEmpresa, dynamic dadosChat);

        /// <summary>
        /// Excluir returns a Chat rather than a bool like the notification removal.
        /// </summary>
        Chat Excluir(Guid codigoChat);

        ChatMensagem AdicionarMensagem(dynamic dados);

        IEnumerable<ChatMensagem> ListarMensagens(long codigoEmpresa, long codigoUsuarioLogado, string emailDestinatario);
        IEnumerable<ChatMensagem> ListarUltimaMensagem(long codigoUsuarioLogado, string emailDestinatario);
        IQueryable<ChatMensagensUsuarioDTO> ListarMensagensUsuarios(long codigoEmpresa, long codigoUsuario);

        IQueryable<ChatAnexosDTO> RetornaAnexosMensagens(Guid idMensagem, long codigoEmpresa, long codigoUsuarioLogado);

        /// <summary>
        /// Notifications take an int company code, while the other methods take a long.
        /// </summary>
        List<ChatNotificacao> ListarNovasNotificacoes(int codigoEmpresa, long codigoUsuario);

        bool ExcluirNotificacao(int codigoEmpresa, long codigoUsuario, string emailOrigem);
    }
}
