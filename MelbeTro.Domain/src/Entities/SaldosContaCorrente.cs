/*
 * Records a current-account balance snapshot: the account id, the moment it was taken and the
 * amount. The constructor stores all three through setters, and only the account id is checked;
 * any date and any decimal, including zero or negative, are accepted.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class SaldosContaCorrente : EntidadeSincro
    {
        [DataMember]
        public long scc_id { get; set; }
        [DataMember]
        public long ctc_id { get; private set; }
        [DataMember]
        public DateTime scc_datahora { get; private set; }
        [DataMember]
        public decimal scc_saldo { get; private set; }
        public virtual ContaCorrente ContaCorrente { get; set; }

        protected SaldosContaCorrente() { }

        public SaldosContaCorrente(long idContaCorrente, DateTime dataHoraSaldo, decimal saldoContaCorrente)
        {
            SetCtc_Id(idContaCorrente);
            SetScc_Datahora(dataHoraSaldo);
            SetScc_saldo(saldoContaCorrente);
        }

        public void SetCtc_Id(long idContaCorrente)
        {
            // The guard runs before the assignment, so ctc_id keeps its old value if the check
            // does not return.
            Guard.ParaIdValido(idContaCorrente, "O código da conta corrente não foi informado!");
            ctc_id = idContaCorrente;
        }
        public void SetScc_Datahora(DateTime dataHoraSaldo)
        {
            scc_datahora = dataHoraSaldo;
        }
        public void SetScc_saldo(decimal saldoContaCorrente)
        {
            scc_saldo = saldoContaCorrente;
        }
    }
}
