/*
 * Holds a marital-status description. The only data setter checks the description with
 * Guard.ParaNullOuEmBranco before storing it, and the public constructor goes through that setter.
 * The key has a public setter and no check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class EstadoCivil : EntidadeSincro
    {
        [DataMember]
        public int ecv_id { get; set; }

        [DataMember]
        public string ecv_descricao { get; private set; }


        //Referências
        public virtual ICollection<PessoaFisica> PessoasFisicas { get; set; }
        

        //Mapeamentos entity
        protected EstadoCivil() { }

        //Método construtor
        public EstadoCivil(string descricaoestadocivil)
        {
            SetEcv_Descricao(descricaoestadocivil); 
        }

        /// <summary>
        /// Método para atribuir valores ao campo descrição
        /// </summary>
        /// <remarks>
        /// Data: 06/06/2012 
        /// </remarks>
        public void SetEcv_Descricao(string descricaoestadocivil)
        {
            // The description is assigned only after this check returns.
            Guard.ParaNullOuEmBranco(descricaoestadocivil, "A descrição do estado civil não foi informada!");
            this.ecv_descricao = descricaoestadocivil;
        }
    }
}
