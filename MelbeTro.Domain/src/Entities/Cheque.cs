/*
 * Records a cheque received from a person, tied to a location, a bank and, optionally, a
 * current-account movement. The public constructor calls one Set method per field in turn.
 * Required text is checked only for blankness, ids through Guard.ParaIdValido, and the value
 * through Guard.ParaValorValido. Issuer details, the good-for date, the note, the series and CMC7
 * are stored as given. Status is kept as the StatusCheque integer, and the issuer's
 * account-opening month/year gets a dedicated digit-count and month check.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Received cheque; the constructor requires location, bank, person, agency, number, value,
    /// clearing code, the c1, c2 and c3 fields and account, while issuer details are optional.
    /// </summary>
    [DataContract]
    public class Cheque : EntidadeSincro
    {
        /// <summary>
        /// Public setter; the constructor leaves it at 0, while the other ids go through checked
        /// setters.
        /// </summary>
        [DataMember]
        public long chq_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public string ban_id { get; private set; }
        [DataMember]
        public long? mcc_id { get; private set; }
        [DataMember]
        public long pes_id { get; private set; }        
        [DataMember]
        public string chq_agencia { get; private set; }
        [DataMember]
        public string chq_numero { get; private set; }
        [DataMember]
        public DateTime chq_dataemissao { get; private set; }
        /// <summary>
        /// Nullable and not compared with chq_dataemissao, so a good-for date before the issue date
        /// is accepted.
        /// </summary>
        [DataMember]
        public DateTime? chq_bompara { get; private set; }
        [DataMember]
        public decimal chq_valor { get; private set; }
        [DataMember]
        public string chq_codigocompensacao { get; private set; }
        [DataMember]
        public string chq_c1 { get; private set; }
        [DataMember]
        public string chq_c2 { get; private set; }
        [DataMember]
        public string chq_c3 { get; private set; }
        [DataMember]
        public string chq_serie { get; private set; }
        [DataMember]
        public string chq_contacorrente { get; private set; }
        [DataMember]
        public string chq_nomeemissor { get; private set; }
        [DataMember]
        public string chq_cpfcnpjemissor { get; private set; }
        [DataMember]
        public string chq_rgieemissor { get; private set; }
        [DataMember]
        public string chq_telefoneemissor { get; private set; }
        /// <summary>
        /// A month/year packed into one int, with the month in the leading digits; it stays null
        /// unless a value passes the checks in SetChq_EmissorClienteDesde.
        /// </summary>
        [DataMember]
        public int? chq_emissorclientedesde { get; private set; }
        [DataMember]
        public string chq_observacao { get; private set; }
        /// <summary>
        /// Written only through SetChq_Status as the StatusCheque integer; reading it back means
        /// casting to that enum.
        /// </summary>
        [DataMember]
        public int chq_status { get; private set; }
        /// <summary>
        /// Not a data member, so CMC7 and ownership are left out of the data contract.
        /// </summary>
        public string chq_cmc7 { get; private set; }
        /// <summary>
        /// No method in this class writes it, so it stays null on a cheque built with the public
        /// constructor.
        /// </summary>
        public int? chq_propriedade { get; private set; }

        /// <summary>
        /// Navigation properties with public setters and no DataMember attribute, so they are
        /// outside the data contract.
        /// </summary>
        public virtual Local Local { get; set; }
        public virtual Banco Banco { get; set; }
        public virtual MovimentoContaCorrente MovimentoContaCorrente { get; set; }
        public virtual Pessoa Pessoa { get; set; }
        public virtual System.Collections.Generic.ICollection<OcorrenciaCheque> OcorrenciasCheques { get; set; }
        public virtual System.Collections.Generic.ICollection<CaucaoTitulo> CaucaoTitulos { get; set; }
        public virtual System.Collections.Generic.ICollection<ContaPagarReceber> ContasPagarReceber { get; set; }

        /// <summary>
        /// Used only for materialization; bypasses all required-value checks.
        /// </summary>
        protected Cheque() { }

        /// <summary>
        /// The optional parameters default the issuer data, note and CMC7 to null and the status to
        /// AguardandoDeposito. Callers therefore need only the first fifteen arguments, two of
        /// which (movement and good-for date) accept null.
        /// </summary>
        public Cheque(
                      long idLocal,
                      string idBanco,
                      long? idMovimentoContaCorrente,
                      long idPessoa,
                      string agencia,
                      string numero,
                      DateTime dataEmissao,
                      DateTime? bomPara,
                      decimal valor,
                      string codigoCompensacao,
                      string c1,
                      string c2,
                      string c3,
                      string serie,
                      string contaCorrente,
                      string nomeEmissor = null,
                      string cpfCnpjEmissor = null,
                      string rgIeEmissor = null,
                      string telefoneEmissor = null,
                      int? emissorClienteDesde = null,
                      string observacao = null,
                      StatusCheque status = StatusCheque.AguardandoDeposito,
                      string CMC7 = null)
        {
            // The order matters only for which validation message comes first when several values
            // are missing.
            SetLoc_Id(idLocal);
            SetBan_Id(idBanco);
            SetMcc_Id(idMovimentoContaCorrente);
            SetPes_Id(idPessoa);
            SetChq_Agencia(agencia);
            SetChq_Numero(numero);
            SetChq_DataEmissao(dataEmissao);
            SetChq_BomPara(bomPara);
            SetChq_Valor(valor);
            SetChq_CodigoCompensacao(codigoCompensacao);
            SetChq_c1(c1);
            SetChq_c2(c2);
            SetChq_c3(c3);
            Setchq_Serie(serie);
            SetChq_ContaCorrente(contaCorrente);
            SetChq_NomeEmissor(nomeEmissor);
            SetChq_CpfCnpjEmissor(cpfCnpjEmissor);
            SetChq_RgIeEmissor(rgIeEmissor);
            SetChq_TelefoneEmissor(telefoneEmissor);
            SetChq_EmissorClienteDesde(emissorClienteDesde);
            SetChq_Observacao(observacao);
            SetChq_Status(status);
            SetChq_Cmc7(CMC7);
        }

        /// <summary>
        /// CMC7 is stored as given and may be null. Nothing derives c1, c2, c3, the bank or the
        /// number from it.
        /// </summary>
        public void SetChq_Cmc7(string CMC7)
        {
            chq_cmc7 = CMC7;
        }

        public void SetChq_Status(StatusCheque status)
        {
            // Stored as the enum's integer value.
            chq_status = (int)status;
        }

        public void SetChq_Observacao(string observacao)
        {
            chq_observacao = observacao;
        }

        public void SetChq_EmissorClienteDesde(int? emissorClienteDesde)
        {
            // A null value is ignored and keeps the current stored value rather than clearing it.
            if (emissorClienteDesde.HasValue)
            {
                // Expects month then year, as MYYYY or MMYYYY: 5 or 6 digits. For example 32015 is
                // March 2015 and 122015 is December 2015.
                if (emissorClienteDesde.ToString().Length > 6 || emissorClienteDesde.ToString().Length < 5)
                {
                    // The length test works on the decimal text of the int, so a leading zero
                    // cannot survive. For example, 092015 is the int 92015, which has 5 digits and
                    // is read as month 9.
                    throw new Exception("Ano/Mês da abertura de conta do emissor do cheque inválido!");
                }

                // The month is the first digit for 5-digit values and the first two for 6-digit
                // ones, and must be 1 to 12; 132015 fails with month 13.
                Guard.ValidarValoresEntre(Convert.ToInt32(emissorClienteDesde.ToString().Length == 5 ? emissorClienteDesde.ToString().Substring(0, 1) : emissorClienteDesde.ToString().Substring(0, 2)), 1, 12, "O Mês da abertura de conta do emissor do cheque deve ser entre 01(Janeiro) e 12(Dezembro)");
                // Stored only after both checks pass. For example, 122015 gives month 12, 12015
                // gives month 1, and 1122015 has 7 digits and throws above.
                chq_emissorclientedesde = emissorClienteDesde;
            }
        }

        public void SetChq_TelefoneEmissor(string telefoneEmissor)
        {
            chq_telefoneemissor = telefoneEmissor;
        }

        public void SetChq_RgIeEmissor(string rgIeEmissor)
        {
            chq_rgieemissor = rgIeEmissor;
        }

        /// <summary>
        /// Issuer name, tax id, RG/IE and phone are stored exactly as given, with no digit
        /// extraction or CPF/CNPJ check.
        /// </summary>
        public void SetChq_CpfCnpjEmissor(string cpfCnpjEmissor)
        {
            chq_cpfcnpjemissor = cpfCnpjEmissor;
        }

        public void SetChq_NomeEmissor(string nomeEmissor)
        {
            chq_nomeemissor = nomeEmissor;
        }

        /// <summary>
        /// The guard runs before the assignment, so if it throws, the stored id keeps its previous
        /// value.
        /// </summary>
        public void SetLoc_Id(long idLocal)
        {
            Guard.ParaIdValido(idLocal, "O Local deve ser informado!");
            loc_id = idLocal;
        }

        public void SetBan_Id(string idBanco)
        {
            // Bank id is a string code, checked with the guard's standard message.
            Guard.ParaNullOuEmBrancoMensagemPadrao(idBanco, "id do banco");
            ban_id = idBanco;
        }

        public void SetMcc_Id(long? idMovimentoContaCorrente)
        {
            // Optional; a cheque may have no current-account movement yet.
            mcc_id = idMovimentoContaCorrente;
        }

        /// <summary>
        /// The person is required, unlike the current-account movement above.
        /// </summary>
        public void SetPes_Id(long idPessoa)
        {
            Guard.ParaIdValido(idPessoa, "O código da pessoa não foi informado!");
            pes_id = idPessoa;
        }

        /// <summary>
        /// Agency, number, clearing code, c1, c2, c3 and account share one rule: required non-blank
        /// text, with no length or format limit in this class.
        /// </summary>
        public void SetChq_Agencia(string agencia)
        {
            Guard.ParaNullOuEmBranco(agencia, "A agencia não foi informada!");
            chq_agencia = agencia;
        }

        public void SetChq_Numero(string numero)
        {
            Guard.ParaNullOuEmBranco(numero, "O número do cheque não foi informado!");
            chq_numero = numero;
        }

        /// <summary>
        /// Any DateTime is accepted, including default(DateTime).
        /// </summary>
        public void SetChq_DataEmissao(DateTime dataemissao)
        {
            chq_dataemissao = dataemissao;
        }

        public void SetChq_BomPara(DateTime? bomPara)
        {
            chq_bompara = bomPara;
        }

        public void SetChq_Valor(decimal valor)
        {
            // Rejects values that Guard.ParaValorValido does not accept.
            Guard.ParaValorValido(valor, "O valor do cheque não foi informado!");
            chq_valor = valor;
        }

        public void SetChq_CodigoCompensacao(string codigoCompensacao)
        {
            Guard.ParaNullOuEmBranco(codigoCompensacao, "O código de compensação não foi informado!");
            chq_codigocompensacao = codigoCompensacao;
        }

        public void SetChq_c1(string c1)
        {
            Guard.ParaNullOuEmBranco(c1, "O c1 do cheque não foi informado!");
            chq_c1 = c1;
        }

        public void SetChq_c2(string c2)
        {
            Guard.ParaNullOuEmBranco(c2, "O c2 do cheque não foi informado!");
            chq_c2 = c2;
        }

        public void SetChq_c3(string c3)
        {
            Guard.ParaNullOuEmBranco(c3, "O c3 do cheque não foi informado!");
            chq_c3 = c3;
        }

        public void Setchq_Serie(string serie)
        {
            // Series is optional and stored without a check, unlike the other cheque fields.
            chq_serie = serie;
        }

        public void SetChq_ContaCorrente(string contaCorrente)
        {
            Guard.ParaNullOuEmBranco(contaCorrente, "A conta corrente do cheque não foi informada!");
            chq_contacorrente = contaCorrente;
        }
    }
}
