/*
 * Models a kind of extra contact for a person, with a required description, an active flag, and an
 * icon name and icon colour. It is referenced by PessoaOutroContato. The constructor applies the
 * four setters in parameter order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoOutroContato
    {
        [DataMember]
        public int toc_id { get; set; }
        [DataMember]
        public string toc_descricao { get; private set; }
        [DataMember]
        public bool toc_ativo { get; private set; }
        [DataMember]
        public string toc_icone { get; private set; }
        [DataMember]
        public string toc_iconecor { get; private set; }

        public virtual ICollection<PessoaOutroContato> PessoaOutrosContatos { get; set; }

        protected TipoOutroContato() { }

        public TipoOutroContato(string descricao, bool ativoInativo, string iconeOutroContato, string corIconeOutroContato)
        {
            SetToc_Descricao(descricao);
            SetToc_Ativo(ativoInativo);
            SetToc_Icone(iconeOutroContato);
            SetToc_IconeCor(corIconeOutroContato);
        }

        /// <summary>
        /// The description is the only validated field in this class.
        /// </summary>
        public void SetToc_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição do outro contato não foi informada!");
            toc_descricao = descricao;
        }
        public void SetToc_Ativo(bool ativoInativo)
        {
            toc_ativo = ativoInativo;
        }
        /// <summary>
        /// The icon and colour strings are stored as given, with no format or null check, so either
        /// can be null or empty.
        /// </summary>
        public void SetToc_Icone(string iconeOutroContato)
        {
            toc_icone = iconeOutroContato;
        }
        public void SetToc_IconeCor(string corIconeOutroContato)
        {
            toc_iconecor = corIconeOutroContato;
        }
        
    }
}
