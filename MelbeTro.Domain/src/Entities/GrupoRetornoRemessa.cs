using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Grupo dos motivos de retorno de remessa de boletos.
    /// </summary>
    [DataContract]
    public class GrupoRetornoRemessa
    {
        [DataMember]
        public long grr_id { get; set; }
        [DataMember]
        public string grr_descricao { get; set; }

        public virtual ICollection<MotivoRetorno> MotivosRetorno { get; set; }
    }
}
