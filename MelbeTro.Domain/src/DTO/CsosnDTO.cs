/*
 * Plain carrier of nis_-prefixed tax fields for a CSOSN item: origin, CSOSN code, calculation-base
 * modes, rates and values, including retained and substitute amounts, plus valorfcpst. Only
 * nis_origemmercadoria is a non-nullable int, so it reads 0 when unset. Every other numeric field
 * is nullable, which lets callers tell a missing value from an explicit zero.
 */
using MelbeTro.Domain.Entities;
namespace MelbeTro.Domain.DTO
{
    public class CsosnDTO
    {
        public int nis_origemmercadoria { get; set; }
        public string nis_csosn { get; set; }
        public int? nis_modalidadebcst { get; set; }
        public decimal? nis_perccreditosn { get; set; }
        public decimal? nis_valorcreditoicmssn { get; set; }
        public decimal? nis_percmvast { get; set; }
        public decimal? nis_percreducaobcst { get; set; }
        public decimal? nis_valorbcst { get; set; }
        public decimal? nis_percicmsst { get; set; }
        public decimal? nis_valoricmsst { get; set; }
        public decimal? nis_valoricmsstretido { get; set; }
        public decimal? nis_valorbcstretido { get; set; }
        public int? nis_modalidadebc { get; set; }
        public decimal? nis_valorbcicms { get; set; }
        public decimal? nis_percreducaobcicms { get; set; }
        public decimal? nis_percicms { get; set; }
        public decimal? nis_valoricms { get; set; }
        public decimal? nis_aliquotaicmsstretido { get; set; }
        public decimal? nis_valoricmssubstituto { get; set; }
        public decimal? valorfcpst { get; set; }
    }
}
