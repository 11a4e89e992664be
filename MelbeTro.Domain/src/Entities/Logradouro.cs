/*
 * Holds a street name. The name is checked with Guard.ParaNullOuEmBranco and then passed through
 * the TitleCase helper before it is stored.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Logradouro : EntidadeSincro
    {
        [DataMember]
        public int log_id { get; set; }

        [DataMember]
        public string log_logradouro { get; private set; }

        public virtual ICollection<LogradouroCidade> LogradouroCidades { get; set; }

        // construtor do EF
        protected Logradouro()
        {
        }

        public Logradouro(string descricaoLogradouro)
        {
            SetLog_Descricao(descricaoLogradouro);
        }

        public void SetLog_Descricao(string descricaoLogradouro)
        {
            Guard.ParaNullOuEmBranco(descricaoLogradouro, "A descrição referente a logradouro não foi informada!");

            // The check runs before TitleCase, so a null description never reaches the helper
            // call.
            log_logradouro = descricaoLogradouro.TitleCase();
        }
    }
}
