/*
 * Holds an ICMS CST code and its required description, plus the origin-destination rows and tax
 * exceptions that reference it.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CstIcms : EntidadeSincro
    {
        /// <summary>
        /// Public string key not set by the constructor, so it starts null; only the description is
        /// checked.
        /// </summary>
        [DataMember]
        public string cst_id { get; set; }
        [DataMember]
        public string cst_descricao { get; private set; }
        
        public virtual System.Collections.Generic.ICollection<IcmsOrigemDestino> IcmsOrigensDestinos { get; set; }
        public virtual System.Collections.Generic.ICollection<ExcecaoTributaria> ExcecoesTributarias { get; set; }


        protected CstIcms() { }

        public CstIcms(string descricaoCST)
        {
            this.SetCst_CstIcms(descricaoCST);            
        }

        public void SetCst_CstIcms(string descricaoCST)
		{
			Guard.ParaNullOuEmBranco(descricaoCST, "A Descrição do CST ICMS não foi informada !");
			this.cst_descricao = descricaoCST;
		}
    }
}
