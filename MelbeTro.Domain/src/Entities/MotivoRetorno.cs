/*
 * Links a bank, keyed by the string ban_id, and a GrupoRetornoRemessa group to a return reason
 * code and description. None of its setters calls Guard, so null or empty codes and descriptions
 * and zero ids are all stored without checks.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class MotivoRetorno
    {
        [DataMember]
        public long mvr_id { get; set; }

        [DataMember]
        public string ban_id { get; private set; }

        [DataMember]
        public long grr_id { get; private set; }

        [DataMember]
        public string mvr_codigo { get; private set; }

        [DataMember]
        public string mvr_descricao { get; private set; }

        public virtual Banco Banco { get; set; }

        public virtual GrupoRetornoRemessa GrupoRetornoRemessa { get; set; }

        //construtor para o EF
        protected MotivoRetorno()
        {

        }

        /// <summary>
        /// Each argument is stored through its setter in the order listed, and no step validates
        /// it.
        /// </summary>
        public MotivoRetorno(string idBanco, long idGrupoRetornoRemessa, string codigoMotivoRetorno,
            string descricaoMotivoRetorno)
        {
            SetBan_Id(idBanco);
            SetGrr_Id(idGrupoRetornoRemessa);
            SetMvr_codigo(codigoMotivoRetorno);
            SetMvr_descricao(descricaoMotivoRetorno);
        }

        /// <summary>
        /// The bank key is stored exactly as passed, including null.
        /// </summary>
        public void SetBan_Id(string idBanco)
        {
            ban_id = idBanco;
        }

        public void SetGrr_Id(long idGrupoRetornoRemessa)
        {
            grr_id = idGrupoRetornoRemessa;
        }

        public void SetMvr_codigo(string codigoMotivoRetorno)
        {
            mvr_codigo = codigoMotivoRetorno;
        }

        public void SetMvr_descricao(string descricaoMotivoRetorno)
        {
            mvr_descricao = descricaoMotivoRetorno;
        }
    }
}
