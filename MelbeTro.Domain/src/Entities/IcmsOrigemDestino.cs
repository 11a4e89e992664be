/*
 * Holds the ICMS rates one tax rule applies to a single origin-to-destination state pair. The
 * constructor sends each argument through its public setter, so creation and later edits share the
 * same checks. The rule id must pass the id guard, and both states are required, must be exactly
 * two characters and are stored upper-case. The three percentages reject negatives. CST, CSOSN and
 * the note are stored without any check.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Alíquotas de ICMS de uma tributação para um par de UFs (origem, destino).
    /// </summary>
    [DataContract]
    public class IcmsOrigemDestino : EntidadeSincro
    {
        [DataMember]
        public long iod_id { get; set; }
        /// <summary>
        /// icm_id sits beside the TributacaoIcms navigation; this class does not keep the two in
        /// step.
        /// </summary>
        [DataMember]
        public long icm_id { get; private set; }
        [DataMember]
        public string cst_id { get; private set; }
        [DataMember]
        public string cso_id { get; private set; }
        [DataMember]
        public string iod_uforigem { get; private set; }
        [DataMember]
        public string iod_ufdestino { get; private set; }
        [DataMember]
        public decimal iod_percicms { get; private set; }
        [DataMember]
        public decimal iod_percicmsreducaobc { get; private set; }
        [DataMember]
        public decimal iod_percdiferimentoicms { get; private set; }
        [DataMember]
        public string iod_observacao { get; private set; }

        public virtual TributacaoIcms TributacaoIcms { get; set; }

        // construtor do EF
        protected IcmsOrigemDestino()
        {
        }

        public IcmsOrigemDestino(long idTributacaoIcms, string cst, string csosn, string ufOrigem, string ufDestino, decimal percentualIcms,
            decimal percentualReducaoBc, decimal percentualDiferimento, string observacao)
        {
            SetIcm_id(idTributacaoIcms);
            SetCst_id(cst);
            SetCso_id(csosn);
            SetIdo_ufOrigem(ufOrigem);
            SetIdo_ufDestino(ufDestino);
            SetIod_percIcms(percentualIcms);
            SetIod_percicmsreducaobc(percentualReducaoBc);
            SetIod_percdiferimentoicms(percentualDiferimento);
            SetIod_observacao(observacao);
        }

        public void SetIcm_id(long idTributacaoIcms)
        {
            Guard.ParaIdValido(idTributacaoIcms, "A tributação do ICMS não foi informada!");
            icm_id = idTributacaoIcms;
        }

        /// <summary>
        /// Nothing is checked here, so either code, or both, may be null or empty.
        /// </summary>
        public void SetCst_id(string cst)
        {
            cst_id = cst;
        }

        public void SetCso_id(string csosn)
        {
            cso_id = csosn;
        }

        public void SetIdo_ufOrigem(string uf)
        {
            Guard.ParaNullOuEmBranco(uf, "A UF de origem não foi informada!");
            // The value is upper-cased after the checks, so "sp" is stored as "SP" and origin and
            // destination always compare in the same case.
            Guard.ValidarTamanhoString(uf, 2, 2, "A UF de origem deve ter 2 caracteres!");
            iod_uforigem = uf.ToUpper();
        }

        public void SetIdo_ufDestino(string uf)
        {
            Guard.ParaNullOuEmBranco(uf, "A UF de destino não foi informada!");
            Guard.ValidarTamanhoString(uf, 2, 2, "A UF de destino deve ter 2 caracteres!");
            iod_ufdestino = uf.ToUpper();
        }

        /// <summary>
        /// Only a negative value is rejected; zero is accepted as a rate, and no upper limit is
        /// enforced here.
        /// </summary>
        public void SetIod_percIcms(decimal percentual)
        {
            Guard.ParaValorNegativo(percentual, "O percentual de ICMS não pode ser negativo!");
            iod_percicms = percentual;
        }

        /// <summary>
        /// The reduction and deferral percentages follow the same rule as the ICMS rate: the guard
        /// runs before the field is written, zero passes, and there is no upper limit.
        /// </summary>
        public void SetIod_percicmsreducaobc(decimal percentual)
        {
            Guard.ParaValorNegativo(percentual, "O percentual de redução da base de cálculo não pode ser negativo!");
            iod_percicmsreducaobc = percentual;
        }

        public void SetIod_percdiferimentoicms(decimal percentual)
        {
            Guard.ParaValorNegativo(percentual, "O percentual de diferimento do ICMS não pode ser negativo!");
            iod_percdiferimentoicms = percentual;
        }

        public void SetIod_observacao(string observacao)
        {
            iod_observacao = observacao;
        }
    }
}
