/*
 * Represents a message from one user (usu_id) to another (usu_destinatario), with its text,
 * inclusion date and read flag. Both user ids go through Guard.ParaIdValido and the text through
 * Guard.ParaNullOuEmBranco, while the date and the read flag are stored as given. The constructor
 * calls the setters in order, so the sender id is checked before the recipient id and both before
 * the text. The Usuario and Destinatario navigations have no DataMember and are not serialized.
 */
using System;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Mensagem
    {
        [DataMember]
        public long msg_id { get; set; }

        [DataMember]
        public long usu_id { get; private set; }

        [DataMember]
        public long usu_destinatario { get; private set; }

        [DataMember]
        public string msg_texto { get; private set; }

        [DataMember]
        public DateTime msg_datainclusao { get; private set; }

        [DataMember]
        public bool msg_lida { get; private set; }

        public virtual Usuario Usuario { get; set; }

        public virtual Usuario Destinatario { get; set; }
        // construtor para o EF
        protected Mensagem()
        {
        }

        public Mensagem(long usuarioId, long usuarioDestinatario, string mensagemTexto, DateTime mensagemDataInclusao, bool mensagemLida)
        {
            SetMsg_UsuarioId(usuarioId);
            SetMsg_Destinatario(usuarioDestinatario);
            SetMsg_Texto(mensagemTexto);
            SetMsg_Datainclusao(mensagemDataInclusao);
            // SetMsg_MensagemLifa sets the read flag, so a new message can be created already
            // marked as read.
            SetMsg_MensagemLifa(mensagemLida);
        }

        public void SetMsg_UsuarioId(long usuarioId)
        {
            Guard.ParaIdValido(usuarioId, "ID do usuário é inválido !");
            usu_id = usuarioId;
        }

        public void SetMsg_Destinatario(long usuarioDestinatario)
        {
            Guard.ParaIdValido(usuarioDestinatario, "ID do destinatario é invalido !");
            usu_destinatario = usuarioDestinatario;
        }

        public void SetMsg_Texto(string mensagemTexto)
        {
            Guard.ParaNullOuEmBranco(mensagemTexto, "A mensagem não foi informada !");
            msg_texto = mensagemTexto;
        }

        /// <summary>
        /// The inclusion date is stored as given and is not compared with the current time.
        /// </summary>
        public void SetMsg_Datainclusao(DateTime mensagemDataInclusao)
        {
            msg_datainclusao = mensagemDataInclusao;
        }

        public void SetMsg_MensagemLifa(bool mensagemLida)
        {
            msg_lida = mensagemLida;
        }
    }
}
