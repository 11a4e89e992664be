/*
 * Holds a locality that belongs to a city through cid_id and has a description. Both the
 * constructor and the setters check the city id with Guard.ParaIdValido and the description with
 * Guard.ParaNullOuEmBranco before storing them.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Localidade
    {
        [DataMember]
        public int loc_id { get; set; }

        [DataMember]
        public int cid_id { get; private set; }

        [DataMember]
        public string loc_descricao { get; private set; }

        public virtual Cidade Cidade { get; set; }

        /// <summary>
        /// Navigation collection of LogradouroCidade rows. It has no DataMember, so it stays out of
        /// the serialized contract.
        /// </summary>
        public virtual ICollection<LogradouroCidade> LogradouroCidades { get; set; }

        // construtor para o EF
        protected Localidade()
        {
        }

        public Localidade(int codigoCidadeLocalidade, string descricaoLocalidade)
        {
            SetCid_ID(codigoCidadeLocalidade);
            SetLoc_Descricao(descricaoLocalidade);
        }

        public void SetCid_ID(int codigoCidadeLocalidade)
        {
            Guard.ParaIdValido(codigoCidadeLocalidade, "O código referente a cidade da localidade não foi informada!");

            cid_id = codigoCidadeLocalidade;
        }

        public void SetLoc_Descricao(string descricaoLocalidade)
        {
            Guard.ParaNullOuEmBranco(descricaoLocalidade, "A descrição referente a localidade não foi informada!");

            // Once the check passes, the description is stored exactly as given, with no case
            // change.
            loc_descricao = descricaoLocalidade;
        }
    }
}
