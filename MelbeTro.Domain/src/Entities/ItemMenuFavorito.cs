/*
 * Links an ItemMenu to a Usuario within an Empresa using three private-set ids and no id of its
 * own; the protected constructor keeps outside code from creating one with new.
 */
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class ItemMenuFavorito
    {

        [System.Runtime.Serialization.DataMember]
        public int emp_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public long usu_id { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public int itm_id { get; private set; }

        public virtual ItemMenu ItemMenu { get; set; }
        public virtual Empresa Empresa { get; set; }
        public virtual Usuario Usuario { get; set; }
        
        protected ItemMenuFavorito() 
        { 

        }
    }
}
