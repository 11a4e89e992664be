/*
 * Models the company details of a person record: founding date, CNPJ, state and municipal
 * registrations, trade name, contact, tax-status flags and a duplicate-printing flag. The
 * constructor calls one Set method per argument, so creation and later edits share the same rules.
 * Only the person id and the CNPJ number are guarded. Some inputs are reshaped before storage: the
 * contact e-mail keeps only its Endereco string, and the municipal registration is passed through
 * TextoHelper.RemoveEspacoInicioFinal.
 */
using System;
using MelbeTro.Helpers;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PessoaJuridica : EntidadeSincro
    {
        /// <summary>
        /// Public key; the constructor does not assign it.
        /// </summary>
        [DataMember]
        public long pej_id { get; set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public DateTime? pej_datafundacao { get; private set; }
        [DataMember]
        public CNPJ pej_cnpj { get; private set; }
        [DataMember]
        public InscricaoEstadual pej_inscricaoestadual { get; private set; }
        [DataMember]
        public string pej_nomefantasia { get; private set; }
        [DataMember]
        public string pej_inscricaomunicipal { get; private set; }
        [DataMember]
        public string pej_pessoacontato { get; private set; }
        [DataMember]
        public string pej_emailpessoacontato { get; private set; }
        [DataMember]
        public bool pej_baixadoreceita { get; private set; }
        [DataMember]
        public DateTime? pej_databaixasefaz { get; private set; }
        /// <summary>
        /// Has no DataMember attribute, so unlike its neighbours a data-contract serializer leaves
        /// this flag out.
        /// </summary>
        public bool pej_naoimprimirduplicatas { get; private set; }
        [DataMember]
        public string codigo_integracao { get; set; }

        public virtual Pessoa Pessoa { get; set; }
        public virtual System.Collections.Generic.ICollection<PessoaOrgaoPublico> PessoasOrgaosPublicos { get; set; }

        /// <summary>
        /// Leaves every property at its default and runs no guard; protected so outside code uses
        /// the validating constructor.
        /// </summary>
        protected PessoaJuridica()
        {

        }

        /// <summary>
        /// If a guard throws, the later setters do not run and no instance is returned.
        /// </summary>
        public PessoaJuridica(long codigoPessoa, DateTime? dataFundacao, CNPJ cnpj, InscricaoEstadual inscricaoEstadual, string nomeFantasia,
            string inscricaoMunicipal, string pessoaContato, Email emailPessoaContato, bool baixadoReceita, DateTime? dataBaixaSefaz, bool naoImprimirDuplicatas)
        {
            SetPes_ID(codigoPessoa);
            SetPej_DataFundacao(dataFundacao);
            SetPej_Cnpj(cnpj);
            SetPej_InscricaoEstadual(inscricaoEstadual);
            SetPej_NomeFantasia(nomeFantasia);
            SetPej_InscricaoMunicipal(inscricaoMunicipal);
            SetPej_PessoaContato(pessoaContato);
            SetPej_EmailPessoaContato(emailPessoaContato);
            SetPej_BaixadoReceita(baixadoReceita);
            SetPej_DataBaixaSefaz(dataBaixaSefaz);
            SetPej_NaoImprimirDuplicatas(naoImprimirDuplicatas);
        }       

        public void SetPej_DataBaixaSefaz(DateTime? dataBaixaSefaz)
        {
            pej_databaixasefaz = dataBaixaSefaz;
        }

        /// <summary>
        /// Keeps only the Endereco string of the Email value object, so pej_emailpessoacontato is a
        /// plain string and the Email instance is not retained.
        /// </summary>
        public void SetPej_EmailPessoaContato(Email emailPessoaContato)
        {
            pej_emailpessoacontato = emailPessoaContato.Endereco;
        }

        public void SetPej_PessoaContato(string pessoaContato)
        {
            pej_pessoacontato = pessoaContato;
        }

        /// <summary>
        /// The stored value is whatever TextoHelper.RemoveEspacoInicioFinal returns for the
        /// argument, not the argument itself.
        /// </summary>
        public void SetPej_InscricaoMunicipal(string inscricaoMunicipal)
        {
            pej_inscricaomunicipal = TextoHelper.RemoveEspacoInicioFinal(inscricaoMunicipal);
        }

        public void SetPej_NomeFantasia(string nomeFantasia)
        {
            pej_nomefantasia = nomeFantasia;
        }

        public void SetPej_BaixadoReceita(bool baixadoReceita)
        {
            pej_baixadoreceita = baixadoReceita;
        }

        /// <summary>
        /// Unlike the individual's registration entity, no number check runs here, so any
        /// InscricaoEstadual value is accepted.
        /// </summary>
        public void SetPej_InscricaoEstadual(InscricaoEstadual inscricaoEstadual)
        {
            pej_inscricaoestadual = inscricaoEstadual;
        }

        /// <summary>
        /// Only cnpj.Numero is checked by Guard.ParaNullOuEmBranco; the CNPJ object is stored when
        /// that check passes.
        /// </summary>
        public void SetPej_Cnpj(CNPJ cnpj)
        {
            Guard.ParaNullOuEmBranco(cnpj.Numero, "O cnpj está inválido!");
            pej_cnpj = cnpj;
        }

        public void SetPej_DataFundacao(DateTime? dataFundacao)
        {
            pej_datafundacao = dataFundacao;
        }

        public void SetPes_ID(long codigoPessoa)
        {
            Guard.ParaIdValido(codigoPessoa, "O ID da pessoa está inválido!");
            pes_id = codigoPessoa;
        }
        
        public void SetPej_NaoImprimirDuplicatas(bool naoImprimirDuplicatas)
        {
            pej_naoimprimirduplicatas = naoImprimirDuplicatas;
        }
    }
}
