/*
 * Holds one MVA row for an NCM and a pair of origin and destination states. It stores the MVA
 * percentage, the ICMS rates, optional adjusted and Simples Nacional values, and two optional
 * formula strings. The public constructor passes every argument through its setter. The NCM id,
 * both state codes and the two main percentages always go through Guard checks. The reduction,
 * adjusted and Simples Nacional values are stored unchecked. The formulas are length-checked only
 * when non-empty. Entity Framework uses the protected constructor.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Unlike the other entities here, this class does not inherit EntidadeSincro.
    /// </summary>
    [DataContract]
    public class MvaOrigemDestino
    {
        /// <summary>
        /// The constructor never sets mva_id, so it stays 0 until assigned through this public
        /// setter.
        /// </summary>
        [DataMember]
        public int mva_id { get; set; }

        [DataMember]
        public long ncm_id { get; private set; }
        [DataMember]
        public string mva_uforigem { get; private set; }
        [DataMember]
        public string mva_ufdestino { get; private set; }
        [DataMember]
        public decimal mva_percmva { get; private set; }
        [DataMember]
        public decimal mva_percaliquotaicms { get; private set; }
        [DataMember]
        public decimal? mva_percaliquotaicmsreducao { get; private set; }
        [DataMember]
        public decimal? mva_ajustado { get; private set; }
        [DataMember]
        public decimal? mva_simplesnacional { get; private set; }
        [DataMember]
        public string mva_formulabc { get; private set; }
        [DataMember]
        public string mva_formulast { get; private set; }
        /// <summary>
        /// No method in this class assigns mva_modalidadebcst, and the constructor leaves it null.
        /// </summary>
        [DataMember]
        public int? mva_modalidadebcst { get; private set; }

        #region Relacionamentos

        /// <summary>
        /// Ncm.MvaOrigensDestinos is the inverse side of this relationship.
        /// </summary>
        public virtual Ncm Ncm { get; set; }

        #endregion

        /// <summary>
        /// Construtor Protegido
        /// </summary>
        protected MvaOrigemDestino()
        {
        }

        public MvaOrigemDestino(
            long ncmIdMVA,
            string ufOrigemMVA,
            string ufDestinoMVA,
            decimal percentualMVA,
            decimal percentualAliquotaIcmsMVA,
            decimal? percentualAliquotaIcmsReducaoMVA,
            decimal? ajustadoMVA,
            decimal? simplesNacionalMVA,
            string formulaBc,
            string formulaSt
            )
        {
            // The NCM id is checked first, then both states, then the required percentages, and
            // the optional values last.
            SetNcm_Id(ncmIdMVA);
            SetMva_UfOrigem(ufOrigemMVA);
            SetMva_UfDestino(ufDestinoMVA);
            SetMva_PercMva(percentualMVA);
            SetMva_PercAliquotaIcms(percentualAliquotaIcmsMVA);
            SetMva_PercAliquotaReducao(percentualAliquotaIcmsReducaoMVA);
            SetMva_Ajustado(ajustadoMVA);
            SetMva_SimplesNacional(simplesNacionalMVA);
            SetMva_FormulaBc(formulaBc);
            SetMva_FormulaSt(formulaSt);
        }

        public void SetNcm_Id(long ncmIdMVA)
        {
            Guard.ParaIdValido(ncmIdMVA, "O código do NCM não foi informado!");
            this.ncm_id = ncmIdMVA;
        }

        public void SetMva_UfOrigem(string ufOrigemMVA)
        {
            Guard.ParaNullOuEmBranco(ufOrigemMVA, "A UF de origem não foi informada!");
            // Each state code must pass a non-blank check and then a length check with both bounds
            // set to 2; the destination setter follows the same steps.
            Guard.ValidarTamanhoString(ufOrigemMVA, 2, 2, "O estado informado é inválido");
            this.mva_uforigem = ufOrigemMVA;
        }

        public void SetMva_UfDestino(string ufDestinoMVA)
        {
            Guard.ParaNullOuEmBranco(ufDestinoMVA, "A UF de destino não foi informada");
            Guard.ValidarTamanhoString(ufDestinoMVA, 2, 2, "O estado informado é inválido");
            this.mva_ufdestino = ufDestinoMVA;
        }

        public void SetMva_PercMva(decimal percentualMVA)
        {
            Guard.ParaValorValido(percentualMVA, "O percentual do MVA não foi informado!");
            this.mva_percmva = percentualMVA;
        }

        public void SetMva_PercAliquotaIcms(decimal percentualAliquotaIcmsMVA)
        {
            // The ICMS rate gets the same ParaValorValido check as the MVA percentage, while the
            // reduction rate below is left unchecked.
            Guard.ParaValorValido(percentualAliquotaIcmsMVA, "O percentual do ICMS para calculo da substituição tributária não foi informado!");
            this.mva_percaliquotaicms = percentualAliquotaIcmsMVA;
        }

        public void SetMva_PercAliquotaReducao(decimal? percentualAliquotaIcmsReducaoMVA)
        {
            this.mva_percaliquotaicmsreducao = percentualAliquotaIcmsReducaoMVA;
        }

        public void SetMva_Ajustado(decimal? ajustadoMVA)
        {
            this.mva_ajustado = ajustadoMVA;
        }

        public void SetMva_SimplesNacional(decimal? simplesNacionalMVA)
        {
            this.mva_simplesnacional = simplesNacionalMVA;
        }

        /// <summary>
        /// Coloca a formula da base de calculo
        /// </summary>
        /// <param name="formulaBc"></param>
        public void SetMva_FormulaBc(string formulaBc)
        {
            // A null or empty formula skips the 200-character check and is stored as given; only
            // non-empty text goes to the three-argument ValidarTamanhoString overload.
            if (!string.IsNullOrEmpty(formulaBc))
            {
                // Verificar se possui 200 caracteres
                MelbeTro.Helpers.Guard.ValidarTamanhoString("formula da base de calculo", formulaBc, 200);
            }            
            
            this.mva_formulabc = formulaBc;
        }

        public void SetMva_FormulaSt(string formulaSt)
        {
            // This uses the same rule as SetMva_FormulaBc, with the substituição tributária label
            // passed to the length check.
            if (!string.IsNullOrEmpty(formulaSt))
            {
                // Verificar se possui 200 caracteres
                MelbeTro.Helpers.Guard.ValidarTamanhoString("formula da substituição tributária", formulaSt, 200);
            }            
            
            this.mva_formulast = formulaSt;
        }
    }
}
