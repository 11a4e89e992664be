using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Grupo do menu do sistema; grm_pai aponta o grupo de que este é submenu.
    /// </summary>
    [DataContract]
    public class GrupoMenu
    {
        [DataMember]
        public int grm_id { get; set; }
        [DataMember]
        public string grm_descricao { get; set; }
        [DataMember]
        public string grm_icone { get; set; }
        [DataMember]
        public int grm_ordem { get; set; }
        [DataMember]
        public int? grm_pai { get; set; }

        public virtual GrupoMenu ItemPai { get; set; }
        public virtual ICollection<ItemMenu> ItensMenu { get; set; }
        public virtual ICollection<GrupoModulo> GrupoModulos { get; set; }
    }
}
