/*
 * Holds the ICMS tax fields of one invoice item and checks them against the item's tax situation
 * code (CST) as they are assigned. The full constructor runs every setter in a fixed order. It
 * sets the item id and the CST first, because each later setter switches on the stored nig_cst to
 * decide whether its value must be checked. The checks fire only for certain CST constants: T10,
 * T20 and T70 for the own-operation ICMS fields, T10, T30 and T70 for the substitution fields, and
 * T51 for the deferral fields. Any other CST stores values unchecked. Most properties have private
 * setters, so outside code writes them through the Set methods.
 */
using Newtonsoft.Json;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Only members marked DataMember take part in DataContract serialization, so nig_inddeduzdeson
    /// and NotaFiscalItem, which lack the attribute, are left out.
    /// </summary>
    [DataContract]
    public class NfItemIcms
    {
        /// <summary>
        /// This has a public setter, so assigning it directly skips the Guard.ParaIdValido check
        /// that SetNfi_Id applies.
        /// </summary>
        [DataMember]
        public long nfi_id { get; set; }

        [DataMember]
        public int nig_origemmercadoria { get; private set; }

        [DataMember]
        public string nig_cst { get; private set; }

        /// <summary>
        /// Stored as int? rather than as the enum. The constructor converts ModalidadeBaseCalculo
        /// to its number, and a null argument stays null.
        /// </summary>
        [DataMember]
        public int? nig_modalidadebc { get; private set; }

        [DataMember]
        public decimal? nig_valorbc { get; private set; }

        [DataMember]
        public decimal? nig_percicms { get; private set; }

        [DataMember]
        public decimal? nig_valoricms { get; private set; }

        [DataMember]
        public int? nig_modalidadebcst { get; private set; }

        [DataMember]
        public decimal? nig_percmvast { get; private set; }

        [DataMember]
        public decimal? nig_percreducaobcst { get; private set; }

        [DataMember]
        public decimal? nig_valorbcst { get; private set; }

        [DataMember]
        public decimal? nig_percicmsst { get; private set; }

        [DataMember]
        public decimal? nig_valoricmsst { get; private set; }

        [DataMember]
        public decimal? nig_percreducaobc { get; private set; }

        [DataMember]
        public decimal? nig_valoricmsdesonerado { get; private set; }

        [DataMember]
        public int? nig_motivodesoneracao { get; private set; }

        [DataMember]
        public decimal? nig_valoricmsoperacao { get; private set; }

        [DataMember]
        public decimal? nig_percicmsdiferimento { get; private set; }

        [DataMember]
        public decimal? nig_valoricmsdiferimento { get; private set; }

        [DataMember]
        public decimal? nig_valorbcicmsstretido { get; private set; }

        [DataMember]
        public decimal? nig_valoricmsstretido { get; private set; }

        [DataMember]
        public decimal? nig_aliquotaicmsstretido { get; private set; }

        [DataMember]
        public decimal? nig_valoricmssubstituto { get; private set; }

        [DataMember]
        public decimal? nig_percadremicms { get; private set; }

        [DataMember]
        public decimal? nig_valoradremicms { get; private set; }

        public int? nig_inddeduzdeson { get; private set; }

        /// <summary>
        /// Virtual, so Entity Framework can override it with a lazy-loading proxy.
        /// </summary>
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        /// <summary>
        /// construtor do EF
        /// </summary>
        public NfItemIcms() { }

        /// <summary>
        /// Order matters: SetNig_CST must run before every CST-dependent setter. Moved later, those
        /// setters would switch on a null nig_cst, which matches none of the CST cases, so nothing
        /// would be checked. Nullable enum arguments are cast to int? only when they have a value
        /// and are otherwise passed on as null.
        /// </summary>
        public NfItemIcms(long idNotaFiscalItem, OrigemMercadoria origemmercadoria, string CST, ModalidadeBaseCalculo? modalidadeBaseCalculoICMS, decimal? valorBaseCalculoICMS, decimal? percentualICMS, decimal? valorICMS, ModalidadeBaseCalculoST? modalidadeBaseCalculoST,
            decimal? percentualMVAST, decimal? percentualReducaoBaseCalculoST, decimal? valorBaseCalculoST, decimal? percentualICMSST, decimal? valorICMSST, decimal? percentualReducaoBaseCalculoICMS, decimal? valorICMSDesonerado, MotivoDesoneracao? motivoDesoneracaoICMS,
            decimal? valorICMSOperacao, decimal? percentualICMSDiferimento, decimal? valorICMSDiferimento, decimal? valorBaseCalculoICMSSTRetido, decimal? valorICMSRetido, decimal? aliquotaicmsstretido, decimal? valorICMSSubstituto)
        {
            SetNfi_Id(idNotaFiscalItem);
            SetNig_OrigemMercadoria((int)origemmercadoria);
            SetNig_CST(CST);
            SetNig_ModalidadeBC(modalidadeBaseCalculoICMS != null ? (int?)modalidadeBaseCalculoICMS : null);
            SetNig_ValorBC(valorBaseCalculoICMS);
            SetNig_PercIcms(percentualICMS);
            SetNig_ValorIcms(valorICMS);
            SetNig_ModalidadeBCST(modalidadeBaseCalculoST != null ? (int?)modalidadeBaseCalculoST : null);
            SetNig_PercMVAST(percentualMVAST);
            SetNig_PercReducaoBCST(percentualReducaoBaseCalculoST);
            SetNig_ValorBCST(valorBaseCalculoST);
            SetNig_PercIcmsST(percentualICMSST);
            SetNig_ValorIcmsST(valorICMSST);
            SetNig_PercReducaoBC(percentualReducaoBaseCalculoICMS);
            SetNig_ValorIcmsDesonerado(valorICMSDesonerado);
            SetNig_MotivoDesoneracao(motivoDesoneracaoICMS != null ? (int?)motivoDesoneracaoICMS : null);
            SetNig_ValorIcmsOperacao(valorICMSOperacao);
            SetNig_PercIcmsDiferimento(percentualICMSDiferimento);
            SetNig_ValorIcmsDiferimento(valorICMSDiferimento);
            SetNig_ValorBCIcmsSTRetido(valorBaseCalculoICMSSTRetido);
            SetNig_ValorIcmsSTRetido(valorICMSRetido);
            SetNig_AliquotaIcmsSTRetido(aliquotaicmsstretido);
            SetNig_ValorIcmsSubstituto(valorICMSSubstituto);
        }

        /// <summary>
        /// Guard.ParaIdValido must accept the id before it is stored.
        /// </summary>
        public void SetNfi_Id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código do item da nota fiscal não foi informado!");
            nfi_id = idNotaFiscalItem;
        }

        public void SetNig_OrigemMercadoria(int origemmercadoria)
        {
            nig_origemmercadoria = origemmercadoria;
        }

        /// <summary>
        /// Rejects null or blank input, then calls ValidarTamanhoString with both bounds at 2, so a
        /// code of any other length fails. Changing the CST after construction does not re-run the
        /// checks on fields that are already stored.
        /// </summary>
        public void SetNig_CST(string CST)
        {
            Guard.ParaNullOuEmBranco(CST, "O CST ICMS não foi informado!");

            Guard.ValidarTamanhoString(CST, 2, 2, "O CST informado é inválido!");

            nig_cst = CST;
        }

        /// <summary>
        /// For T10, T20 and T70 a value is required: null throws a plain Exception, and a non-null
        /// value must also pass Guard.ParaIdValido. For any other CST, null or any number is stored
        /// as given. For example, with nig_cst at T20, SetNig_ModalidadeBC(null) throws, while with
        /// T30 it stores null.
        /// </summary>
        public void SetNig_ModalidadeBC(int? modalidadeBaseCalculoICMS)
        {
            switch (nig_cst)
            {
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T20:
                case Tabelas.CodSitTribICMS.T70:
                    if (modalidadeBaseCalculoICMS != null)
                        Guard.ParaIdValido((int)modalidadeBaseCalculoICMS, "A modalidade da base de calculo do ICMS não foi informada!");
                    else
                        throw new Exception("A modalidade da base de cálculo é obrigatória!");

                    break;
            }

            nig_modalidadebc = modalidadeBaseCalculoICMS;
        }

        /// <summary>
        /// The value setters below share one pattern. Null is accepted and stored, and a non-null
        /// value goes through Guard.ParaValorValido only when nig_cst is one of the listed codes.
        /// For example, with nig_cst at T20 a value that ParaValorValido rejects throws, while the
        /// same value under T30 is stored unchanged.
        /// </summary>
        public void SetNig_ValorBC(decimal? valorBaseCalculoICMS)
        {
            if (valorBaseCalculoICMS != null)
                switch (nig_cst)
                {
                    case Tabelas.CodSitTribICMS.T10:
                    case Tabelas.CodSitTribICMS.T20:
                    case Tabelas.CodSitTribICMS.T70:
                        Guard.ParaValorValido((decimal)valorBaseCalculoICMS, "O valor da base de cálculo do ICMS não foi informado!");
                        break;
                }

            nig_valorbc = valorBaseCalculoICMS;
        }

        public void SetNig_PercIcms(decimal? percentualICMS)
        {
            if (percentualICMS != null)
                switch (nig_cst)
                {
                    case Tabelas.CodSitTribICMS.T10:
                    case Tabelas.CodSitTribICMS.T20:
                    case Tabelas.CodSitTribICMS.T70:
                        Guard.ParaValorValido((decimal)percentualICMS, "O percentual do ICMS não foi informado!");
                        break;
                }

            nig_percicms = percentualICMS;
        }

        public void SetNig_ValorIcms(decimal? valorICMS)
        {
            if (valorICMS != null)
                switch (nig_cst)
                {
                    case Tabelas.CodSitTribICMS.T10:
                    case Tabelas.CodSitTribICMS.T20:
                    case Tabelas.CodSitTribICMS.T70:
                        Guard.ParaValorValido((decimal)valorICMS, "O valor do ICMS não foi informado!");
                        break;
                }

            nig_valoricms = valorICMS;
        }

        /// <summary>
        /// Unlike SetNig_ModalidadeBC, this uses the substitution codes T10, T30 and T70, and a
        /// non-null value is stored without any Guard check. For those codes only null throws.
        /// </summary>
        public void SetNig_ModalidadeBCST(int? modalidadeBaseCalculoST)
        {
            switch (nig_cst)
            {
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T30:
                case Tabelas.CodSitTribICMS.T70:
                    if (modalidadeBaseCalculoST == null)
                        throw new Exception("A modalidade da base de cálculo da substituição tributária não foi informada!");
                    break;
            }

            nig_modalidadebcst = modalidadeBaseCalculoST;
        }

        public void SetNig_PercMVAST(decimal? percentualMVAST)
        {
            if (percentualMVAST != null)
                switch (nig_cst)
                {
                    case Tabelas.CodSitTribICMS.T10:
                    case Tabelas.CodSitTribICMS.T30:
                    case Tabelas.CodSitTribICMS.T70:
                        Guard.ParaValorValido((decimal)percentualMVAST, "O percentual do MVA da substituição tributária não foi informado!");
                        break;
                }

            nig_percmvast = percentualMVAST;
        }

        /// <summary>
        /// Only T70 triggers the check here, which is narrower than the T10/T30/T70 set used by the
        /// other substitution setters.
        /// </summary>
        public void SetNig_PercReducaoBCST(decimal? percentualReducaoBaseCalculoST)
        {
            if (percentualReducaoBaseCalculoST != null && nig_cst == Tabelas.CodSitTribICMS.T70)
                Guard.ParaValorValido((decimal)percentualReducaoBaseCalculoST, "O percentual de redução da base de cálculo da substituição tributária não foi informado!");

            nig_percreducaobcst = percentualReducaoBaseCalculoST;
        }

        public void SetNig_ValorBCST(decimal? valorBaseCalculoST)
        {
            if (valorBaseCalculoST != null)
                switch (nig_cst)
                {
                    case Tabelas.CodSitTribICMS.T10:
                    case Tabelas.CodSitTribICMS.T30:
                    case Tabelas.CodSitTribICMS.T70:
                        Guard.ParaValorValido((decimal)valorBaseCalculoST, "O valor da base de cálculo da substituição tributária não foi informado!");
                        break;
                }

            nig_valorbcst = valorBaseCalculoST;
        }

        public void SetNig_PercIcmsST(decimal? percentualICMSST)
        {
            if (percentualICMSST != null)
                switch (nig_cst)
                {
                    case Tabelas.CodSitTribICMS.T10:
                    case Tabelas.CodSitTribICMS.T30:
                    case Tabelas.CodSitTribICMS.T70:
                        Guard.ParaValorValido((decimal)percentualICMSST, "O percentual do ICMS Substituição Tributária não foi informado!");
                        break;
                }

            nig_percicmsst = percentualICMSST;
        }

        public void SetNig_ValorIcmsST(decimal? valorICMSST)
        {
            if (valorICMSST != null)
                switch (nig_cst)
                {
                    case Tabelas.CodSitTribICMS.T10:
                    case Tabelas.CodSitTribICMS.T30:
                    case Tabelas.CodSitTribICMS.T70:
                        Guard.ParaValorValido((decimal)valorICMSST, "O valor do ICMS substituição tributária não foi informado!");
                        break;
                }

            nig_valoricmsst = valorICMSST;
        }

        /// <summary>
        /// Only T20 triggers the check here, although SetNig_ModalidadeBC and SetNig_ValorBC also
        /// cover T10 and T70.
        /// </summary>
        public void SetNig_PercReducaoBC(decimal? percentualReducaoBaseCalculoICMS)
        {
            if (percentualReducaoBaseCalculoICMS != null && nig_cst == Tabelas.CodSitTribICMS.T20)
                Guard.ParaValorValido((decimal)percentualReducaoBaseCalculoICMS, "O percentual de redução da base de cálculo do ICMS não foi informado!");

            nig_percreducaobc = percentualReducaoBaseCalculoICMS;
        }

        /// <summary>
        /// The desoneration fields are stored with no validation for any CST. That includes the
        /// motive, which the constructor passes as an int? converted from MotivoDesoneracao.
        /// </summary>
        public void SetNig_ValorIcmsDesonerado(decimal? valorICMSDesonerado)
        {
            nig_valoricmsdesonerado = valorICMSDesonerado;
        }

        public void SetNig_MotivoDesoneracao(int? motivoDesoneracaoICMS)
        {
            nig_motivodesoneracao = motivoDesoneracaoICMS;
        }

        /// <summary>
        /// This setter and the two deferral setters below check their value only when nig_cst is
        /// T51. Under any other CST the value is stored as given.
        /// </summary>
        public void SetNig_ValorIcmsOperacao(decimal? valorICMSOperacao)
        {
            if (valorICMSOperacao != null && nig_cst == Tabelas.CodSitTribICMS.T51)
                Guard.ParaValorValido((decimal)valorICMSOperacao, "O valor do ICMS não foi informado!");

            nig_valoricmsoperacao = valorICMSOperacao;
        }

        public void SetNig_PercIcmsDiferimento(decimal? percentualICMSDiferimento)
        {
            if (percentualICMSDiferimento != null && nig_cst == Tabelas.CodSitTribICMS.T51)
                Guard.ParaValorValido((decimal)percentualICMSDiferimento, "O percentual de diferimento do ICMS não foi informado!");

            nig_percicmsdiferimento = percentualICMSDiferimento;
        }

        public void SetNig_ValorIcmsDiferimento(decimal? valorICMSDiferimento)
        {
            if (valorICMSDiferimento != null && nig_cst == Tabelas.CodSitTribICMS.T51)
                Guard.ParaValorValido((decimal)valorICMSDiferimento, "O valor do ICMS diferido não foi informado!");

            nig_valoricmsdiferimento = valorICMSDiferimento;
        }

        /// <summary>
        /// The retained-substitution values below are stored as given, whatever the CST.
        /// </summary>
        public void SetNig_ValorBCIcmsSTRetido(decimal? valorBaseCalculoICMSSTRetido)
        {
            nig_valorbcicmsstretido = valorBaseCalculoICMSSTRetido;
        }

        public void SetNig_ValorIcmsSTRetido(decimal? valorICMSRetido)
        {
            nig_valoricmsstretido = valorICMSRetido;
        }
        public void SetNig_AliquotaIcmsSTRetido(decimal? aliquotaicmsstretido)
        {
            nig_aliquotaicmsstretido = aliquotaicmsstretido;
        }

        /// <summary>
        /// This setter is private, so after construction this field cannot be changed from outside
        /// the class, unlike the fields with public Set methods.
        /// </summary>
        private void SetNig_ValorIcmsSubstituto(decimal? valorICMSSubstituto)
        {
            nig_valoricmssubstituto = valorICMSSubstituto;
        }
    }
}
