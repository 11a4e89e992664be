/*
 * Records a referenced NF-e or CT-e key attached to the fiscal note ntf_id, with an integer kind
 * code and an item collection in NfeCteReferenciadaItem. The constructor sets the key, note id and
 * kind, leaving dfr_id and ntf_id_origem to callers. ntf_id_origem has no [DataMember], so
 * DataContractSerializer leaves it out.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfeCteReferenciada : EntidadeSincro
    {
        [DataMember]
        public long dfr_id { get; set; }
        [DataMember]
        public string dfr_chave { get; private set; }
        [DataMember]
        public long ntf_id { get; private set; }
        [DataMember]
        public int dfr_tipo { get; private set; }
        public long? ntf_id_origem { get; set; }

        public virtual NotaFiscal NotaFiscal { get; set; }
        public virtual NotaFiscal NotaFiscalOrigem { get; set; }

        [DataMember]
        public virtual System.Collections.Generic.ICollection<NfeCteReferenciadaItem> NfeCteReferenciadaItem { get; set; }

        protected NfeCteReferenciada() { }

        public NfeCteReferenciada(string chave, long idNtf, int tipoNfeCteReferenciada)
        {
            this.SetNfr_chave(chave);
            this.SetNtf_id(idNtf);
            this.SetNfr_tipo(tipoNfeCteReferenciada);
        }

        public void SetNfr_chave(string chave)
        {
            Guard.ParaNullOuEmBranco(chave, "A chave da NFe ou Cte não foi informada");
            this.dfr_chave = chave;
        }

        public void SetNtf_id(long idNtf)
        {
            Guard.ParaIdValido(idNtf, "O código da nota fiscal deve ser informado!");
            ntf_id = idNtf;
        }

        /// <summary>
        /// The kind code is stored without validation, so any int, zero included, is accepted.
        /// </summary>
        public void SetNfr_tipo(int tipoNfeCteReferenciada)
        {
            this.dfr_tipo = tipoNfeCteReferenciada;
        }
    }
}
