using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Grupo da lista de serviços da LC 116/2003 (o código do grupo é o próprio id).
    /// </summary>
    [DataContract]
    public class GrupoServicoLc116
    {
        [DataMember]
        public int gsv_id { get; set; }
        [DataMember]
        public string gsv_descricao { get; set; }

        public virtual ICollection<ServicoLc116> ServicosLc116 { get; set; }
    }
}
