/*
 * Holds the ICMS values of an invoice item for the sharing (partilha) calculation, together with
 * the destination UF, and checks each one as it is assigned. The public constructor runs the
 * setters in order, calling SetNfp_Cst before the rest because each value setter switches on
 * nfp_cst to choose which checks apply. Unlike NfItemIcms, every numeric field is non-nullable. A
 * field that the CST does not need is therefore passed as some number, such as zero, and stored
 * without a check. The own-operation base percentage and the UF are checked for every CST.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NfItemIcmsPartilha
    {
        [DataMember]
        public long nfi_id { get; set; }

        [DataMember]
        public int nfp_origemmercadoria { get; private set; }

        [DataMember]
        public string nfp_cst { get; private set; }

        [DataMember]
        public int nfp_modalidadebc { get; private set; }

        [DataMember]
        public decimal nfp_valorbc { get; private set; }

        [DataMember]
        public decimal nfp_percreducaobc { get; private set; }

        [DataMember]
        public decimal nfp_percicms { get; private set; }

        [DataMember]
        public decimal nfp_valoricms { get; private set; }

        [DataMember]
        public int nfp_modalidadebcst { get; private set; }

        [DataMember]
        public decimal nfp_percmvast { get; private set; }

        [DataMember]
        public decimal nfp_percreducaobcst { get; private set; }

        [DataMember]
        public decimal nfp_valorbcst { get; private set; }

        [DataMember]
        public decimal nfp_percicmsst { get; private set; }

        [DataMember]
        public decimal nfp_valoricmsst { get; private set; }

        [DataMember]
        public decimal nfp_percbccoperacaopropria { get; private set; }

        [DataMember]
        public string nfp_uficmsst { get; private set; }

        /// <summary>
        /// Creates an instance with default values and runs no checks. Because it is protected,
        /// only this class or a derived one can call it.
        /// </summary>
        protected NfItemIcmsPartilha() { }

        /// <summary>
        /// idNotaFiscalItem is an int here while nfi_id is a long, so the value widens on
        /// assignment. Enum arguments are cast to int before their setters run range checks on
        /// them.
        /// </summary>
        public NfItemIcmsPartilha(int idNotaFiscalItem, OrigemMercadoria origemMercadoria, string cst, ModalidadeBaseCalculo modalidadeBC, decimal valorBC,
            decimal percentualReducaoBC, decimal percentualIcms, decimal valorIcms, ModalidadeBaseCalculoST modalidadeBCST, decimal percentualMva,
            decimal percentualReducaoBCST, decimal valorBCST, decimal percentualIcmsST, decimal valorIcmsST, decimal percentualCoperacao,
            string ufIcmsST)
        {
            SetNfi_Id(idNotaFiscalItem);
            SetNfp_OrigemMercadoria((int)origemMercadoria);
            SetNfp_Cst(cst);
            SetNfp_ModalidadeBc((int)modalidadeBC);
            SetNfp_ValorBc(valorBC);
            SetNfp_PercReducaoBc(percentualReducaoBC);
            SetNfp_PercIcms(percentualIcms);
            SetNfp_ValorIcms(valorIcms);
            SetNfp_ModalidadeBcSt((int)modalidadeBCST);
            SetNfp_PercMvaST(percentualMva);
            SetNfp_PercReducaoBcST(percentualReducaoBCST);
            SetNfp_ValorBcST(valorBCST);
            SetNfp_PercIcmsST(percentualIcmsST);
            SetNfp_ValorIcmsST(valorIcmsST);
            SetNfp_PercBcCoperacaoPropria(percentualCoperacao);
            SetNfp_UfIcmsST(ufIcmsST);
        }

        /// <summary>
        /// Guard.ParaIdValido runs before the int id is stored in the long nfi_id. Assigning nfi_id
        /// through its public setter skips this check.
        /// </summary>
        public void SetNfi_Id(int idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O número do item da nota fiscal não foi informado!");
            nfi_id = idNotaFiscalItem;
        }

        public void SetNfp_OrigemMercadoria(int origemMercadoria)
        {
            nfp_origemmercadoria = origemMercadoria;
        }

        /// <summary>
        /// Only null or blank input is rejected here. No length check is made, unlike
        /// NfItemIcms.SetNig_CST.
        /// </summary>
        public void SetNfp_Cst(string cst)
        {
            Guard.ParaNullOuEmBranco(cst, "O CST da produto não foi informado!");

            nfp_cst = cst;
        }

        /// <summary>
        /// For T00, T10, T20 and T70 the code must pass Guard.ParaIdValido and also
        /// ValidarValoresEntre with bounds 0 and 3; other CSTs store any number. For example, with
        /// nfp_cst at T00 a modality of 4 lies outside 0 to 3 and throws, while with T30 it is
        /// stored.
        /// </summary>
        public void SetNfp_ModalidadeBc(int modalidadeBC)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T00:
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T20:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaIdValido(modalidadeBC, "A modalidade da base de cálculo do ICMS não foi informada!");
                    Guard.ValidarValoresEntre(modalidadeBC, 0, 3, "A modalidade da base de cálculo do ICMS é inválida!");
                    break;
            }
            nfp_modalidadebc = modalidadeBC;
        }

        /// <summary>
        /// Uses the same CST set as the modality check (T00, T10, T20, T70), with
        /// Guard.ParaValorValido deciding which amounts are accepted.
        /// </summary>
        public void SetNfp_ValorBc(decimal valorBC)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T00:
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T20:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaValorValido(valorBC, "O valor da base de cálculo não foi informado!");
                    break;
            }

            nfp_valorbc = valorBC;
        }

        /// <summary>
        /// The reduction percentage is checked only for T20 and T70, a subset of the codes the base
        /// value and rate setters check.
        /// </summary>
        public void SetNfp_PercReducaoBc(decimal percentualReducaoBC)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T20:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaValorValido(percentualReducaoBC, "O percentual da redução da base de cálculo do ICMS não foi informado!");
                    break;
            }

            nfp_percreducaobc = percentualReducaoBC;
        }

        public void SetNfp_PercIcms(decimal percentualIcms)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T00:
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T20:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaValorValido(percentualIcms, "O percentual do ICMS não foi informado!");
                    break;
            }

            nfp_percicms = percentualIcms;
        }

        public void SetNfp_ValorIcms(decimal valorIcms)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T00:
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T20:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaValorValido(valorIcms, "O valor do ICMS não foi informado!");
                    break;
            }

            nfp_valoricms = valorIcms;
        }

        /// <summary>
        /// For T10 and T70 the substitution modality goes through ParaIdValido and a 0 to 5 range
        /// check. T30 is not in this list, though it is in the ST percentage and value checks
        /// below.
        /// </summary>
        public void SetNfp_ModalidadeBcSt(int modalidadeBCST)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaIdValido(modalidadeBCST, "A modalidade da base de cálculo do ICMS substituição tributária não foi informada!");
                    Guard.ValidarValoresEntre(modalidadeBCST, 0, 5, "A modalidade da base de cálculo do ICMS substituição tributária é inválida!");
                    break;
            }
            nfp_modalidadebcst = modalidadeBCST;
        }

        public void SetNfp_PercMvaST(decimal percentualMva)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaValorValido(percentualMva, "O percentual do MVA não foi informado!");
                    break;
            }

            nfp_percmvast = percentualMva;
        }

        /// <summary>
        /// Only T70 checks the ST base reduction.
        /// </summary>
        public void SetNfp_PercReducaoBcST(decimal percentualReducaoBCST)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaValorValido(percentualReducaoBCST, "O percentual de redução da base de cálculo da substituição tributária não foi informado!");
                    break;
            }

            nfp_percreducaobcst = percentualReducaoBCST;
        }

        public void SetNfp_ValorBcST(decimal valorBCST)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaValorValido(valorBCST, "O valor da base de cálculo da substituição tributária não foi informada!");
                    break;
            }

            nfp_valorbcst = valorBCST;
        }

        /// <summary>
        /// The ST percentage and value setters add T30 to T10 and T70. A T30 item therefore needs
        /// these two amounts accepted, even though its ST modality, MVA and ST base go unchecked.
        /// </summary>
        public void SetNfp_PercIcmsST(decimal percentualIcmsST)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T30:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaValorValido(percentualIcmsST, "O percentual de ICMS substituição tributária não foi informado!");
                    break;
            }

            nfp_percicmsst = percentualIcmsST;
        }

        public void SetNfp_ValorIcmsST(decimal valorIcmsST)
        {
            switch (nfp_cst)
            {
                case Tabelas.CodSitTribICMS.T10:
                case Tabelas.CodSitTribICMS.T30:
                case Tabelas.CodSitTribICMS.T70:
                    Guard.ParaValorValido(valorIcmsST, "O valor do ICMS substituição tributária não foi informado!");
                    break;
            }

            nfp_valoricmsst = valorIcmsST;
        }

        /// <summary>
        /// Checked for every CST, so even a code that needs no other ICMS field must supply a value
        /// that ParaValorValido accepts.
        /// </summary>
        public void SetNfp_PercBcCoperacaoPropria(decimal percentualCoperacao)
        {
            Guard.ParaValorValido(percentualCoperacao, "O percentual da base de cálculo da coperação própria não foi informado!");
            nfp_percbccoperacaopropria = percentualCoperacao;
        }

        /// <summary>
        /// Checked for every CST: a null or blank UF throws before anything is stored.
        /// </summary>
        public void SetNfp_UfIcmsST(string ufIcmsST)
        {
            Guard.ParaNullOuEmBranco(ufIcmsST, "A UF destino para cálculo da partilha não foi informada!");
            nfp_uficmsst = ufIcmsST;
        }

    }
}
