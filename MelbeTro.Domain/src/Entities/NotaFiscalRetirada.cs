/*
 * Links a fiscal note to a location; only the location id is validated through Guard, and the note
 * id is left to be assigned from outside because the constructor does not set it.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NotaFiscalRetirada
    {
        protected NotaFiscalRetirada() { }

        public NotaFiscalRetirada(long idLocal)
        {
            SetLoc_id(idLocal);
        }

        [DataMember]
        public long ntf_id { get; set; }

        [DataMember]
        public long loc_id { get; private set; }

        public virtual NotaFiscal NotaFiscal { get; set; }

        public virtual Local Local { get; set; }

        public void SetLoc_id(long idLocal)
        {
            Guard.ParaIdValido(idLocal, "O código do local é inválido!");
            loc_id = idLocal;
        }
    }
}
