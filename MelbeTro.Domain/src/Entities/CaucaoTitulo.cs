/*
 * Links a current-account movement to a cheque and a boleto as one deposit record. The constructor
 * requires all three ids, and each one is checked by Guard.ParaIdValido in its setter before it is
 * stored.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CaucaoTitulo : EntidadeSincro
    {
        /// <summary>
        /// No method here assigns cau_id; it has a private setter and no setter method.
        /// </summary>
        [DataMember]
        public long cau_id { get; private set; }

        [DataMember]
        public int mcc_id { get; private set; }

        [DataMember]
        public int chq_id { get; private set; }

        [DataMember]
        public int bol_id { get; private set; }

        /// <summary>
        /// These navigations point to the same records as mcc_id, chq_id and bol_id.
        /// </summary>
        public virtual MovimentoContaCorrente MovimentoContaCorrente { get; set; }
        public virtual Cheque Cheque { get; set; }
        public virtual Boleto Boleto { get; set; }

        protected CaucaoTitulo() {}

        /// <summary>
        /// All three ids are required together, so one instance always references a movement, a
        /// cheque and a boleto at once.
        /// </summary>
        public CaucaoTitulo(int idMovimentoContaCorrente, int idCheque, int idBoleto)
        {
            this.SetMcc_Id(idMovimentoContaCorrente);
            this.SetChq_Id(idCheque);
            this.SetBol_Id(idBoleto);
        }

        public void SetMcc_Id(int idMovimentoContaCorrente)
        {
            Guard.ParaIdValido(idMovimentoContaCorrente, "O código da conta corrente não foi informado!");
            this.mcc_id = idMovimentoContaCorrente;
        }

        public void SetChq_Id(int idCheque)
        {
            Guard.ParaIdValido(idCheque, "O código do cheque não foi informado!");
            this.chq_id = idCheque;
        }

        public void SetBol_Id(int idBoleto)
        {
            Guard.ParaIdValido(idBoleto, "O código do boleto não foi informado!");
            this.bol_id = idBoleto;
        }
    }
}
