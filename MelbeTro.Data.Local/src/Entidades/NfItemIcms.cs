/*
 * Stores the ICMS values of one invoice item in the NfItemIcms table, linked by NotaFiscalItemId.
 * Each row holds nig_cst and the origin, the base and icms values with their modality, the st
 * group, and the desonerado, diferimento and stretido figures. Rows are built through the
 * constructor that takes 21 arguments, and SQLite assigns Id on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NfItemIcms")]
    public class NfItemIcms
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? NotaFiscalItemId { get; set; }
        public string nig_cst { get; set; }
        public int? nig_modalidadebc { get; set; }
        /// <summary>
        /// nig_origemmercadoria is the only non-nullable value, so every row carries an origin int,
        /// which is 0 when unset.
        /// </summary>
        public int nig_origemmercadoria { get; set; }
        public decimal? nig_percicms { get; set; }
        public decimal? nig_percreducaobc { get; set; }
        public decimal? nig_valorbc { get; set; }
        public decimal? nig_valoricms { get; set; }
        public int? nig_modalidadebcst { get; set; }
        public decimal? nig_percmvast { get; set; }
        public decimal? nig_percreducaobcst { get; set; }
        public decimal? nig_valorbcst { get; set; }
        public decimal? nig_percicmsst { get; set; }
        public decimal? nig_valoricmsst { get; set; }
        public decimal? nig_valoricmsdesonerado { get; set; }
        /// <summary>
        /// nig_motivodesoneracao is a decimal? column like the amounts around it, so an int the
        /// caller holds must be converted before it is assigned.
        /// </summary>
        public decimal? nig_motivodesoneracao { get; set; }
        public decimal? nig_valoricmsoperacao { get; set; }
        public decimal? nig_percicmsdiferimento { get; set; }
        public decimal? nig_valoricmsdiferimento { get; set; }
        public decimal? nig_valorbcicmsstretido { get; set; }
        public decimal? nig_valoricmsstretido { get; set; }

        /// <summary>
        /// sqlite-net needs this constructor to build objects when it reads rows.
        /// </summary>
        public NfItemIcms()
        {
        }

        /// <summary>
        /// The argument order differs from the property order: nig_percreducaobc comes after the st
        /// group, following nig_valoricmsst, not next to nig_valorbc. Many neighbouring arguments
        /// share the decimal? type, so a value passed in the wrong slot still compiles; named
        /// arguments make such calls clearer.
        /// </summary>
        public NfItemIcms(int? NotaFiscalItemId, int nig_origemmercadoria, string nig_cst, int? nig_modalidadebc, decimal? nig_valorbc, decimal? nig_percicms, decimal? nig_valoricms, int? nig_modalidadebcst, decimal? nig_percmvast, decimal? nig_percreducaobcst, decimal? nig_valorbcst, decimal? nig_percicmsst, decimal? nig_valoricmsst, decimal? nig_percreducaobc, decimal? nig_valoricmsdesonerado, decimal? nig_motivodesoneracao, decimal? nig_valoricmsoperacao, decimal? nig_percicmsdiferimento, decimal? nig_valoricmsdiferimento, decimal? nig_valorbcicmsstretido, decimal? nig_valoricmsstretido)
        {
            // This constructor never sets Id, so it stays null until SQLite assigns it on insert.
            this.NotaFiscalItemId = NotaFiscalItemId;
            this.nig_origemmercadoria = nig_origemmercadoria;
            this.nig_cst = nig_cst;
            this.nig_modalidadebc = nig_modalidadebc;
            this.nig_valorbc = nig_valorbc;
            this.nig_percicms = nig_percicms;
            this.nig_valoricms = nig_valoricms;
            this.nig_modalidadebcst = nig_modalidadebcst;
            this.nig_percmvast = nig_percmvast;
            this.nig_percreducaobcst = nig_percreducaobcst;
            this.nig_valorbcst = nig_valorbcst;
            this.nig_percicmsst = nig_percicmsst;
            this.nig_valoricmsst = nig_valoricmsst;
            this.nig_percreducaobc = nig_percreducaobc;
            this.nig_valoricmsdesonerado = nig_valoricmsdesonerado;
            this.nig_motivodesoneracao = nig_motivodesoneracao;
            this.nig_valoricmsoperacao = nig_valoricmsoperacao;
            this.nig_percicmsdiferimento = nig_percicmsdiferimento;
            this.nig_valoricmsdiferimento = nig_valoricmsdiferimento;
            this.nig_valorbcicmsstretido = nig_valorbcicmsstretido;
            this.nig_valoricmsstretido = nig_valoricmsstretido;
        }
    }
}
