/*
 * Describes an email account configured for a location. It holds the provider, the address, a
 * login user and password, a set of flags for which kinds of messages it serves, and an active
 * flag. The constructor runs each setter once. The location and provider ids and the user and
 * password are checked, and the address string is wrapped in an Email value object. Neither loc_id
 * nor cel_senha carries [DataMember], so both are left out of data contract serialization while
 * the provider id and the flags are included.
 */
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ContasEmailLocal
    {        
        /// <summary>
        /// Public setter; the constructor does not assign it.
        /// </summary>
        [DataMember]
        public long cel_id { get; set; }
        public long loc_id { get; private set; }
        [DataMember]
        public long pem_id { get; private set; }
        [DataMember]
        public Email cel_enderecoemail { get; private set; }
        [DataMember]
        public string cel_usuario { get; private set; }
        public string cel_senha { get; private set; }
        /// <summary>
        /// The five boolean flags from here to cel_promocao are independent and stored without
        /// checks, so any combination, including all false, is accepted.
        /// </summary>
        [DataMember]
        public bool cel_vencimentoparcela { get; private set; }
        [DataMember]
        public bool cel_cobranca { get; private set; }
        [DataMember]
        public bool cel_nfe { get; private set; }
        [DataMember]
        public bool cel_boleto { get; private set; }
        [DataMember]
        public bool cel_promocao { get; private set; }
        [DataMember]
        public bool cel_ativo { get; private set; }
        
        public virtual Local Local { get; set; }
        public virtual ProvedorEmail ProvedorEmail { get; set; }


        /// <summary>
        /// Leaves every field at its default and runs no checks.
        /// </summary>
        protected ContasEmailLocal() { }

        public ContasEmailLocal(
            long localId,
            long provedorEmailId,
            string enderecoEmail,
            string usuario,
            string senha,
            bool vencimentoParcela,
            bool cobranca,
            bool nfe,
            bool boleto,
            bool promocao,
            bool ativo)
        {
            this.SetLoc_id(localId);
            this.SetPem_id(provedorEmailId);
            this.SetCel_EnderecoEmail(enderecoEmail);
            this.SetCel_Usuario(usuario);
            this.SetCel_Senha(senha);
            this.SetCel_VencimentoParcela(vencimentoParcela);
            this.SetCel_Cobranca(cobranca);
            this.SetCel_Nfe(nfe);
            this.SetCel_Boleto(boleto);
            this.SetCel_Promocao(promocao);
            this.SetCel_ativo(ativo);
        }


        public void SetLoc_id(long idLocal)
        {
            Guard.ParaIdValido(idLocal, "O código do local deve ser informado!");
            this.loc_id = idLocal;
        }

        public void SetPem_id(long provedorEmailId)
        {
            Guard.ParaIdValido(provedorEmailId, "O código do provedor de emaild eve ser informado!");
            this.pem_id = provedorEmailId;
        }

        /// <summary>
        /// Takes a raw string and builds the Email value object here, so any validation of the
        /// address happens in the Email constructor rather than through Guard.
        /// </summary>
        public void SetCel_EnderecoEmail(string email)
        {
            this.cel_enderecoemail = new Email(email);
        }

        public void SetCel_Usuario(string usuario)
        {
            Guard.ParaNullOuEmBranco(usuario, "O usuário de conexão com o servidor de email deve ser informado!");
            this.cel_usuario = usuario;
        }

        /// <summary>
        /// The password is required here, unlike in Contador, and is kept in cel_senha exactly as
        /// passed.
        /// </summary>
        public void SetCel_Senha(string senha)
        {
            Guard.ParaNullOuEmBranco(senha, "A Senha de conexão com o servidor de email deve ser informada!");
            this.cel_senha = senha;
        }

        public void SetCel_VencimentoParcela(bool vencimentoParcela)
        {
            this.cel_vencimentoparcela = vencimentoParcela;
        }

        public void SetCel_Cobranca(bool cobranca)
        {
            this.cel_cobranca = cobranca;
        }

        public void SetCel_Nfe(bool nfe)
        {
            this.cel_nfe = nfe;
        }

        public void SetCel_Boleto(bool boleto)
        {
            this.cel_boleto = boleto;
        }

        public void SetCel_Promocao(bool promocao)
        {
            this.cel_promocao = promocao;
        }

        public void SetCel_ativo(bool ativo)
        {
            this.cel_ativo = ativo;
        }
    }
}
