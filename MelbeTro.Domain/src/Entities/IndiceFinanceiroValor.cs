/*
 * Holds one dated percentage of a financial index, linked to its parent through idf_id and a
 * navigation property. Its scalar values have private setters and no code here assigns them.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    public class IndiceFinanceiroValor
    {
        [DataMember]
        public long ifv_id { get; private set; }

        [DataMember]
        public long idf_id { get; private set; }

        [DataMember]
        public DateTime ifv_referencia { get; private set; }

        [DataMember]
        public decimal ifv_percentual { get; private set; }

        #region Referências

        public virtual IndiceFinanceiro IndiceFinanceiro { get; set; }

        #endregion

        protected IndiceFinanceiroValor() { }
    }
}
