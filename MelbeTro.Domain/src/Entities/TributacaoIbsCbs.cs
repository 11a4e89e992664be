/*
 * Joins an Empresa, a CstIbsCbs and a ClasseTributaria by id under a description, an active flag
 * and a long code. It is referenced from Produto and OperacaoFiscal collections, and none of its
 * navigations is serialized.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TributacaoIbsCbs : EntidadeSincro
    {
        [DataMember]
        public long trb_id { get; set; }
        [DataMember]
        public int emp_id{ get; private set; }
        /// <summary>
        /// An int, matching the int cst_id key of CstIbsCbs, while cct_id below is a long.
        /// </summary>
        [DataMember]
        public int cst_id{ get; private set; }
        [DataMember]
        public long cct_id{ get; private set; }
        [DataMember]
        public string trb_descricao{ get; private set; }
        /// <summary>
        /// A bool, so an instance whose value was never set reads false.
        /// </summary>
        [DataMember]
        public bool trb_ativo{ get; private set; }
        [DataMember]
        public long trb_codigo { get; private set; }

        public virtual ClasseTributaria ClasseTributaria { get; set; }
        public virtual CstIbsCbs CstIbsCbs { get; set; }
        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<Produto> Produto { get; set; }
        public virtual ICollection<OperacaoFiscal> OperacoesFiscais { get; set; } 

        protected TributacaoIbsCbs() { }
    }
}
