/*
 * Models a CEST code keyed by the string cet_id, with a required description and a nullable active
 * flag.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using MelbeTro.Helpers;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Cest : EntidadeSincro
    {
        [DataMember]
        public string cet_id { get; private set; }
        [DataMember]
        public string cet_descricao { get; private set; }       
        /// <summary>
        /// Neither the constructor nor any setter here assigns this, so a newly built Cest keeps it
        /// null.
        /// </summary>
        [DataMember]
        public bool? cet_ativo { get; private set; }

        public virtual ICollection<NotaFiscalItem> NotasFiscaisItens { get; set; }

        protected Cest() { }

        public Cest(string idCest, string descricaoCest)
        {
            SetCet_id(idCest);
            SetCet_descricao(descricaoCest);
        }

        /// <summary>
        /// The key is a string rather than a number, so it is checked with Guard.ParaNullOuEmBranco
        /// in the same way as the description.
        /// </summary>
        public void SetCet_id(string idCest)
        {
            Guard.ParaNullOuEmBranco(idCest, "O Cest deve ser informado!");
            cet_id = idCest;
        }

        public void SetCet_descricao(string descricaoCest)
        {
            Guard.ParaNullOuEmBranco(descricaoCest, "A descrição do Cest deve ser informada!");
            cet_descricao = descricaoCest;
        }


    }
}
