/*
 * Associates an NCM value object with a UF string. It shares the fcp_uf column name with
 * FundoCombatePobreza, the record its navigation points to. Both setters run in the constructor,
 * and only the UF is checked.
 */
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class FundoCombatePobrezaNcm : EntidadeSincro
    {
        [DataMember]
        public int fcn_id { get; set; }
        [DataMember]
        public string fcp_uf { get; private set; }
        [DataMember]
        public NCM fcn_ncm { get; private set; }

        public virtual FundoCombatePobreza FundoCombatePobreza { get; set; }

        protected FundoCombatePobrezaNcm() { }

        public FundoCombatePobrezaNcm(string uf, NCM ncm)
        {
            SetFcp_uf(uf);
            SetFcn_ncm(ncm);
        }

        public void SetFcp_uf(string uf)
        {
            // Same two checks as FundoCombatePobreza.SetFcp_uf, in the same order, with different
            // messages.
            Guard.ParaNullOuEmBranco(uf, "O estado deve ser informado!");
            Guard.ValidarTamanhoString(uf, 2, 2, "Estado inválido!");

            fcp_uf = uf;
        }

        public void SetFcn_ncm(NCM ncm)
        {
            // The NCM is stored without a null check.
            fcn_ncm = ncm;
        }
    }
}
