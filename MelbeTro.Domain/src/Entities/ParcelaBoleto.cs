/*
 * Links an installment, a boleto and a remittance by id as a data-contract record, with no Guard
 * checks on any of them. isp_id has a public setter and is not set by the constructor, so it stays
 * 0 until assigned.
 */
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ParcelaBoleto
    {
        [DataMember]
        public long prb_id { get; set; }
        [DataMember]
        public long prc_id { get; private set; }
        [DataMember]
        public long bol_id { get; private set; }
        [DataMember]
        public long rem_id { get; private set; }
        [DataMember]
        public long isp_id { get; set; }

        /// <summary>
        /// None of the navigation properties, InstrucaoBoleto included, carry DataMember, so they
        /// are left out of data-contract serialization.
        /// </summary>
        public virtual Parcela Parcela { get; set; }
        public virtual InstrucaoBoleto InstrucaoBoleto { get; set; }
        public virtual Boleto Boleto { get; set; }
        public virtual RemessaBoleto RemessaBoleto { get; set; }

        protected ParcelaBoleto() { }

        public ParcelaBoleto(long idParcela, long idBoleto, long idRemessa)
        {
            SetPrc_Id(idParcela);
            SetBol_Id(idBoleto);
            SetRem_Id(idRemessa);
        }

        public void SetPrc_Id(long idParcela)
        {
            prc_id = idParcela;
        }

        public void SetBol_Id(long idBoleto)
        {
            bol_id = idBoleto;
        }

        public void SetRem_Id(long idRemessa)
        {
            rem_id = idRemessa;
        }
    }
}
