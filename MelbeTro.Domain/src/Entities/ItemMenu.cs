/*
 * Describes one menu entry as plain settable properties with no validation. It does not derive
 * from EntidadeSincro, and only its DataMember properties travel in the contract.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Item (página) de um grupo do menu do sistema.
    /// </summary>
    [DataContract]
    public class ItemMenu
    {
        [DataMember]
        public int itm_id { get; set; }
        [DataMember]
        public int grm_id { get; set; }
        [DataMember]
        public int itp_id { get; set; }
        [DataMember]
        public string itm_descricao { get; set; }
        [DataMember]
        public string itm_rota { get; set; }
        [DataMember]
        public string itm_icone { get; set; }
        /// <summary>
        /// itm_ordem is a plain int; nothing here prevents two items from sharing the same value.
        /// </summary>
        [DataMember]
        public int itm_ordem { get; set; }

        public virtual GrupoMenu GrupoMenu { get; set; }
        public virtual ItemPlano ItemPlano { get; set; }
    }
}
