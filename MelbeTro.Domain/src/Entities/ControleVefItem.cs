/*
 * One line of a ControleVef, pointing at a NotaFiscalItem and a Produto with a quantity and an
 * integer movement type; ctr_id, nfi_id and pro_id are private-set, while cti_quantidade and
 * cti_tipomovimento can be changed by any caller.
 */
using MelbeTro.Helpers;


namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class ControleVefItem
    {
        [System.Runtime.Serialization.DataMember]
        public long cti_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long ctr_id { get; private set; }
        [System.Runtime.Serialization.DataMember]
        public long nfi_id { get; private set; }
        [System.Runtime.Serialization.DataMember]
        public long pro_id { get; private set; }
        [System.Runtime.Serialization.DataMember]
        public decimal cti_quantidade { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int cti_tipomovimento { get; set; }

        public virtual NotaFiscalItem NotaFiscalItem { get; set; }
        public virtual ControleVef ControleVef { get; set; }
        public virtual Produto Produto { get; set; }
    }
}
