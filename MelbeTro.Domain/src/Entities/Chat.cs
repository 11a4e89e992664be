/*
 * Holds chat data in classes derived from MongoEntityBase. Chat groups one user's conversations
 * and groups within a company. ChatMensagem stores individual messages and points to a
 * conversation through con_id. The other classes are nested parts or notification payloads. None
 * of the constructors validate their input, and lists are assigned by reference, so later changes
 * to the caller's list show up in the entity.
 */
using System;
using System.Collections.Generic;


namespace MelbeTro.Domain.Entities
{
    public class Chat : MongoEntityBase
    {
        public long emp_id { get; set; }
        public long usu_id { get; set; }
        /// <summary>
        /// Both lists are the same instances passed to the constructor. No empty list is created
        /// when null is passed.
        /// </summary>
        public List<ChatConversa> conversas { get; set; }
        public List<ChatGrupo> grupos { get; set; }

        public Chat(long codigoEmpresa, long codigoUsuario, List<ChatConversa> conversas, List<ChatGrupo> grupo)
        {
            this.emp_id = codigoEmpresa;
            this.usu_id = codigoUsuario;
            this.conversas = conversas;
            this.grupos = grupo;
        }
    }

    public class ChatConversa
    {
        public System.Guid con_id { get; set; }
        public string usu_email { get; set; }
        /// <summary>
        /// New-message count as supplied by the caller; nothing in this class increments or resets
        /// it.
        /// </summary>
        public int con_novasmensagens { get; set; }

        public ChatConversa(Guid idConversa, string email, int novasMensagens)
        {
            con_id = idConversa;
            usu_email = email;
            con_novasmensagens = novasMensagens;
        }
    }

    public class ChatGrupo
    {
        public string gru_descricao { get; set; }
        public List<ChatParticipante> participantes { get; set; }
        public List<GrupoMensagem> mensagens { get; set; }

        public ChatGrupo(string descricao, List<ChatParticipante> participantes, List<GrupoMensagem> msgs)
        {
            this.gru_descricao = descricao;
            this.participantes = participantes;
            this.mensagens = msgs;
        }
    }

    public class ChatParticipante
    {
        public long usu_id { get; set; }

        public ChatParticipante(long codigoUsuario)
        {
            usu_id = codigoUsuario;
        }
    }

    public class GrupoMensagem
    {
        public long usu_id { get; set; }
        public string gru_texto { get; set; }
        public byte[] msg_anexo { get; set; }
        public string msg_tipoanexo { get; set; }
        /// <summary>
        /// Set to DateTime.Now at construction, so it records the local time of the machine that
        /// creates it, not UTC.
        /// </summary>
        public DateTime msg_dataenvio { get; set; }

        public GrupoMensagem(long codigoUsuario, string texto, byte[] anexo, string tipoAnexo)
        {
            this.usu_id = codigoUsuario;
            this.gru_texto = texto;
            this.msg_anexo = anexo;
            this.msg_tipoanexo = tipoAnexo;
            this.msg_dataenvio = DateTime.Now;
        }
    }

    public class ChatNotificacao
    {
        public string usuario { get; set; }
        /// <summary>
        /// Pairs the user identifier string with its total. This class does not inherit
        /// MongoEntityBase.
        /// </summary>
        public int totalNovasMensagens { get; set; }

        public ChatNotificacao(string usuario, int totalNovasMensagens)
        {
            this.usuario = usuario;
            this.totalNovasMensagens = totalNovasMensagens;
        }
    }

    public class ChatMensagem : MongoEntityBase
    {
        /// <summary>
        /// The caller supplies msg_id rather than it being generated here.
        /// </summary>
        public System.Guid msg_id { get; set; }
        public System.Guid con_id { get; set; }
        public string msg_texto { get; set; }
        public List<ChatAnexos> anexos { get; set; }
        public DateTime msg_dataenvio { get; set; }
        /// <summary>
        /// No constructor assigns this, so it stays at default(DateTime), which is
        /// DateTime.MinValue, until it is set.
        /// </summary>
        public DateTime msg_datavisualizada { get; set; }
        public bool msg_enviada { get; set; }

        public ChatMensagem(Guid idMensagem, Guid idConversa, string texto, List<ChatAnexos> anexo, bool msgEnviada)
        {
            msg_id = idMensagem;
            con_id = idConversa;
            msg_texto = texto;
            anexos = anexo;
            msg_dataenvio = DateTime.Now;
            msg_enviada = msgEnviada;
        }
    }

    public class ChatAnexos
    {
        public string anx_nome { get; set; }
        public byte[] anx_anexo { get; set; }
        public string anx_tipoanexo { get; set; }

        /// <summary>
        /// This is the only parameterless constructor in this file, so ChatAnexos can be built
        /// empty and filled through its setters.
        /// </summary>
        public ChatAnexos() { }

        public ChatAnexos(string nome, byte[] anexo, string tipoAnexo)
        {
            anx_nome = nome;
            anx_anexo = anexo;
            anx_tipoanexo = tipoAnexo;
        }
    }
}
