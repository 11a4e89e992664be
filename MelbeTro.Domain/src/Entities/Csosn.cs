/*
 * Holds a CSOSN code with its description and complementary description. It also lists the ICMS
 * origin-destination rows and tax exceptions that use it. Both descriptions are required and
 * checked in their setters, which the constructor calls once each.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Csosn : EntidadeSincro
    {
        /// <summary>
        /// String key with a public setter. The constructor does not assign it, so a new instance
        /// has a null key until it is set.
        /// </summary>
        [DataMember]
        public string cso_id { get; set; }
        [DataMember]
        public string cso_descricao { get; private set; }
        [DataMember]
        public string cso_descricaocomplementar { get; private set; }
        
        public virtual System.Collections.Generic.ICollection<IcmsOrigemDestino> IcmsOrigensDestinos { get; set; }
        public virtual System.Collections.Generic.ICollection<ExcecaoTributaria> ExcecoesTributarias { get; set; }


        protected Csosn() { }

        public Csosn(string descricaoCsosn, string descricaoComplementarCsosn)
        {
            this.SetCso_DescricaoCsosn(descricaoCsosn);
            this.SetCso_DescricaoComplementarCsosn(descricaoComplementarCsosn);            
        }

        public void SetCso_DescricaoCsosn(string descricaoCsosn)
		{
			Guard.ParaNullOuEmBranco(descricaoCsosn, "A Descrição do Csosn não foi informada !");
			this.cso_descricao = descricaoCsosn;
		}

		public void SetCso_DescricaoComplementarCsosn(string descricaoComplementarCsosn)
		{
			Guard.ParaNullOuEmBranco(descricaoComplementarCsosn, "A Descrição complementar do Csosn não foi informada !");
			this.cso_descricaocomplementar = descricaoComplementarCsosn;
		}
    }
}
