/*
 * One conversation under a user: the other party's email, a count of new messages and the message
 * list, which the constructor starts empty.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ChatConversasDTO
    {
        public ChatConversasDTO()
        {
            mensagens = new List<ChatMensagensDTO>();
        }

        public string usu_email { get; set; }
        /// <summary>
        /// A plain stored count; it is not derived from the mensagens list, so the two can
        /// disagree.
        /// </summary>
        public int con_novasmensagens { get; set; }
        public List<ChatMensagensDTO> mensagens { get; set; }
    }
}
