/*
 * Holds the total value of a double-entry posting that groups current-account movements; the value
 * passes Guard.ParaValorValido both on construction and on each later SetPdm_Valor call.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PartidaDobradaMovimento
    {
        [DataMember]
        public long pdm_id { get; set; }
        [DataMember]
        public decimal pdm_valor { get; private set; }

        /// <summary>
        /// Not a DataMember, so the related movements are left out of serialized output.
        /// </summary>
        public virtual ICollection<MovimentoContaCorrente> MovimentoContaCorrente { get; set; }

        protected PartidaDobradaMovimento() { }

        public PartidaDobradaMovimento(decimal valor)
        {
            SetPdm_Valor(valor);

        }

        public void SetPdm_Valor(decimal valor)
        {
            Guard.ParaValorValido(valor, "O valor total do lançamento deve ser informado!");

            pdm_valor = valor;
        }
    }
}
