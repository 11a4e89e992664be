/*
 * Pairs a CEST id with an NCM value object, and holds the products listed in Produtos.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CestNcm : EntidadeSincro
    {
        [DataMember]
        public int cen_id { get; set; }
        [DataMember]
        public string cet_id { get; private set; }
        [DataMember]
        public NCM cen_ncm { get; private set; }

        public virtual Cest Cest { get; set; }
        public virtual ICollection<Produto> Produtos { get; set; }

        /// <summary>
        /// Unlike the other entities here, this constructor is public, so callers can create an
        /// instance without going through SetCet_Id's guard.
        /// </summary>
        public CestNcm() { }

        public CestNcm(string idCest, NCM ncm)
        {
            SetCet_Id(idCest);
            SetCen_ncm(ncm);
        }

        public void SetCet_Id(string idCest)
        {
            Guard.ParaNullOuEmBranco(idCest, "O Cest deve ser informado!");
            cet_id = idCest;
        }

        public void SetCen_ncm(NCM ncm)
        {
            // The NCM is stored without any guard.
            cen_ncm = ncm;
        }


    }
}
