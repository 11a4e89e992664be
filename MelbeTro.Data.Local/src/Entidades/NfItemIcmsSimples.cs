/*
 * Stores the ICMS values of one invoice item under its nis_csosn code in the NfItemIcmsSimples
 * table, linked by NotaFiscalItemId. A short constructor covers cases that need only the origin
 * and nis_csosn, and a full constructor fills every value. SQLite assigns Id on insert in both
 * cases.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NfItemIcmsSimples")]
    public class NfItemIcmsSimples
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? NotaFiscalItemId { get; set; }
        public string nis_csosn { get; set; }
        public int? nis_modalidadebc { get; set; }
        public int? nis_modalidadebcst { get; set; }
        /// <summary>
        /// nis_origemmercadoria is the only non-nullable value, so even a partly filled row stores
        /// an origin int, which is 0 when unset.
        /// </summary>
        public int nis_origemmercadoria { get; set; }
        public decimal? nis_perccreditosn { get; set; }
        public decimal? nis_percicms { get; set; }
        public decimal? nis_percreducaobcicms { get; set; }
        public decimal? nis_valorbcicms { get; set; }
        public decimal? nis_valorbcstretido { get; set; }
        public decimal? nis_valorcreditoicmssn { get; set; }
        public decimal? nis_valoricms { get; set; }
        public decimal? nis_valoricmsstretido { get; set; }
        public decimal? nis_percmvast { get; set; }
        public decimal? nis_percreducaobcst { get; set; }
        public decimal? nis_valorbcst { get; set; }
        public decimal? nis_percicmsst { get; set; }
        public decimal? nis_valoricmsst { get; set; }

        /// <summary>
        /// sqlite-net needs this constructor to build objects when it reads rows.
        /// </summary>
        public NfItemIcmsSimples()
        {
        }

        /// <summary>
        /// Sets only the item link, the origin and nis_csosn; every decimal and modality field
        /// stays null, so a saved row has NULL in those columns.
        /// </summary>
        public NfItemIcmsSimples(int? NotaFiscalItemId, int nis_origemmercadoria, string nis_csosn)
        {
            this.NotaFiscalItemId = NotaFiscalItemId;
            this.nis_origemmercadoria = nis_origemmercadoria;
            this.nis_csosn = nis_csosn;
        }

        /// <summary>
        /// The arguments follow a different order from the properties: the credit pair first, then
        /// the st group, then the retained pair, and last the base and icms values of the item.
        /// Many neighbouring arguments are decimal?, so a swapped argument compiles without any
        /// warning.
        /// </summary>
        public NfItemIcmsSimples(int? NotaFiscalItemId, int nis_origemmercadoria, string nis_csosn, decimal? nis_perccreditosn, decimal? nis_valorcreditoicmssn, int? nis_modalidadebcst, decimal? nis_percmvast, decimal? nis_percreducaobcst, decimal? nis_valorbcst, decimal? nis_percicmsst, decimal? nis_valoricmsst, decimal? nis_valoricmsstretido, decimal? nis_valorbcstretido, int? nis_modalidadebc, decimal? nis_valorbcicms, decimal? nis_percreducaobcicms, decimal? nis_percicms, decimal? nis_valoricms)
        {
            this.NotaFiscalItemId = NotaFiscalItemId;
            this.nis_origemmercadoria = nis_origemmercadoria;
            this.nis_csosn = nis_csosn;
            this.nis_perccreditosn = nis_perccreditosn;
            this.nis_valorcreditoicmssn = nis_valorcreditoicmssn;
            this.nis_modalidadebcst = nis_modalidadebcst;
            this.nis_percmvast = nis_percmvast;
            this.nis_percreducaobcst = nis_percreducaobcst;
            this.nis_valorbcst = nis_valorbcst;
            this.nis_percicmsst = nis_percicmsst;
            this.nis_valoricmsst = nis_valoricmsst;
            this.nis_valoricmsstretido = nis_valoricmsstretido;
            this.nis_valorbcstretido = nis_valorbcstretido;
            this.nis_modalidadebc = nis_modalidadebc;
            this.nis_valorbcicms = nis_valorbcicms;
            this.nis_percreducaobcicms = nis_percreducaobcicms;
            this.nis_percicms = nis_percicms;
            this.nis_valoricms = nis_valoricms;
        }
    }
}
