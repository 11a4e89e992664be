/*
 * Links a seller to the value of a custom field in CamposPersonalizados, using the seller id and
 * cap_id. The constructor checks both ids with Guard.ParaIdValido. It stores the value as given,
 * with no null or blank check.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class VendedorCampoPersonalizado
    {
        [DataMember]
        public Int64 vcp_id { get; set; }
        [DataMember]
        public Int64 ven_id { get; private set; }
        [DataMember]
        public Int64 cap_id { get; private set; }
        [DataMember]
        public string vcp_valor { get; private set; }

        /// <summary>
        /// Not DataMembers, so contract serialization carries only vcp_id, ven_id, cap_id and
        /// vcp_valor.
        /// </summary>
        public virtual Vendedor Vendedor { get; set; }
        public virtual CamposPersonalizados CamposPersonalizados { get; set; }

        /// <summary>
        /// Protected, so public creation goes through the constructor that checks both ids.
        /// </summary>
        protected VendedorCampoPersonalizado()
        { }

        public VendedorCampoPersonalizado(Int64 idVendedor, Int64 idCampoPersonalizado, string valorCampoPersonalizado)
        {
            SetVen_id(idVendedor);
            SetCap_id(idCampoPersonalizado);
            SetVcp_valor(valorCampoPersonalizado);
        }
        public void SetVen_id(Int64 idVendedor)
        {
            Guard.ParaIdValido(idVendedor, "O código do vendedor deve ser informado!");
            ven_id = idVendedor;
        }
        public void SetCap_id(Int64 idCampoPersonalizado)
        {
            Guard.ParaIdValido(idCampoPersonalizado, "O campo adicional deve ser informado!");
            cap_id = idCampoPersonalizado;
        }
        public void SetVcp_valor(string valorCampoPersonalizado)
        {
            vcp_valor = valorCampoPersonalizado;
        }
    }
}
