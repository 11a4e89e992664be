/*
 * One chat message with its attachments, forming the third level of the ChatMensagensUsuarioDTO →
 * ChatConversasDTO → ChatMensagensDTO → ChatAnexosDTO tree; each level's constructor creates its
 * child list empty.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ChatMensagensDTO
    {
        public ChatMensagensDTO()
        {
            anexos = new List<ChatAnexosDTO>();
        }

        /// <summary>
        /// An unset Guid is Guid.Empty.
        /// </summary>
        public Guid msg_id { get; set; }
        public string msg_texto { get; set; }
        public List<ChatAnexosDTO> anexos { get; set; }
        public DateTime msg_dataenvio { get; set; }
        /// <summary>
        /// Non-nullable, so a message that has not been viewed still holds a value,
        /// DateTime.MinValue unless one is assigned.
        /// </summary>
        public DateTime msg_datavisualizada { get; set; }
        public bool msg_enviada { get; set; }
    }
}
