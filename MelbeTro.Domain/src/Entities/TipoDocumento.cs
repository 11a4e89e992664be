/*
 * Describes a document type referenced by MovimentoContaCorrente records. Unlike most entities
 * here, its id is passed to the constructor and validated instead of being left for outside
 * assignment, although the property still has a public setter.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoDocumento : EntidadeSincro
    {
        [DataMember]
        public int tpd_id { get; set; }
        [DataMember]
        public string tpd_descricao { get; private set; }

        public virtual ICollection<MovimentoContaCorrente> MovimedntosContasCorrentes { get; set; }

        protected TipoDocumento() { }
        public TipoDocumento(int idTipoDocumento, string descricao)
        {
            SetTpd_Id(idTipoDocumento);
            SetTpd_Descricao(descricao);
        }
        /// <summary>
        /// This setter is the only path that checks the id; assigning tpd_id directly through the
        /// property bypasses Guard.ParaIdValido.
        /// </summary>
        public void SetTpd_Id(int idTipoDocumento)
        {
            Guard.ParaIdValido(idTipoDocumento, "O código do tipo de documento não foi informado!");
            tpd_id = idTipoDocumento;
        }
        public void SetTpd_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição do tipo de documento não foi informada!");
            tpd_descricao = descricao;
        }
    }
}
