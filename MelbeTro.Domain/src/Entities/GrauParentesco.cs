/*
 * Describes a degree of kinship by a single description and links it to the authorized persons
 * that use it. Unlike most entities here, its parameterless constructor is public, and the
 * description is stored without a Guard check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract(IsReference = true)]
    public class GrauParentesco : EntidadeSincro
    {
        [DataMember]
        public long grp_id { get; set; }

        [DataMember]
        public string grp_descricao { get; private set; }

        
        public virtual ICollection<PessoaAutorizada> PessoasAutorizadas { get; set; }

        public GrauParentesco() { }

        public GrauParentesco(string descricao)
        {
            SetGrp_descricao(descricao);
        }

        public void SetGrp_descricao(string descricao) => grp_descricao = descricao;
    }
}
