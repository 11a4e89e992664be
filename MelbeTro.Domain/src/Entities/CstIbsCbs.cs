/*
 * Describes one code entry with a string code, a description and eight nullable IndCstIbsCbs
 * flags. It links to ClasseTributaria and TributacaoIbsCbs collections, which carry no DataMember
 * and so stay out of serialized output.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CstIbsCbs : EntidadeSincro
    {
        [DataMember]
        public int cst_id { get; set; }
        /// <summary>
        /// Unlike the description and flags, the code has a public setter.
        /// </summary>
        [DataMember]
        public string cst_codigo { get; set; }
        [DataMember]
        public string cst_descricao{ get; private set; }
        /// <summary>
        /// Nullable, so null stays distinct from every IndCstIbsCbs value; the same holds for the
        /// seven flags below.
        /// </summary>
        [DataMember]
        public IndCstIbsCbs? cst_gibscbs { get; private set; }
        [DataMember]
        public IndCstIbsCbs? cst_gibscbsmono { get; private set; }
        [DataMember]
        public IndCstIbsCbs? cst_gred { get; private set; }
        [DataMember]
        public IndCstIbsCbs? cst_gdif { get; private set; }
        [DataMember]
        public IndCstIbsCbs? cst_gtransfcred { get; private set; }
        [DataMember]
        public IndCstIbsCbs? cst_gcredpresibszfm { get; private set; }
        [DataMember]
        public IndCstIbsCbs? cst_gajustecompet { get; private set; }
        [DataMember]
        public IndCstIbsCbs? cst_redutorbc{ get; private set; }

        public virtual ICollection<ClasseTributaria> ClasseTributaria { get; set; }
        /// <summary>
        /// TributacaoIbsCbs refers here through its own int cst_id, matching this int key.
        /// </summary>
        public virtual ICollection<TributacaoIbsCbs> TributacaoIbsCbs { get; set; }

        /// <summary>
        /// Protected, and it leaves both collections null until something assigns them.
        /// </summary>
        protected CstIbsCbs() { }
    }
}
