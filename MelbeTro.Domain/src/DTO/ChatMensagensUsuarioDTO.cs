/*
 * Root of the chat tree for one user: the company and user ids, the name and email, a Guid and the
 * user's conversations. Because every constructor in the chain creates its child list, a new tree
 * can be walked without null checks.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ChatMensagensUsuarioDTO
    {
        public ChatMensagensUsuarioDTO()
        {
            conversas = new List<ChatConversasDTO>();
        }

        public long emp_id { get; set; }
        public long usu_id { get; set; }
        public string usu_nome { get; set; }
        public string usu_email { get; set; }
        public Guid id { get; set; }
        public List<ChatConversasDTO> conversas { get; set; }
    }
}
