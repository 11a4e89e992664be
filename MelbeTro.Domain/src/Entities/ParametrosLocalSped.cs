/*
 * Holds settings for one Local keyed by loc_id: two strings and seven nullable enum choices. All
 * have private setters and no method sets them. The Local navigation has no DataMember and is not
 * serialized.
 */
using MongoDB.Bson;
using MelbeTro.Domain.Enuns;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ParametrosLocalSped
    {
        [DataMember]
        public long pls_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public string pls_codigoreceita { get; private set; }
        [DataMember]
        public string pls_contacontabilestoque { get; private set; }
        /// <summary>
        /// Each enum property here is nullable, so null means no choice, while any enum member,
        /// including one whose value is 0, counts as a set choice.
        /// </summary>
        [DataMember]
        public ConsumoEnergiaEletricaGas? pls_classeenergiaougas { get; private set; }
        [DataMember]
        public TipoLigacaoEnergiaEletrica? pls_tipoligacao { get; private set; }
        [DataMember]
        public GrupoTensaoEnergiaEletrica? pls_grupotensao { get; private set;}
        [DataMember]
        public IndIncidenciaTributaria? pls_codinctrib { get; private set; }
        [DataMember]
        public IndApropriacaoCredito? pls_indaprocred { get; private set; }
        [DataMember]
        public IndTipoContribuicao? pls_tipocont { get; private set; }
        [DataMember]
        public IndRegimeCumulativo? pls_regcum { get; private set; }

        //Virtual
        public virtual Local Local { get; set; }

        protected ParametrosLocalSped() { }
    }
}
