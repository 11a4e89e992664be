/*
 * Records one named group tied to a user id, with an inclusion date. It uses Guard overloads that
 * take a field label rather than a full message. The name is checked for blank first and then for
 * length, with 100 passed as the limit. gre_datainclusao has a public setter, so it can change
 * outside SetGre_DataInclusao.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities

{
    [DataContract]
    public class GrupoEmpresarial
    {
        [DataMember]
        public long gre_id { get; set; }
        [DataMember]
        public int usu_id { get; private set; }
        [DataMember]
        public string gre_nome { get; private set; }
        [DataMember]
        public DateTime gre_datainclusao { get; set; }

        //EF
        public virtual Usuario Usuario { get; set; }

        protected GrupoEmpresarial() { }

        public GrupoEmpresarial(int usuarioId, string nome, DateTime dataInclusao)
        {
            SetUsu_Id(usuarioId);
            SetGre_Nome(nome);
            SetGre_DataInclusao(dataInclusao);
        }

        public void SetUsu_Id(int usuarioId)
        {
            // The argument order here is label, then value, the reverse of the other ParaIdValido
            // calls in these entities.
            Guard.ParaIdValido("Id do usuário", usuarioId);

            this.usu_id = usuarioId;
        }

        public void SetGre_Nome(string nome)
        {
            // The blank check comes before the length check, so a null name is rejected before its
            // length is read.
            Guard.ParaNullOuEmBrancoMensagemPadrao(nome, "nome do grupo empresarial");
            Guard.ValidarTamanhoString("nome do grupo empresarial", nome, 100);

            this.gre_nome = nome;
        }
        public void SetGre_DataInclusao(DateTime dataInclusao)
        {
            this.gre_datainclusao = dataInclusao;
        }
    }
}
