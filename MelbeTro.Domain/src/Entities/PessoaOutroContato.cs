/*
 * Holds an extra contact of a person, such as a description tied to a contact type, with an active
 * flag. The constructor runs each Set method in order: both ids go through Guard.ParaIdValido and
 * the description through Guard.ParaNullOuEmBranco before they are stored. It does not derive from
 * EntidadeSincro.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaOutroContato
    {
        /// <summary>
        /// Public key, left at zero by the constructor.
        /// </summary>
        [DataMember]
        public long out_id { get; set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public int toc_id { get; private set; }
        [DataMember]
        public string out_descricao { get; private set; }
        [DataMember]
        public bool out_ativo { get; private set; }

        public virtual Pessoa Pessoa { get; set; }
        public virtual TipoOutroContato TipoOutroContato { get; set; }

        /// <summary>
        /// Skips every guard; protected so new contacts must carry ids and a description.
        /// </summary>
        protected PessoaOutroContato()
        {

        }

        public PessoaOutroContato(long pessoaId, int tipoOutrosContatos, string outrosContatosDescricao, bool outrosContatosAtivoInativo)
        {
            SetOut_PessoaId(pessoaId);
            SetOut_TipoOutrosContatos(tipoOutrosContatos);
            SetOut_OutrosContatosDescricao(outrosContatosDescricao);
            SetOut_OutrosContatosAtivoInativo(outrosContatosAtivoInativo);
        }

        public void SetOut_PessoaId(long pessoaId)
        {
            Guard.ParaIdValido(pessoaId, "ID pessoa inválido !");
            pes_id = pessoaId;
        }

        public void SetOut_TipoOutrosContatos(int tipoOutrosContatos)
        {
            Guard.ParaIdValido(tipoOutrosContatos, "ID tipo de outro contatos inválido !");
            toc_id = tipoOutrosContatos;
        }
        /// <summary>
        /// A null or blank description is rejected, so every contact built through the public
        /// constructor has some text.
        /// </summary>
        public void SetOut_OutrosContatosDescricao(string outrosContatosDescricao)
        {
            Guard.ParaNullOuEmBranco(outrosContatosDescricao, "Descrição de outros contatos não informado !");
            out_descricao = outrosContatosDescricao;
        }
        public void SetOut_OutrosContatosAtivoInativo(bool outrosContatosAtivoInativo)
        {
            out_ativo = outrosContatosAtivoInativo;
        }
    }
}
