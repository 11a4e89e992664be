/*
 * Data-contract entity for an item class with a code and a description, linked to one GrupoItemCom
 * through grp_id and referenced by a collection of ProdutoComunicacao.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ClasseItemCom
    {
        [DataMember]
        public long cic_id { get; set; }
        [DataMember]
        public long grp_id { get; set; }

        [DataMember]
        public string cic_codigo { get; set; }

        [DataMember]
        public string cic_descricao { get; set; }
        
        public virtual GrupoItemCom GrupoItemCom { get; set; }
		
        public virtual ICollection<ProdutoComunicacao> ProdutoComunicacao { get; set; }
       
        #region Construtores

        /// <summary>
        /// The protected constructor means instances come from derived types or reflection, never
        /// from a direct new elsewhere.
        /// </summary>
        protected ClasseItemCom()
        {

        }

        #endregion
    }
}
