/*
 * Holds an IPI CST code and its description. The constructor sends the description through a
 * setter that requires it to be non-blank.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CstIpiNcm : EntidadeSincro
    {
        /// <summary>
        /// Public key left null by the constructor.
        /// </summary>
        [DataMember]
        public string cip_id { get; set; }
        [DataMember]
        public string cip_descricao { get; private set; }

        protected CstIpiNcm() { }

        public CstIpiNcm(string descricaoCstIpiNcm)
        {
            this.SetCip_CstIpiNcm(descricaoCstIpiNcm);
        }

        public void SetCip_CstIpiNcm(string descricaoCstIpiNcm)
        {
            Guard.ParaNullOuEmBranco(descricaoCstIpiNcm, "A descrição do CST IPI não foi informada !");
            this.cip_descricao = descricaoCstIpiNcm;
        }
    }
}
