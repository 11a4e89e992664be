using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Models a street-type lookup with a required description and a sigla, and it is referenced by
    /// Logradouro records. It does not derive from EntidadeSincro, unlike several neighbouring
    /// entities.
    /// </summary>
    [DataContract]
    public class TipoLogradouro
    {
        [DataMember]
        public int tpl_id { get; set; }
        [DataMember]
        public string tpl_descricao { get; private set; }
        [DataMember]
        public string tpl_sigla { get; private set; }

        public virtual ICollection<Logradouro> Logradouros { get; set; }

        protected TipoLogradouro() { }

        public TipoLogradouro(string descricao, string sigla)
        {
            SetTpl_Descricao(descricao);
            SetTpl_Ativo(sigla);
        }

        public void SetTpl_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição do tipo de logradouro está inválida!");
            tpl_descricao = descricao;
        }
        /// <summary>
        /// SetTpl_Ativo stores the sigla argument without any check, so null and empty values are
        /// accepted.
        /// </summary>
        public void SetTpl_Ativo(string sigla)
        {
            tpl_sigla = sigla;
        }
    }
}
