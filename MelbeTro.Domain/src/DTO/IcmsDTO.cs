/*
 * Plain carrier of nig_-prefixed ICMS fields: CST, origin, base modes, bases, rates and values,
 * plus relief, operation, deferral and retained/substitute amounts, and valorfcpst. Only
 * nig_origemmercadoria is non-nullable and reads 0 when unset. The other numeric fields stay null,
 * so a missing value differs from zero.
 */
using MelbeTro.Domain.Entities;
namespace MelbeTro.Domain.DTO
{
    public class IcmsDTO
    {
        public string nig_cst { get; set; }
        public int nig_origemmercadoria { get; set; }
        public int? nig_modalidadebc { get; set; }
        public decimal? nig_valorbc { get; set; }
        public decimal? nig_percicms { get; set; }
        public decimal? nig_valoricms { get; set; }
        public int? nig_modalidadebcst { get; set; }
        public decimal? nig_percmvast { get; set; }
        public decimal? nig_percreducaobcst { get; set; }
        public decimal? nig_valorbcst { get; set; }
        public decimal? nig_percicmsst { get; set; }
        public decimal? nig_valoricmsst { get; set; }
        public decimal? nig_percreducaobc { get; set; }
        public decimal? nig_valoricmsdesonerado { get; set; }
        public int? nig_motivodesoneracao { get; set; }
        public decimal? nig_valoricmsoperacao { get; set; }
        public decimal? nig_percicmsdiferimento { get; set; }
        public decimal? nig_valoricmsdiferimento { get; set; }
        public decimal? nig_valorbcicmsstretido { get; set; }
        public decimal? nig_valoricmsstretido { get; set; }
        public decimal? nig_aliquotaicmsstretido { get; set; }
        public decimal? nig_valoricmssubstituto { get; set; }
        public decimal? valorfcpst { get; set; }

        /// <summary>
        /// Uses the nis_ prefix of CsosnDTO rather than nig_, so name-based mapping pairs it with
        /// that class's field of the same name.
        /// </summary>
        public decimal? nis_aliquotaicmsstretido { get; set; }
    }
}
