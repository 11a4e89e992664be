/*
 * Models a user group that belongs to a company and travels through a data contract. The public
 * constructor runs every setter in turn, so a new group passes the same checks as later edits, and
 * each setter validates before it assigns. Only the DataMember properties are part of the
 * contract; the Usuario collection is not.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Grupo de usuários de uma empresa; as permissões do grupo passam aos seus usuários.
    /// </summary>
    [DataContract]
    public class GrupoUsuario : EntidadeSincro
    {
        /// <summary>
        /// gru_id has a public setter so the key can be assigned from outside, while every other
        /// field changes only through its Set method.
        /// </summary>
        [DataMember]
        public long gru_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public string gru_nome { get; private set; }
        [DataMember]
        public string gru_descricao { get; private set; }
        [DataMember]
        public bool gru_ativo { get; private set; }

        public virtual ICollection<Usuario> Usuario { get; set; }

        // construtor do EF
        protected GrupoUsuario()
        {
        }

        public GrupoUsuario(int idEmpresa, string nome, string descricao, bool ativo)
        {
            SetEmp_Id(idEmpresa);
            SetGru_Nome(nome);
            SetGru_Descricao(descricao);
            SetGru_Ativo(ativo);
        }

        public void SetEmp_Id(int idEmpresa)
        {
            Guard.ParaIdValido(idEmpresa, "A empresa não foi informada!");
            emp_id = idEmpresa;
        }

        public void SetGru_Nome(string nome)
        {
            Guard.ParaNullOuEmBranco(nome, "O nome do grupo de usuários não foi informado!");
            Guard.ValidarTamanhoString(nome, 80, "O nome do grupo de usuários deve ter no máximo 80 caracteres!");
            gru_nome = nome;
        }

        public void SetGru_Descricao(string descricao)
        {
            // Null or empty skips the length check and is stored as given, which makes the
            // description optional; only a non-empty value is held to the 500-character limit.
            if (!string.IsNullOrEmpty(descricao))
                Guard.ValidarTamanhoString(descricao, 500, "A descrição do grupo de usuários deve ter no máximo 500 caracteres!");
            gru_descricao = descricao;
        }

        public void SetGru_Ativo(bool ativo)
        {
            gru_ativo = ativo;
        }
    }
}
