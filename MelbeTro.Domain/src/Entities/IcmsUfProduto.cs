/*
 * Links a product to the ICMS rule used for one state. Unlike the other entities here, its
 * parameterless constructor and all property setters are public, so only the three-argument
 * constructor and SetIcm_id apply any checks.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Tributação de ICMS de um produto para uma UF.
    /// </summary>
    [DataContract]
    public class IcmsUfProduto : EntidadeSincro
    {
        [DataMember]
        public long iup_id { get; set; }
        [DataMember]
        public long icm_id { get; set; }
        [DataMember]
        public long pro_id { get; set; }
        [DataMember]
        public string iup_uf { get; set; }

        public virtual TributacaoIcms TributacaoIcms { get; set; }
        public virtual Produto Produto { get; set; }

        public IcmsUfProduto()
        {
        }

        public IcmsUfProduto(long idTributacaoIcms, long idProduto, string uf)
        {
            Guard.ParaIdValido(idTributacaoIcms, "A tributação do ICMS não foi informada!");
            Guard.ParaNullOuEmBranco(uf, "A UF não foi informada!");
            icm_id = idTributacaoIcms;
            // The product id is stored as given, and the state is upper-cased but not
            // length-checked here, unlike in IcmsOrigemDestino.
            pro_id = idProduto;
            iup_uf = uf.ToUpper();
        }

        public void SetIcm_id(long idTributacaoIcms)
        {
            Guard.ParaIdValido(idTributacaoIcms, "A tributação do ICMS não foi informada!");
            icm_id = idTributacaoIcms;
        }
    }
}
