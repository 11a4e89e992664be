/*
 * Holds one item of a service contract: a product reference, a quantity, a start date, an optional
 * end date, an active flag and a billing type. The marked properties have private setters, so
 * outside code reads them but cannot assign them. Navigation properties link the item to its
 * contract, its product and its value records.
 */
using System;
using System.Runtime.Serialization;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain
{
    public class ContratoServicoItem
    {
        [DataMember]
        public long cti_id { get; private set; }

        [DataMember]
        public long cts_id { get; private set; }

        [DataMember]
        public long pro_id { get; private set; }

        [DataMember]
        public string cti_observacao { get; private set; }

        [DataMember]
        public decimal cti_qtde { get; private set; }

        [DataMember]
        public DateTime cti_datainicio { get; private set; }

        /// <summary>
        /// Nullable, so an item may carry no end date.
        /// </summary>
        [DataMember]
        public DateTime? cti_datafim { get; private set; }

        [DataMember]
        public bool cti_ativo { get; private set; }

        [DataMember]
        public TipoCobrancaContratoItem cti_tipocobranca { get; private set; }

        public virtual ContratoServico ContratoServico { get; set; }
        public virtual Produto Produto { get; set; }
        public virtual System.Collections.Generic.ICollection<ContratoServicoItemValor> ContratoServicoItemValor { get; set; }

        public ContratoServicoItem() { }
    }
}
