/*
 * Holds the Simples Nacional ICMS data of one invoice item as a serializable entity whose values
 * change only through setter methods. The public constructor runs every setter once and stores the
 * CSOSN before any value whose checks depend on it. The credit fields are checked only for CSOSN
 * "101" and the ST fields only for "201" or "202"; null values skip every check. Because each
 * setter reads nis_csosn when it is called, calling SetNis_Csosn later does not recheck values
 * already stored. The NotaFiscalItem navigation property is left for the caller to set.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Only members marked DataMember take part in the data contract, so the NotaFiscalItem
    /// navigation property below is not serialized.
    /// </summary>
    [DataContractAttribute]
    public class NfItemIcmsSimples
    {
        /// <summary>
        /// Item key; its public setter bypasses the id check made in SetNfi_Id, which the
        /// constructor uses.
        /// </summary>
        [DataMemberAttribute]
        public long nfi_id { get; set; }
        [DataMemberAttribute]
        public int nis_origemmercadoria { get; private set; }
        /// <summary>
        /// Drives the conditional checks in the credit and ST setters; it is written only through
        /// SetNis_Csosn, which passes it to Guard.ParaNullOuEmBranco first.
        /// </summary>
        [DataMemberAttribute]
        public string nis_csosn { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_perccreditosn { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_valorcreditoicmssn { get; private set; }
        [DataMemberAttribute]
        public int? nis_modalidadebcst { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_percmvast { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_percreducaobcst { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_valorbcst { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_percicmsst { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_valoricmsst { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_valoricmsstretido { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_valorbcstretido { get; private set; }
        /// <summary>
        /// Nullable in storage, but the public constructor always fills it from a non-nullable
        /// enum, so it is null only after the protected constructor or an explicit
        /// SetNis_ModalidadeBC(null).
        /// </summary>
        [DataMemberAttribute]
        public int? nis_modalidadebc { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_valorbcicms { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_percreducaobcicms { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_percicms { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_valoricms { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_aliquotaicmsstretido { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_valoricmssubstituto { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_percadremicms { get; private set; }
        [DataMemberAttribute]
        public decimal? nis_valoradremicms { get; private set; }

        /// <summary>
        /// Neither constructor assigns it, so it stays null until the caller or loading code sets
        /// it.
        /// </summary>
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        /// <summary>
        /// Creates an instance with every field at its default and no check run; because it is
        /// protected, outside code has to use the public constructor.
        /// </summary>
        protected NfItemIcmsSimples() { }

        public NfItemIcmsSimples(long idNotaFiscalItem, OrigemMercadoria origemMercadoria, string csosn,
            decimal? percentualCredito, decimal? valorCreditoIcms, ModalidadeBaseCalculoST? modalidadeBaseCalculoST,
            decimal? percentualMva, decimal? percentualReducaoBaseCalculoST, decimal? valorBaseCalculoST, decimal? percentualIcmsST,
            decimal? valorIcmsST, decimal? valorIcmsSTRetido, decimal? valorBaseCalculoSTRetido,
            ModalidadeBaseCalculo modalidadeBaseCalculo, decimal? valorBaseCalculoIcms,
            decimal? percentualReducaoBaseCalculoIcms, decimal? percentualIcms, decimal? valorIcms, decimal? aliquotaIcmsSTRetido,
            decimal? valorIcmsSubstituto)
        {
            SetNfi_Id(idNotaFiscalItem);
            // The enum is stored as its underlying int with no range check.
            SetNis_OrigemMercadoria((int)origemMercadoria);
            // Order matters: the credit and ST setters below read nis_csosn, so if this call moved
            // after them they would see null and skip their checks.
            SetNis_Csosn(csosn);
            SetNis_PercCreditoSN(percentualCredito);
            SetNis_ValorCreditoIcmsSN(valorCreditoIcms);
            // A null modality stays null; otherwise the enum's int value is stored, and
            // SetNis_ModalidadeBCST range-checks it when the CSOSN is 201 or 202.
            SetNis_ModalidadeBCST(modalidadeBaseCalculoST == null ? null : (int?)modalidadeBaseCalculoST);
            SetNis_PercMvaST(percentualMva);
            SetNis_PercReducaoBCST(percentualReducaoBaseCalculoST);
            SetNis_ValorBCST(valorBaseCalculoST);
            SetNis_PercIcmsST(percentualIcmsST);
            SetNis_ValorIcmsST(valorIcmsST);
            SetNis_ValorIcmsSTRetido(valorIcmsSTRetido);
            SetNis_ValorBCSTRetido(valorBaseCalculoSTRetido);
            SetNis_ModalidadeBC((int)modalidadeBaseCalculo);
            SetNis_ValorBCIcms(valorBaseCalculoIcms);
            SetNis_PercReducaoBCIcms(percentualReducaoBaseCalculoIcms);
            SetNis_PercIcms(percentualIcms);
            SetNis_ValorIcms(valorIcms);
            SetNis_AliquotaIcmsSTRetido(aliquotaIcmsSTRetido);
            // This setter is private, unlike the others, so the constructor is the only way to
            // fill this value.
            SetNis_ValorIcmsSubstituto(valorIcmsSubstituto);
        }

        public void SetNfi_Id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código do item da nota fiscal não foi informado!");
            nfi_id = idNotaFiscalItem;
        }

        public void SetNis_OrigemMercadoria(int origemMercadoria)
        {
            nis_origemmercadoria = origemMercadoria;
        }

        public void SetNis_Csosn(string csosn)
        {
            Guard.ParaNullOuEmBranco(csosn, "O CSOSN não foi informado!");
            nis_csosn = csosn;
        }

        public void SetNis_PercCreditoSN(decimal? percentualCredito)
        {
            // Only a non-null percentage under CSOSN "101" is checked, after a round trip through
            // its string form back to decimal. Any other CSOSN, or null, is stored unchecked; for
            // example, 0 under CSOSN "102" is kept as given.
            if (percentualCredito.HasValue && nis_csosn == "101")
                Guard.ParaValorValido(decimal.Parse(percentualCredito.ToString()), "O percentual do crédito não foi informado!");

            nis_perccreditosn = percentualCredito;
        }

        public void SetNis_ValorCreditoIcmsSN(decimal? valorCreditoIcms)
        {
            // Same rule as the credit percentage: checked only when non-null and the CSOSN is
            // "101".
            if (valorCreditoIcms.HasValue && nis_csosn == "101")
                Guard.ParaValorValido(decimal.Parse(valorCreditoIcms.ToString()), "O valor do crédito de ICMS não foi informado!");

            nis_valorcreditoicmssn = valorCreditoIcms;
        }

        public void SetNis_ModalidadeBCST(int? modalidadeBaseCalculoST)
        {
            // Null is stored without checks, whatever the CSOSN.
            if (modalidadeBaseCalculoST.HasValue)
            {
                if (nis_csosn == "201" || nis_csosn == "202")
                {
                    // For CSOSN 201 or 202 the modality passes two checks: ParaValorNegativo
                    // first, then ValidarValoresEntre with bounds 0 and 5. For example, modality 3
                    // under CSOSN 201 goes through both checks, while modality 9 under CSOSN 101
                    // is stored unchecked.
                    Guard.ParaValorNegativo(int.Parse(modalidadeBaseCalculoST.ToString()), "A modalidade da base de cálculo da substituição tributária não foi informada!");
                    Guard.ValidarValoresEntre(int.Parse(modalidadeBaseCalculoST.ToString()), 0, 5, "A modalidade da base de cálculo da substituição tributária é inválida!");
                }
            }
            nis_modalidadebcst = modalidadeBaseCalculoST;
        }

        public void SetNis_PercMvaST(decimal? percentualMva)
        {
            if (percentualMva.HasValue)
            {
                // Only CSOSN 201 and 202 check the MVA. This check uses ParaValorValido, whereas
                // the ST base, rate and value setters below use ParaValorNegativo.
                if (nis_csosn == "201" || nis_csosn == "202")
                    Guard.ParaValorValido(decimal.Parse(percentualMva.ToString()), "O percentual do MVA não foi informado!");
            }
            nis_percmvast = percentualMva;
        }

        /// <summary>
        ///     Ao campo Percentual de redução da base de cálculo da operação própria do substituto aplica-se a mesma lógica da
        ///     informação no campo pRedBC do RICMS do estado do emitente
        /// </summary>
        public void SetNis_PercReducaoBCST(decimal? percentualReducaoBaseCalculoST)
        {
            // Stored without checks for every CSOSN.
            nis_percreducaobcst = percentualReducaoBaseCalculoST;
        }

        public void SetNis_ValorBCST(decimal? valorBaseCalculoST)
        {
            if (valorBaseCalculoST.HasValue)
            {
                // Same CSOSN 201/202 condition as the MVA, checked with ParaValorNegativo.
                if (nis_csosn == "201" || nis_csosn == "202")
                    Guard.ParaValorNegativo(decimal.Parse(valorBaseCalculoST.ToString()), "O valor da base de cálculo da substituição tributária não foi informado!");
            }
            nis_valorbcst = valorBaseCalculoST;
        }

        public void SetNis_PercIcmsST(decimal? percentualIcmsST)
        {
            if (percentualIcmsST.HasValue)
            {
                // Checked only for a non-null rate under CSOSN 201 or 202.
                if (nis_csosn == "201" || nis_csosn == "202")
                    Guard.ParaValorNegativo(decimal.Parse(percentualIcmsST.ToString()), "O percentual de ICMS substituição tributária não foi informado!");
            }
            nis_percicmsst = percentualIcmsST;
        }

        public void SetNis_ValorIcmsST(decimal? valorIcmsST)
        {
            if (valorIcmsST.HasValue)
            {
                // Checked only for a non-null value under CSOSN 201 or 202.
                if (nis_csosn == "201" || nis_csosn == "202")
                    Guard.ParaValorNegativo(decimal.Parse(valorIcmsST.ToString()), "O valor do ICMS substituição tributária não foi informado!");
            }
            nis_valoricmsst = valorIcmsST;
        }

        /// <summary>
        ///     Valor do ICMS ST retido das operações anteriores
        /// </summary>
        public void SetNis_ValorIcmsSTRetido(decimal? valorIcmsSTRetido)
        {
            // No checks: retained ST values are stored as given, including null.
            nis_valoricmsstretido = valorIcmsSTRetido;
        }

        /// <summary>
        ///     Valor da base de cálculo do ICMS ST retido das operações anteriores
        /// </summary>
        public void SetNis_ValorBCSTRetido(decimal? valorBaseCalculoSTRetido)
        {
            nis_valorbcstretido = valorBaseCalculoSTRetido;
        }

        public void SetNis_ModalidadeBC(int? modalidadeBaseCalculo)
        {
            // Accepts any int or null, with no range check, unlike the ST modality.
            nis_modalidadebc = modalidadeBaseCalculo;
        }

        public void SetNis_ValorBCIcms(decimal? valorBaseCalculoIcms)
        {
            // The own-operation ICMS base, reduction, rate and value setters store their input
            // with no CSOSN-dependent checks.
            nis_valorbcicms = valorBaseCalculoIcms;
        }
        public void SetNis_PercReducaoBCIcms(decimal? percentualReducaoBaseCalculoIcms)
        {
            nis_percreducaobcicms = percentualReducaoBaseCalculoIcms;
        }

        public void SetNis_PercIcms(decimal? percentualIcms)
        {
            nis_percicms = percentualIcms;
        }

        public void SetNis_ValorIcms(decimal? valorIcms)
        {
            nis_valoricms = valorIcms;
        }

        public void SetNis_AliquotaIcmsSTRetido(decimal? aliquotaIcmsSTRetido)
        {
            // Stored as given, including null.
            nis_aliquotaicmsstretido = aliquotaIcmsSTRetido;
        }

        /// <summary>
        ///     Valor do ICMS próprio do substituto cobrado em operação anterior
        /// </summary>
        private void SetNis_ValorIcmsSubstituto(decimal? valorIcmsSubstituto)
        {
            nis_valoricmssubstituto = valorIcmsSubstituto;
        }
    }
}
