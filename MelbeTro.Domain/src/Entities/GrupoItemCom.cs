/*
 * Holds a group with a code and a description, plus the ClasseItemCom collection it exposes; the
 * protected constructor keeps outside code from creating one.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class GrupoItemCom
    {
        #region Propriedades
        [DataMember]
        public long grp_id { get; set; }
        [DataMember]
        public string grp_codigo { get; set; } = null!;
        [DataMember]
        public string grp_descricao { get; set; } = null!;
        #endregion

        public virtual ICollection<ClasseItemCom> ClasseItemCom { get; set; } = default!;
        protected GrupoItemCom() { }
    }
}
