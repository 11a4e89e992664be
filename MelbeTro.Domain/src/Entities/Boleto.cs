/*
 * Holds one bank payment slip as a data-contract entity. Most fields have private setters, so
 * outside code changes them through the Set methods, and most of those guard the value before
 * storing it. The public constructor calls one Set method per argument, so a new slip has passed
 * every check; the protected parameterless constructor skips them all. Required text goes through
 * a null-or-blank guard and then a length guard. Optional text is length-checked only when
 * non-empty. The navigation properties link the slip to its location, bank and definition, and to
 * several child collections.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Boleto entity
    /// </summary>
    [DataContract]
    public class Boleto : EntidadeSincro
    {
        /// <summary>
        /// Public setter, unlike most fields; the public constructor never assigns it, so it stays
        /// 0 until set from outside.
        /// </summary>
        [DataMember]
        public long bol_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public string ban_id { get; private set; }
        [DataMember]
        public string bol_moeda { get; private set; }
        [DataMember]
        public string bol_localpagamento { get; private set; }
        [DataMember]
        public string bol_tiporegistro { get; private set; }
        [DataMember]
        public string bol_tipocarteira { get; private set; }
        /// <summary>
        /// SetBol_NossoNumero requires this value and checks it against a limit of 20. Its check
        /// digit is kept separately in bol_dvnossonumero, which is optional.
        /// </summary>
        [DataMember]
        public string bol_nossonumero { get; private set; }
        [DataMember]
        public string bol_dvnossonumero { get; private set; }
        [DataMember]
        public string bol_dvprimeirocampo { get; private set; }
        [DataMember]
        public string bol_dvsegundocampo { get; private set; }
        [DataMember]
        public string bol_dvterceirocampo { get; private set; }
        [DataMember]
        public string bol_agencia { get; private set; }
        [DataMember]
        public string bol_dvagencia { get; private set; }
        [DataMember]
        public string bol_unidadeatendimento { get; private set; }
        [DataMember]
        public string bol_cedente { get; private set; }
        /// <summary>
        /// A plain flag with no check; the constructor's status argument is stored unchanged.
        /// </summary>
        [DataMember]
        public bool bol_status { get; private set; }
        [DataMember]
        public string bol_digitoverificador { get; private set; }
        /// <summary>
        /// Kept as text rather than a number. It is never parsed or compared with
        /// bol_datavencimento, so the two can disagree.
        /// </summary>
        [DataMember]
        public string bol_fatorvencimento { get; private set; }
        [DataMember]
        public decimal bol_valor { get; private set; }
        [DataMember]
        public decimal bol_valordeducoes { get; private set; }
        [DataMember]
        public DateTime bol_dataemissao { get; private set; }
        [DataMember]
        public string bol_especie { get; private set; }
        [DataMember]
        public string bol_tipodocumento { get; private set; }
        [DataMember]
        public DateTime bol_datavencimento { get; private set; }
        [DataMember]
        public string bol_nomesacado { get; private set; }
        [DataMember]
        public string bol_enderecosacado { get; private set; }
        [DataMember]
        public string bol_cidadesacado { get; private set; }
        [DataMember]
        public string bol_ufsacado { get; private set; }
        [DataMember]
        public string bol_cpfcnpjsacado { get; private set; }
        [DataMember]
        public string bol_tipopessoasacado { get; private set; }
        /// <summary>
        /// Held as the CEP value object rather than a string, so its format rules live in CEP and
        /// not in this class.
        /// </summary>
        [DataMember]
        public CEP bol_cepsacado { get; private set; }
        [DataMember]
        public string bol_qrcode { get; private set; }
        [DataMember]
        public string bol_idqrcode { get; private set; }
        [DataMember]
        public string bol_chavepix { get; private set; }
        [DataMember]
        public string bol_bairrosacado { get; private set; }
        [DataMember]
        public string bol_numeroenderecosacado { get; private set; }
       
        /// <summary>
        /// Public setter with no Set method; the constructor never writes it, so it stays 0 until
        /// code outside the class assigns it.
        /// </summary>
        [DataMember]
        public long dbl_id { get; set; }
        [DataMember]
        public string bol_linhadigitavel { get; private set; }
        [DataMember]
        public string bol_codbarras { get; private set; }
        [DataMember]
        public string bol_fonesacado { get; private set; }
        /// <summary>
        /// Nullable, and no method in this class writes it, so a slip built with the public
        /// constructor has null here.
        /// </summary>
        [DataMember]
        public bool? bol_registrado { get; private set; }

        /// <summary>
        /// The only public setter besides bol_id; it is not validated and not set by the
        /// constructor.
        /// </summary>
        [DataMember]
        public string codigo_integracao { get; set; }

        #region Relações 

        /// <summary>
        /// These navigation properties have public setters and no DataMember attribute, so they are
        /// left out of the data contract and are never validated.
        /// </summary>
        public virtual Local Local { get; set; }

        public virtual Banco Banco { get; set; }

        public virtual DefinicaoBoleto DefinicaoBoleto { get; set; }

        public virtual ICollection<BoletoTexto> BoletosTextos { get; set; }

        public virtual ICollection<BoletoMensagem> BoletosMensagens { get; set; }

        public virtual ICollection<CaucaoTitulo> CaucaoTitulos { get; set; }

        public virtual ICollection<BoletoMensagemRetencao> BoletosMensagensRetencoes { get; set; }

        public virtual ICollection<Parcela> Parcelas { get; set; }

        public virtual ICollection<BoletoOcorrencia> BoletoOcorrencia { get; set; }
        public virtual ICollection<BoletoDesconto> BoletoDesconto { get; set; }
        
        #endregion

        /// <summary>
        /// Construtor to EF
        /// </summary>
        protected Boleto() { }

        /// <summary>
        /// Fields outside this list (QR code, Pix key, district, address number, phone, barcode,
        /// typed line, dbl_id, registered flag) stay at their defaults after construction.
        /// </summary>
        public Boleto(long localId, string bancoId, CodigoMoeda moeda, string localPagamento, 
            string tipoRegistro, string tipoCarteira, string nossoNumero, string dvNossoNumero,
            string dvCampo1, string dvCampo2, string dvCampo3, string agencia, string dvAgencia,
            string unidadeAtendimento, string cedente, bool status,string digitoVerificador,
            string fatorVencimento, decimal valor, decimal valorDeducoes, DateTime dataEmissao,
            string especie, string tipoDocumento, DateTime dataVencimento, string nomeSacado,
            string enderecoSacado, string cidadeSacado, string ufSacado, string cpfCnpjSacado,
            string tipoPessoaSacado, CEP cepSacado)
        {
            // Order matters only for which error surfaces first; each setter is independent of the
            // others.
            SetLoc_Id(localId);
            SetBan_Id(bancoId);
            SetBol_Moeda(moeda);
            SetBol_LocalPagamento(localPagamento);
            SetBol_TipoRegistro(tipoRegistro);
            SetBol_TipoCarteira(tipoCarteira);
            SetBol_NossoNumero(nossoNumero);
            SetBol_DvNossoNumero(dvNossoNumero);
            SetBol_DvPrimeiroCampo(dvCampo1);
            SetBol_DvSegundoCampo(dvCampo2);
            SetBol_DvTerceiroCampo(dvCampo3);
            SetBol_Agencia(agencia);
            SetBol_DvAgencia(dvAgencia);
            SetBol_UnidadeAtendimento(unidadeAtendimento);
            SetBol_Cedente(cedente);
            SetBol_Status(status);
            SetBol_DigitoVerificador(digitoVerificador);
            SetBol_FatorVencimento(fatorVencimento);
            SetBol_Valor(valor);
            SetBol_ValorDeducoes(valorDeducoes);
            SetBol_DataEmissao(dataEmissao);
            SetBol_Especie(especie);
            SetBol_TipoDocumento(tipoDocumento);
            SetBol_DataVencimento(dataVencimento);
            SetBol_NomeSacado(nomeSacado);
            SetBol_EnderecoSacado(enderecoSacado);
            SetBol_CidadeSacado(cidadeSacado);
            SetBol_UfSacado(ufSacado);
            SetBol_CpfCnpjSacado(cpfCnpjSacado);
            SetBol_TipoPessoaSacado(tipoPessoaSacado);
            SetBol_CepSacado(cepSacado);
        }

        /// <summary>
        /// The guard runs before the assignment, so if it throws, loc_id keeps its previous value;
        /// the other guarded setters follow the same order.
        /// </summary>
        public void SetLoc_Id(long localId)
        {
            Guard.ParaIdValido(localId, "O ID do local informado é inválido!");
            loc_id = localId;
        }

        /// <summary>
        /// The blank check runs before the length check, so a null or blank id fails with the
        /// invalid-id message rather than the length message. A non-blank id is then checked
        /// against a limit of 5.
        /// </summary>
        public void SetBan_Id(string bancoId)
        {
            Guard.ParaNullOuEmBranco(bancoId, "O ID do banco informado é inválido!");
            Guard.ValidarTamanhoString(bancoId, 5, "O id do banco pode ter no máximo 5 caracteres.");
            ban_id = bancoId;
        }

        /// <summary>
        /// There is no check here; a cast value outside the defined CodigoMoeda members is stored
        /// as its digits, because enum ToString falls back to the number.
        /// </summary>
        public void SetBol_Moeda(CodigoMoeda moeda)
        {
            // Stores the enum member name, not its numeric value, so renaming a CodigoMoeda member
            // changes stored data.
            bol_moeda = moeda.ToString();
        }

        public void SetBol_LocalPagamento(string localPagamento)
        {
            // Optional fields follow this pattern: null or empty skips the length check and is
            // stored as is; only a non-empty value must fit the limit.
            if (!string.IsNullOrEmpty(localPagamento))
            {
                Guard.ValidarTamanhoString(localPagamento, 100, "O local de pagamento pode ter no máximo 100 caracteres.");
            }
            bol_localpagamento = localPagamento; 
        }

        public void SetBol_TipoRegistro(string tipoRegistro)
        {
            // Required and exactly one character long (minimum and maximum both 1).
            Guard.ParaNullOuEmBrancoMensagemPadrao(tipoRegistro, "tipo de registro");
            // This overload takes the field label first and then a minimum and a maximum, unlike
            // the (value, limit, message) overload used elsewhere.
            Guard.ValidarTamanhoString("tipo de registro", tipoRegistro, 1, 1);
            bol_tiporegistro = tipoRegistro; 
        }

        /// <summary>
        /// Required wallet type: it must not be blank, and the length guard uses a limit of 3.
        /// </summary>
        public void SetBol_TipoCarteira(string tipoCarteira)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(tipoCarteira, "tipo de carteira");
            Guard.ValidarTamanhoString(tipoCarteira, 3, "O tipo de carteira pode ter no máximo 3 caracteres.");
            bol_tipocarteira = tipoCarteira; 
        }

        /// <summary>
        /// An empty string fails the blank check with the standard missing-field message before the
        /// limit of 20 is applied.
        /// </summary>
        public void SetBol_NossoNumero(string nossoNumero)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(nossoNumero, "nosso número");
            Guard.ValidarTamanhoString(nossoNumero, 20, "O nosso numero pode ter no máximo 20 caracteres.");
            bol_nossonumero = nossoNumero; 
        }

        public void SetBol_DvNossoNumero(string dvNossoNumero)
        {
            if (!string.IsNullOrEmpty(dvNossoNumero))
            {
                // When given, must be one or two characters.
                Guard.ValidarTamanhoString("digito verificador do nosso numero", dvNossoNumero, 1, 2);
            }
            bol_dvnossonumero = dvNossoNumero; 
        }

        /// <summary>
        /// The three field check digits share one rule: each is optional, and when given it must be
        /// exactly one character (minimum and maximum both 1).
        /// </summary>
        public void SetBol_DvPrimeiroCampo(string dvCampo1)
        {
            if (!string.IsNullOrEmpty(dvCampo1))
            {
                Guard.ValidarTamanhoString("digito verificador do 1o. campo", dvCampo1, 1, 1);
            }
            bol_dvprimeirocampo = dvCampo1; 
        }

        public void SetBol_DvSegundoCampo(string dvCampo2)
        {
            if (!string.IsNullOrEmpty(dvCampo2))
            {
                Guard.ValidarTamanhoString("digito verificador do 2o. campo", dvCampo2, 1, 1);
            }
            bol_dvsegundocampo = dvCampo2; 
        }

        public void SetBol_DvTerceiroCampo(string dvCampo3)
        {
            if (!string.IsNullOrEmpty(dvCampo3))
            {
                Guard.ValidarTamanhoString("digito verificador do 3o. campo", dvCampo3, 1, 1);
            }
            bol_dvterceirocampo = dvCampo3; 
        }

        /// <summary>
        /// Required branch number: the blank check comes first, then the limit of 5. Its check
        /// digit, set next, is optional.
        /// </summary>
        public void SetBol_Agencia(string agencia)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(agencia, "agência");
            Guard.ValidarTamanhoString(agencia, 5, "O numero da agencia pode ter no máximo 5 caracteres.");
            bol_agencia = agencia; 

        }

        public void SetBol_DvAgencia(string dvAgencia)
        {
            if (!string.IsNullOrEmpty(dvAgencia))
            {
                // Limit is five characters, the same as the branch number itself.
                Guard.ValidarTamanhoString(dvAgencia, 5, "O digito verificador da agencia pode ter no máximo 5 caracteres.");
            }
            bol_dvagencia = dvAgencia; 
        }

        public void SetBol_UnidadeAtendimento(string unidadeAtendimento)
        {
            if (!string.IsNullOrEmpty(unidadeAtendimento))
            {
                Guard.ValidarTamanhoString(unidadeAtendimento, 5, "A unidade de atendimento pode ter no máximo 5 caracteres.");
            }
            bol_unidadeatendimento = unidadeAtendimento; 
        }

        /// <summary>
        /// Required, with a limit of 50, half the 100 allowed for the payer's name.
        /// </summary>
        public void SetBol_Cedente(string cedente)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(cedente, "cedente");
            Guard.ValidarTamanhoString(cedente, 50, "O nome do cedente pode ter no máximo 50 caracteres.");
            bol_cedente = cedente; 
        }

        public void SetBol_Status(bool status)
        {
            bol_status = status; 
        }

        /// <summary>
        /// Optional general check digit, exactly one character when present. Nothing here computes
        /// it or compares it with the other digits.
        /// </summary>
        public void SetBol_DigitoVerificador(string digitoVerificador)
        {
            if (!string.IsNullOrEmpty(digitoVerificador))
            {
                Guard.ValidarTamanhoString("digito verificador", digitoVerificador, 1, 1);
            }
            bol_digitoverificador = digitoVerificador;
        }

        /// <summary>
        /// Required text with a limit of 15. Because it is checked only for length, a value such as
        /// "ABC" is accepted.
        /// </summary>
        public void SetBol_FatorVencimento(string fatorVencimento)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(fatorVencimento, "fator de vencimento");
            Guard.ValidarTamanhoString(fatorVencimento, 15, "O fator de vencimento pode ter no máximo 15 caracteres.");
            bol_fatorvencimento = fatorVencimento;
        }

        public void SetBol_Valor(decimal valor)
        {
            // Guard.ParaValorValido decides which amounts are accepted; deductions below use a
            // different guard that only rejects negatives, so zero deductions are allowed.
            Guard.ParaValorValido(valor, "O valor informado para o boleto é inválido!");
            bol_valor = valor; 
        }

        /// <summary>
        /// Deductions are not compared with bol_valor, so a deduction larger than the amount is
        /// stored without error.
        /// </summary>
        public void SetBol_ValorDeducoes(decimal valorDeducoes)
        {
            Guard.ParaValorNegativo(valorDeducoes, "valor deduções");
            bol_valordeducoes = valorDeducoes; 
        }

        /// <summary>
        /// Issue and due dates are not compared; a due date before the issue date is accepted.
        /// </summary>
        public void SetBol_DataEmissao(DateTime dataEmissao)
        {
            bol_dataemissao = dataEmissao; 
        }

        /// <summary>
        /// The document species and document type share the optional pattern, each with a limit of
        /// 5.
        /// </summary>
        public void SetBol_Especie(string especie)
        {
            if (!string.IsNullOrEmpty(especie))
            {
                Guard.ValidarTamanhoString(especie, 5, "A especie do documento pode ter no máximo 5 caracteres.");
            }
            bol_especie = especie; 
        }

        public void SetBol_TipoDocumento(string tipoDocumento)
        {
            if (!string.IsNullOrEmpty(tipoDocumento))
            {
                Guard.ValidarTamanhoString(tipoDocumento, 5, "O tipo de documento pode ter no máximo 5 caracteres.");
            }
            bol_tipodocumento = tipoDocumento; 
        }

        /// <summary>
        /// Any DateTime is stored unchanged, including DateTime.MinValue, with no comparison to the
        /// expiry factor text.
        /// </summary>
        public void SetBol_DataVencimento(DateTime dataVencimento) 
        {
            bol_datavencimento = dataVencimento; 
        }

        /// <summary>
        /// The name is the only payer field checked for presence; address, city, state, tax id and
        /// person type are optional, and the CEP is not checked.
        /// </summary>
        public void SetBol_NomeSacado(string nomeSacado)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(nomeSacado, "nome do sacado");
            Guard.ValidarTamanhoString(nomeSacado, 100, "O nome do sacado pode ter no máximo 100 caracteres.");
            bol_nomesacado = nomeSacado; 
        }

        public void SetBol_EnderecoSacado(string enderecoSacado)
        {
            if (!string.IsNullOrEmpty(enderecoSacado))
            {
                Guard.ValidarTamanhoString(enderecoSacado, 100, "O endereco do sacado pode ter no máximo 100 caracteres.");
            }
            bol_enderecosacado = enderecoSacado;
        }

        public void SetBol_CidadeSacado(string cidadeSacado)
        {
            if (!string.IsNullOrEmpty(cidadeSacado))
            {
                Guard.ValidarTamanhoString(cidadeSacado, 100, "A cidade do sacado pode ter no máximo 100 caracteres.");
            }
            bol_cidadesacado = cidadeSacado; 
        }

        public void SetBol_UfSacado(string ufSacado)
        {
            if (!string.IsNullOrEmpty(ufSacado))
            {
                // When given, the state code must be exactly two characters.
                Guard.ValidarTamanhoString("uf do sacado", ufSacado, 2, 2);
            }
            bol_ufsacado = ufSacado; 
        }

        /// <summary>
        /// Digits are extracted first, so formatted input such as "12.345.678/0001-90" is checked
        /// as 14 digits. 14 digits is checked as CNPJ, 11 as CPF; the constructors are used only to
        /// throw on an invalid number and the objects are discarded. Any other digit count is
        /// stored without validation.
        /// </summary>
        public void SetBol_CpfCnpjSacado(string cpfCnpjSacado)
        {
            if (!string.IsNullOrEmpty(cpfCnpjSacado))
            {
                // The two digit-count tests exclude each other, so at most one tax id constructor
                // runs. The raw string is passed to CNPJ and CPF, so they receive any punctuation
                // the caller supplied.
                if (TextoHelper.RetornaNumeros(cpfCnpjSacado).Length == 14)
                {
                    var _ = new CNPJ(cpfCnpjSacado);
                }

                // Example: "123.456.789-09" reduces to 11 digits and goes through the CPF
                // constructor. "12-34" reduces to 4 digits, skips both checks and is stored as
                // "1234".
                if (TextoHelper.RetornaNumeros(cpfCnpjSacado).Length == 11)
                {
                    var _ = new CPF(cpfCnpjSacado);
                }
            }
            // Stores only the digits, so punctuation never reaches bol_cpfcnpjsacado even when no
            // tax id check ran.
            bol_cpfcnpjsacado = TextoHelper.RetornaNumeros(cpfCnpjSacado); 
        }

        /// <summary>
        /// Optional person type; when given, it must be exactly one character.
        /// </summary>
        public void SetBol_TipoPessoaSacado(string tipoPessoaSacado)
        {
            if (!string.IsNullOrEmpty(tipoPessoaSacado))
            {
                Guard.ValidarTamanhoString("tipo de pessoa do sacado", tipoPessoaSacado, 1, 1);
            }
            bol_tipopessoasacado = tipoPessoaSacado;
        }

        public void SetBol_CepSacado(CEP cepSacado)
        {
            // The CEP is stored as received, with no null or format check here.
            CEP cep = cepSacado;
            bol_cepsacado = cep;
        }
    }
}
