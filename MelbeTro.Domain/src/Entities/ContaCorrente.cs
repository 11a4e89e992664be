/*
 * Describes an account record: keys for company, place, bank, account type and PDV, account and
 * branch numbers with check digits, opening balance and credit limit, manager contact details and
 * branch address, an active flag and a last-closing date. The constructor takes all of these
 * positionally and hands each to its setter in the same order. Many neighbouring parameters are
 * plain strings, so a swapped pair still compiles. Only the account-type id and the description
 * are guarded. The manager e-mail and branch postal code are wrapped in Email and CEP objects, and
 * every other setter stores its value as given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.ValueObjects;
    

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ContaCorrente : EntidadeSincro
    {
        /// <summary>
        /// ctc_id and codigo_integracao are the only data members with public setters. The
        /// constructor sets neither, so a new instance holds 0 and null there.
        /// </summary>
        [DataMember]
        public Int64 ctc_id { get; set; }
        [DataMember]
        public Nullable<int> emp_id { get; private set; }
        [DataMember]
        public Nullable<Int64> loc_id { get; private set; }
        /// <summary>
        /// The bank key is a string, while the account-type key is an Int32 that must be supplied.
        /// </summary>
        [DataMember]
        public String ban_id { get; private set; }
        [DataMember]
        public Int32 tcc_id { get; private set; }
        /// <summary>
        /// Account and branch numbers and their check digits are kept as separate strings with no
        /// format or digit check, so a leading zero is preserved.
        /// </summary>
        [DataMember]
        public String ctc_numeroconta { get; private set; }
        [DataMember]
        public String ctc_digitoverificadorconta { get; private set; }
        [DataMember]
        public String ctc_numeroagencia { get; private set; }
        [DataMember]
        public String ctc_digitoverificadoragencia { get; private set; }
        [DataMember]
        public String ctc_descricao { get; private set; }
        [DataMember]
        public Nullable<decimal> ctc_saldoinicial { get; private set; }
        [DataMember]
        public Nullable<DateTime> ctc_datasaldoinicial { get; private set; }
        [DataMember]
        public Nullable<decimal> ctc_limitecredito { get; private set; }
        [DataMember]
        public String ctc_observacoes { get; private set; }
        [DataMember]
        public String ctc_gerenteconta { get; private set; }
        [DataMember]
        public String ctc_fonegerente { get; private set; }
        /// <summary>
        /// Holds an Email object rather than the raw text. SetCtc_emailgerente builds a new one on
        /// every call.
        /// </summary>
        [DataMember]
        public Email ctc_emailgerente { get; private set; }
        [DataMember]
        public String ctc_enderecoagencia { get; private set; }
        [DataMember]
        public String ctc_nroagencia { get; private set; }
        [DataMember]
        public String ctc_bairroagencia { get; private set; }
        [DataMember]
        public String ctc_complementoagencia { get; private set; }
        [DataMember]
        public String ctc_ufagencia { get; private set; }
        [DataMember]
        public String ctc_cidadeagencia { get; private set; }
        /// <summary>
        /// Likewise, this holds a CEP object built by SetCtc_cepagencia from its text argument.
        /// </summary>
        [DataMember]
        public CEP ctc_cepagencia { get; private set; }
        [DataMember]
        public Boolean ctc_ativo { get; private set; }
        [DataMember]
        public String ctc_operacaoconta { get; private set; }
        [DataMember]
        public Nullable<int> ctc_unidadeatendimento { get; private set; }
        [DataMember]
        public Nullable<Int64> pdv_id { get; private set; }
        /// <summary>
        /// Unlike the opening-balance date, this is not nullable, so the constructor always
        /// requires a value.
        /// </summary>
        [DataMember]
        public DateTime ctc_dataultimofechamento { get; private set; }
        [DataMember]
        public String codigo_integracao { get; set; }


        public virtual Empresa Empresa { get; set; }
        public virtual Banco Banco { get; set; }
        public virtual TipoContaCorrente TipoContaCorrente { get; set; }
        public virtual Pdv Pdv { get; set; }
        public virtual Local Local { get; set; }
        public virtual ICollection<IntegracaoBanco> IntegracaoBanco { get; set; }
        public virtual ICollection<PlanoContaContabil> PlanoContaContabil { get; set; }
        public virtual ICollection<ContaPagarReceber> ContaPagarReceber { get; set; }
        public virtual ICollection<MovimentoContaCorrente> MovimentoContaCorrente { get; set; }
        public virtual ICollection<BandeiraCartaoEmpresa> BandeirasCartaoEmpresa { get; set; }
        public virtual ICollection<Usuario> UsuariosVisualizacaoSaldo { get; set; }

		/// <summary>
		/// Runs no setters, so the Email and CEP properties stay null and tcc_id stays 0 on an
		/// instance created this way.
		/// </summary>
		protected ContaCorrente() { }
         
        /// <summary>
        /// Takes twenty-eight parameters, none of them optional. Seven of them accept null:
        /// company, place, opening balance, its date, credit limit, service unit and PDV.
        /// </summary>
        public ContaCorrente(
            Nullable < int > idEmpresa,
            Nullable<Int64> idLocal,
            String idBanco,
            Int32 idTipoContaCorrente,
            String numeroConta,
            String digitoVerificadorConta,
            String numeroAgencia,
            String digitoVerificadorAgencia,
            String descricao,
            Nullable<Decimal> saldoInicial,
            Nullable<DateTime> dataSaldoInicial,
            Nullable<Decimal> limiteCredito,
            String observacoes,
            String gerenteConta,
            String foneGerente,
            String emailGerente,
            String enderecoAgencia,
            String numeroEnderecoAgencia,
            String bairroAgencia,
            String complementoAgencia,
            String ufAgencia,
            String cidadeAgencia,
            String cepAgencia,
            Boolean contaCorrenteAtiva,
            String operacaoConta,
            Nullable<Int32> unidadeAtendimento,
            Nullable<Int64> idPdv,
            DateTime dataUltimoFechamento
        )
        {
            // Company and place come first and have no guard, so the first setter that can stop
            // construction is SetTcc_id. If its guard or the description guard throws, the call
            // fails before any later value is set.
            this.SetEmp_id(idEmpresa);
            this.SetLoc_id(idLocal);          
            this.SetBan_id(idBanco);
            this.SetTcc_id(idTipoContaCorrente);
            this.SetCtc_numeroConta(numeroConta);
            this.SetCtc_digitoverificadorconta(digitoVerificadorConta);
            this.SetCtc_numeroAgencia(numeroAgencia);
            this.SetCtc_digitoVerificadorAgencia(digitoVerificadorAgencia);
            this.SetCtc_descricao(descricao);
            this.SetCtc_saldoinicial(saldoInicial);
            this.SetCtc_datasaldoinicial(dataSaldoInicial);
            this.SetCtc_limitecredito(limiteCredito);
            this.SetCtc_observacoes(observacoes);
            this.SetCtc_gerenteconta(gerenteConta);
            this.SetCtc_fonegerente(foneGerente);
            // This runs even when the e-mail argument is null or empty, so every account built
            // through this constructor gets an Email object. Whatever that constructor does with
            // such input happens here.
            this.SetCtc_emailgerente(emailGerente);
            this.SetCtc_enderecoagencia(enderecoAgencia);
            this.SetCtc_nroagencia(numeroEnderecoAgencia);
            this.SetCtc_bairroagencia(bairroAgencia);
            this.SetCtc_complementoagencia(complementoAgencia);
            this.SetCtc_ufagencia(ufAgencia);
            this.SetCtc_cidadeagencia(cidadeAgencia);
            this.SetCtc_cepagencia(cepAgencia);
            this.SetCtc_ativo(contaCorrenteAtiva);
            this.SetCtc_operacaoConta(operacaoConta);
            this.SetCtc_unidadeAtendimento(unidadeAtendimento);
            this.SetPdv_Id(idPdv);
            this.SetCtc_dataUltimoFechamento(dataUltimoFechamento);
        }
        /// <summary>
        /// Null is accepted and stored, and there is no id guard like the one in the company setter
        /// of CondicaoPagamento.
        /// </summary>
        public void SetEmp_id(Nullable<int> idEmpresa) {
            this.emp_id = idEmpresa;
        }
        public void SetLoc_id(Nullable<Int64> idLocal) {
            this.loc_id = idLocal;
        }
        public void SetBan_id(String idBanco) {
            this.ban_id = idBanco;
        }
        /// <summary>
        /// This is the only guarded id in this class. The value is stored only after
        /// Guard.ParaIdValido returns.
        /// </summary>
        public void SetTcc_id(Int32 idTipoContaCorrente) {
            Guard.ParaIdValido(idTipoContaCorrente, "Obrigatório Informar o Tipo de Conta Corrente!");
            this.tcc_id = idTipoContaCorrente;
        }
        public void SetCtc_numeroConta(String numeroConta) {
            this.ctc_numeroconta = numeroConta;
        }
        public void SetCtc_digitoverificadorconta(String digitoVerificadorConta) {
            this.ctc_digitoverificadorconta = digitoVerificadorConta;
        }
        public void SetCtc_numeroAgencia(String numeroAgencia) {
            this.ctc_numeroagencia = numeroAgencia;
        }
        public void SetCtc_digitoVerificadorAgencia(String digitoVerificadorAgencia) {
            this.ctc_digitoverificadoragencia = digitoVerificadorAgencia;
        }
        /// <summary>
        /// The description must pass Guard.ParaNullOuEmBranco, which makes it the only required
        /// text field.
        /// </summary>
        public void SetCtc_descricao(String descricao) {
            Guard.ParaNullOuEmBranco(descricao, "Obrigatório Informar a descrição da Conta Corrente!");
            this.ctc_descricao = descricao;
        }
        /// <summary>
        /// Balance, balance date and credit limit are independent. A balance without a date, or a
        /// date without a balance, is stored as given, and negative amounts are not checked.
        /// </summary>
        public void SetCtc_saldoinicial(Nullable<Decimal> saldoInicial) {
            this.ctc_saldoinicial = saldoInicial;
        }
        public void SetCtc_datasaldoinicial(Nullable<DateTime> dataSaldoInicial) {
            this.ctc_datasaldoinicial = dataSaldoInicial;
        }
        public void SetCtc_limitecredito(Nullable<Decimal> limiteCredito) {
            this.ctc_limitecredito = limiteCredito;
        }
        public void SetCtc_observacoes(String observacoes) {
            this.ctc_observacoes = observacoes;
        }
        public void SetCtc_gerenteconta(String gerenteConta) {
            this.ctc_gerenteconta = gerenteConta;
        }
        public void SetCtc_fonegerente(String foneGerente) {
            this.ctc_fonegerente = foneGerente;
        }
        /// <summary>
        /// Builds a fresh Email from the string and replaces the property, so calling it again
        /// discards the previous object.
        /// </summary>
        public void SetCtc_emailgerente(String emailGerente) {
            Email email = new Email(emailGerente);
            this.ctc_emailgerente = email;
        }
        public void SetCtc_enderecoagencia(String enderecoAgencia) {
            this.ctc_enderecoagencia = enderecoAgencia;
        }
        public void SetCtc_nroagencia(String numeroEnderecoAgencia) {
            this.ctc_nroagencia = numeroEnderecoAgencia;
        }
        public void SetCtc_bairroagencia(String bairroAgencia) {
            this.ctc_bairroagencia = bairroAgencia;
        }
        public void SetCtc_complementoagencia(String complementoAgencia) {
            this.ctc_complementoagencia = complementoAgencia;
        }
        /// <summary>
        /// The state code is stored verbatim, with no change to its length or case.
        /// </summary>
        public void SetCtc_ufagencia(String ufAgencia) {
            this.ctc_ufagencia = ufAgencia;
        }
        public void SetCtc_cidadeagencia(String cidadeAgencia) {
            this.ctc_cidadeagencia = cidadeAgencia;
        }
        /// <summary>
        /// Follows the same pattern as the e-mail: the text becomes a new CEP instance, so the
        /// property never holds the raw string.
        /// </summary>
        public void SetCtc_cepagencia(String cepAgencia) {
            CEP cep = new CEP(cepAgencia);
            this.ctc_cepagencia = cep;
        }
        public void SetCtc_ativo(Boolean contaCorrenteAtiva) {
            this.ctc_ativo = contaCorrenteAtiva;
        }
        public void SetCtc_operacaoConta(String operacaoConta) {
            this.ctc_operacaoconta = operacaoConta;
        }
        public void SetCtc_unidadeAtendimento(Nullable<int> unidadeAtendimento) {
            this.ctc_unidadeatendimento = unidadeAtendimento;
        }
        public void SetPdv_Id(Nullable<Int64> idPdv) {
            this.pdv_id = idPdv;
        }
        /// <summary>
        /// Any DateTime is stored, and the setter does not compare it with the opening-balance
        /// date.
        /// </summary>
        public void SetCtc_dataUltimoFechamento(DateTime dataUltimoFechamento) {
            this.ctc_dataultimofechamento = dataUltimoFechamento;
        }
    }
}
