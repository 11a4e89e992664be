/*
 * Models a telephone type with a required description, an active flag, and an icon name and icon
 * colour, referenced by PessoaTelefone. It follows the same shape as TipoOutroContato but derives
 * from EntidadeSincro.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoTelefone : EntidadeSincro
    {
        [DataMember]
        public int tpt_id { get; set; }
        [DataMember]
        public string tpt_descricao { get; private set; }
        [DataMember]
        public bool tpt_ativo { get; private set; }
        [DataMember]
        public string tpt_icone { get; private set; }
        [DataMember]
        public string tpt_iconecor { get; private set; }

        public virtual ICollection<PessoaTelefone> PessoasTelefones { get; set; }

        protected TipoTelefone() { }

        /// <summary>
        /// Setters run in parameter order, and only the description is validated.
        /// </summary>
        public TipoTelefone(string descricao, bool ativoInativo, string iconeTelefone, string corIconeTelefone)
        {
            SetTpt_Descricao(descricao);
            SetTpt_Ativo(ativoInativo);
            SetTpt_Icone(iconeTelefone);
            SetTpt_IconeCor(corIconeTelefone);
        }

        public void SetTpt_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição do tipo de telefone não foi informada!");
            tpt_descricao = descricao;
        }
        public void SetTpt_Ativo(bool ativoInativo)
        {
            tpt_ativo = ativoInativo;
        }
        /// <summary>
        /// The icon and colour strings are accepted without checks, so null or empty values pass
        /// through.
        /// </summary>
        public void SetTpt_Icone(string iconeTelefone)
        {
            tpt_icone = iconeTelefone;
        }
        public void SetTpt_IconeCor(string corIconeTelefone)
        {
            tpt_iconecor = corIconeTelefone;
        }
    }
}
