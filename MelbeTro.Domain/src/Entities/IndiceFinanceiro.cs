/*
 * Describes a financial index owned by one company. It is exposed through data-contract
 * serialization and links to its owning company and to the collection of its dated values.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class IndiceFinanceiro
    {
        [DataMember]
        public long idf_id { get; set; }

        [DataMember]
        public int emp_id{ get; set; }

        [DataMember]
        public string idf_descricao{ get; set; }

        [DataMember]
        public bool idf_ativo { get; private set; }

        #region Referências

        public virtual Empresa Empresa { get; set; }

        public virtual ICollection<IndiceFinanceiroValor> IndiceFinanceiroValor { get; set; }        

        #endregion

        /// <summary>
        /// Protected, so outside code cannot create an instance with new.
        /// </summary>
        protected IndiceFinanceiro() { }
    }
}
