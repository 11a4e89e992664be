/*
 * Links a seller to the value of an additional field. The constructor sets the seller id and the
 * field id, checking each with Guard.ParaIdValido. It then sets the value, which is stored without
 * any check and may be null or empty.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class VendedorCampoAdicional
    {
        [DataMember]
        public Int64 vca_id { get; set; }
        [DataMember]
        public Int64 ven_id { get; private set; }
        [DataMember]
        public Int64 cac_id { get; private set; }
        [DataMember]
        public string vca_valor { get; private set; }

        /// <summary>
        /// These navigations are not DataMembers, so only the ids and the value go through contract
        /// serialization.
        /// </summary>
        public virtual Vendedor Vendedor { get; set; }
        public virtual CampoAdicional CampoAdicional { get; set; }

        /// <summary>
        /// Protected, so public creation goes through the checking constructor.
        /// </summary>
        protected VendedorCampoAdicional()
        { }

        public VendedorCampoAdicional(Int64 idVendedor, Int64 idCampoAdicional, string valorCampoAdicional)
        {
            SetVen_id(idVendedor);
            SetCac_id(idCampoAdicional);
            SetVca_valor(valorCampoAdicional);
        }
        public void SetVen_id(Int64 idVendedor)
        {
            Guard.ParaIdValido(idVendedor, "O código do vendedor deve ser informado!");
            ven_id = idVendedor;
        }
        public void SetCac_id(Int64 idCampoAdicional)
        {
            Guard.ParaIdValido(idCampoAdicional, "O campo adicional deve ser informado!");
            cac_id = idCampoAdicional;
        }
        public void SetVca_valor(string valorCampoAdicional)
        {
            vca_valor = valorCampoAdicional;
        }
    }
}
