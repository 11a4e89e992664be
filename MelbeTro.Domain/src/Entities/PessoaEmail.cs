/*
 * Holds one e-mail address of a person. Flags mark which messages it should receive: invoices,
 * bank slips, promotions, collections and instalment due dates. Two more flags mark whether it is
 * the main address and whether it is active. The constructor applies each value through its setter
 * in order. Only the person id and the address carry Guard checks, and all seven flags are stored
 * as given.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaEmail : EntidadeSincro
    {
        [DataMember]
        public long pem_id { get; set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public ValueObjects.Email pem_email { get; private set; }
        [DataMember]
        public bool pem_enviarnfe { get; private set; }
        [DataMember]
        public bool pem_enviarboleto { get; private set; }
        [DataMember]
        public bool pem_enviarpromocao { get; private set; }
        [DataMember]
        public bool pem_enviarcobranca { get; private set; }
        [DataMember]
        public bool pem_enviarvencparcela { get; private set; }
        [DataMember]
        public bool pem_emailprincipal { get; private set; }
        [DataMember]
        public bool pem_ativo { get; private set; }
        /// <summary>
        /// This field has a public setter and is not set by the constructor, so it stays null
        /// unless assigned afterwards.
        /// </summary>
        [DataMember]
        public string codigo_integracao { get; set; }
        public virtual Pessoa Pessoa { get; set; }

        /// <summary>
        /// Leaves every flag false and skips both Guard checks.
        /// </summary>
        protected PessoaEmail() { }

        public PessoaEmail(
            long idPessoa,
            ValueObjects.Email email,
            bool enviarNfe,
            bool enviarBoleto,
            bool enviarPromocao,
            bool enviarCobranca,
            bool enviarVencimentoParcela,
            bool emailPrincipal,
            bool emailAtivo)
        {
            SetPes_id(idPessoa);
            SetPem_email(email);
            SetPem_enviarNfe(enviarNfe);
            SetPem_enviarBoleto(enviarBoleto);
            SetPem_enviarPromocao(enviarPromocao);
            SetPem_enviarCobranca(enviarCobranca);
            SetPem_enviarVencParcela(enviarVencimentoParcela);
            SetPem_emailPrincipal(emailPrincipal);
            SetPem_ativo(emailAtivo);
        }

        public void SetPes_id(long idPessoa)
        {
            Guard.ParaIdValido(idPessoa, "O código da pessoa é inválido!");
            pes_id = idPessoa;
        }

        public void SetPem_email(ValueObjects.Email email)
        {
            // The Guard call receives email.Endereco, the address text inside the value object,
            // rather than the object itself. If it throws, pem_email keeps its previous value.
            Guard.ParaNullOuEmBranco(email.Endereco, "O E-mail deve ser informado!");
            pem_email = email;
        }

        public void SetPem_enviarNfe(bool enviarNfe)
        {
            pem_enviarnfe = enviarNfe;
        }

        public void SetPem_enviarBoleto(bool enviarBoleto)
        {
            pem_enviarboleto = enviarBoleto;
        }

        public void SetPem_enviarPromocao(bool enviarPromocao)
        {
            pem_enviarpromocao = enviarPromocao;
        }

        public void SetPem_enviarCobranca(bool enviarCobranca)
        {
            pem_enviarcobranca = enviarCobranca;
        }

        public void SetPem_enviarVencParcela(bool enviarVencimentoParcela)
        {
            pem_enviarvencparcela = enviarVencimentoParcela;
        }

        /// <summary>
        /// Setting this flag does not affect other PessoaEmail records of the same person, so
        /// nothing in this class keeps a single main address per person.
        /// </summary>
        public void SetPem_emailPrincipal(bool emailPrincipal)
        {
            pem_emailprincipal = emailPrincipal;
        }

        /// <summary>
        /// An inactive address keeps its other flags; turning pem_ativo off does not reset them.
        /// </summary>
        public void SetPem_ativo(bool emailAtivo)
        {
            pem_ativo = emailAtivo;
        }

    }
}
