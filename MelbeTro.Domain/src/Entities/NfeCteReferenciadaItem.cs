/*
 * Links a fiscal note item to a referenced document (dfr_id) and to the item it originates from.
 * The constructor requires all four ids and passes each one through Guard.ParaIdValido in its
 * setter. So although nfi_id_origem is nullable, an instance built that way always gets a value; a
 * null comes only from the protected constructor or from deserialization. nri_nitemorigem has no
 * DataMember, and the constructor does not set it.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract(IsReference = true)]
    public class NfeCteReferenciadaItem : EntidadeSincro
    {
        [DataMember]
        public long nri_id { get; set; }

        [DataMember]
        public long dfr_id { get; private set; }

        [DataMember]
        public long ntf_id { get; private set; }

        [DataMember]
        public long nfi_id { get; private set; }
        
        [DataMember]
        public long? nfi_id_origem { get; private set; }

        /// <summary>
        /// Not a data member, so DataContract serialization skips it; it is set only through its
        /// public setter.
        /// </summary>
        public int? nri_nitemorigem { get; set; }

        public virtual NfeCteReferenciada NfeCteReferenciada { get; set; }

        public virtual NotaFiscal NotaFiscal { get; set; }

        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        /// <summary>
        /// A second navigation to NotaFiscalItem, for the origin item rather than the item itself.
        /// </summary>
        public virtual NotaFiscalItem NotaFiscalItemOrigem { get; set; }

        protected NfeCteReferenciadaItem() { }

        public NfeCteReferenciadaItem(long notaFiscalReferenciadaId, long notaFiscalId, long notaFiscalItemId, 
                                              long notaFiscalItemOrigemId)
        {
            SetDfr_id(notaFiscalReferenciadaId);
            SetNtf_id(notaFiscalId);
            SetNfi_id(notaFiscalItemId);
            SetNfi_idOrigem(notaFiscalItemOrigemId);
        }

        public void SetDfr_id(long notaFiscalReferenciadaId)
        {
            Guard.ParaIdValido(notaFiscalReferenciadaId, "O código da nota fiscal referenciada deve ser informada!");
            this.dfr_id = notaFiscalReferenciadaId;
        }

        public void SetNtf_id(long notaFiscalId)
        {
            Guard.ParaIdValido(notaFiscalId, "O código da nota fiscal deve ser informado!");
            this.ntf_id = notaFiscalId;
        }

        public void SetNfi_id(long notaFiscalItemId)
        {
            Guard.ParaIdValido(notaFiscalItemId, "O código do Item da nota fiscal deve ser informado!");
            this.nfi_id = notaFiscalItemId;
        }

        public void SetNfi_idOrigem(long notaFiscalItemOrigemId)
        {
            Guard.ParaIdValido(notaFiscalItemOrigemId, "O código do Item da nota fiscal de origem deve ser informado!");
            this.nfi_id_origem = notaFiscalItemOrigemId;
        }
    }
}
