/*
 * Records a start and end time with a description and a place for one user id, linked to that user
 * through the Usuario navigation property. Unlike most entities in this document, it does not
 * derive from EntidadeSincro. The constructor runs every setter, so the user id, description and
 * place are all guarded at creation, while cms_id stays 0 until it is assigned through its public
 * setter.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;


namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Compromisso
    {
        [DataMember]
        public Int64 cms_id { get; set; }
        [DataMember]
        public Int32 usu_id { get; private set; }
        [DataMember]
        public DateTime cms_inicio { get; private set; }
        [DataMember]
        public DateTime cms_fim { get; private set; }
        [DataMember]
        public String cms_descricao { get; private set; }
        [DataMember]
        public String cms_local { get; private set; }

        public virtual Usuario Usuario { get; set; }
        protected Compromisso() { }

        public Compromisso(
          Int32 usuarioId,
          DateTime dataInicialCompromisso,
          DateTime dataFinalCompromisso,
          String descricaoCompromisso,
          String localCompromisso
        )
        {
            this.SetCms_UsuarioId(usuarioId);
            this.SetCms_Inicio(dataInicialCompromisso);
            this.SetCms_Fim(dataFinalCompromisso);
            this.SetCms_Descricao(descricaoCompromisso);
            this.SetCms_Local(localCompromisso);
        }
        public void SetCms_UsuarioId(Int32 usuarioId) {
            Guard.ParaIdValido(usuarioId, "O código do usuário é invalido !");
            this.usu_id = usuarioId;
        }
        /// <summary>
        /// Start and end are stored independently and neither setter compares them, so an end
        /// earlier than the start is accepted.
        /// </summary>
        public void SetCms_Inicio(DateTime dataInicialCompromisso) {
            this.cms_inicio = dataInicialCompromisso;
        }
        public void SetCms_Fim(DateTime dataFinalCompromisso){
            this.cms_fim = dataFinalCompromisso;
        }
        public void SetCms_Descricao(String descricaoCompromisso) {
            Guard.ParaNullOuEmBranco(descricaoCompromisso, "A descrição do compromisso não foi informada !");
            this.cms_descricao = descricaoCompromisso;
        }
        /// <summary>
        /// Like the description, the place must pass Guard.ParaNullOuEmBranco, so it is required
        /// rather than optional.
        /// </summary>
        public void SetCms_Local(String localCompromisso) {
            Guard.ParaNullOuEmBranco(localCompromisso, "O local do compromisso não foi informada !");
            this.cms_local = localCompromisso;
        }
    }
}
