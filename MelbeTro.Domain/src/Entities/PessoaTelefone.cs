/*
 * Holds one phone number tied to a person and a phone type, and derives from EntidadeSincro. The
 * constructor sends every argument through its matching Set method, so creation and later edits
 * run the same checks. The person and type ids go through Guard.ParaIdValido and the number
 * through Guard.ParaNullOuEmBranco. The extension, notes, flags and WhatsApp value are stored
 * without checks. Only psc_id and codigo_integracao have public setters; every other field changes
 * only through code inside this class.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaTelefone : EntidadeSincro
    {
        #region Atributos

        [DataMember]
        public long psc_id { get; set; }

        [DataMember]
        public long pes_id { get; private set; }

        [DataMember]
        public int tpt_id { get; private set; }

        [DataMember]
        public string psc_numero { get; private set; }

        [DataMember]
        public string psc_ramal { get; private set; }

        [DataMember]
        public bool psc_principal { get; private set; }

        [DataMember]
        public string psc_observacao { get; private set; }

        [DataMember]
        public bool psc_ativo { get; private set; }
        
        [DataMember]
        public string codigo_integracao { get; set; }

        [DataMember]
        public bool? psc_whatsapp { get; private set; }

        [DataMember]
        public bool? psc_enviardfe { get; private set; }

        [DataMember]
        public bool? psc_enviarboleto { get; private set; }

        #endregion

        #region Relacionamentos

        /// <summary>
        /// These navigation properties have no DataMember attribute, so the data contract leaves
        /// them out and carries only the id fields pes_id and tpt_id.
        /// </summary>
        public virtual Pessoa Pessoa { get; set; }
        public virtual TipoTelefone TipoTelefone { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Creates an instance without running any Set method. Every field keeps its default until
        /// something assigns it: ids stay 0, strings stay null and flags stay false.
        /// </summary>
        protected PessoaTelefone() { }

        public PessoaTelefone(long idPessoa,
                              int idTipoTelefone,
                              string numeroTelefone,
                              string ramalTelefone,
                              bool telefonePrincipal,
                              string observacaoTelefone,
                              bool telefoneAtivo,
                              bool? whatsApp = null)
        {
            this.SetPes_id(idPessoa);
            this.SetTpt_id(idTipoTelefone);
            this.SetPsc_numero(numeroTelefone);
            this.SetPsc_ramal(ramalTelefone);
            this.SetPsc_principal(telefonePrincipal);
            this.SetPsc_observacao(observacaoTelefone);
            this.SetPsc_ativo(telefoneAtivo);
            // whatsApp defaults to null when the caller leaves it out, so psc_whatsapp is stored
            // as null rather than false.
            this.SetPsc_WhatsApp(whatsApp);
        }

        #endregion

        #region Métodos

        public void SetPes_id(long idPessoa)
        {
            // The id is assigned only after the guard call returns. If the guard throws, pes_id
            // keeps its previous value and construction stops before the remaining setters run.
            Guard.ParaIdValido(idPessoa, $"O código da pessoa é inválido!");

            this.pes_id = idPessoa;
        }

        public void SetTpt_id(int idTipoTelefone)
        {
            Guard.ParaIdValido(idTipoTelefone, $"O código do tipo de telefone é inválido!");

            this.tpt_id = idTipoTelefone;
        }

        public void SetPsc_numero(string numeroTelefone)
        {
            Guard.ParaNullOuEmBranco(numeroTelefone, "O número do telefone deve ser informado!");

            this.psc_numero = numeroTelefone;
        }

        public void SetPsc_ramal(string ramalTelefone)
        {
            this.psc_ramal = ramalTelefone;
        }

        public void SetPsc_principal(bool telefonePrincipal)
        {
            this.psc_principal = telefonePrincipal;
        }

        public void SetPsc_observacao(string observacaoTelefone)
        {
            this.psc_observacao = observacaoTelefone;
        }

        public void SetPsc_ativo(bool telefoneAtivo)
        {
            this.psc_ativo = telefoneAtivo;
        }

        public void SetPsc_WhatsApp(bool? whatsApp)
        {
            this.psc_whatsapp = whatsApp;
        }

        #endregion
    }
}
