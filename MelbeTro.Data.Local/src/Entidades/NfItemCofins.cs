/*
 * Stores the COFINS figures of one invoice item, linked through NotaFiscalItemId, under an Id that
 * SQLite assigns on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NfItemCofins")]
    public class NfItemCofins
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        /// <summary>
        /// NotaFiscalItemId is a long? here, while the other item tax tables use int?.
        /// </summary>
        public long? NotaFiscalItemId { get; set; }
        public string nco_cstcofins { get; set; }
        public decimal? nco_perccofins { get; set; }
        public decimal? nco_valorbccofins { get; set; }
        public decimal? nco_valorcofins { get; set; }
        public decimal? nco_qtdevendida { get; set; }
        public decimal? nco_valoraliquotacofins { get; set; }

        /// <summary>
        /// sqlite-net needs this constructor to build objects when it reads rows.
        /// </summary>
        public NfItemCofins()
        {
        }

        /// <summary>
        /// The nco_coditem argument is stored in NotaFiscalItemId; this constructor leaves
        /// nco_qtdevendida and nco_valoraliquotacofins null.
        /// </summary>
        public NfItemCofins(long nco_coditem, string nco_cstcofins, decimal? nco_valorbccofins, decimal? nco_perccofins, decimal? nco_valorcofins)
        {
            this.NotaFiscalItemId = nco_coditem;
            this.nco_cstcofins = nco_cstcofins;
            this.nco_valorbccofins = nco_valorbccofins;
            this.nco_perccofins = nco_perccofins;
            this.nco_valorcofins = nco_valorcofins;
        }
    }
}
