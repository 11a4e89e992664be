/*
 * Stores the PIS values of one invoice item in the NfItemPis table, linked by NotaFiscalItemId,
 * under an Id that SQLite assigns on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NfItemPis")]
    public class NfItemPis
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? NotaFiscalItemId { get; set; }
        public string nps_cstpis { get; set; }
        public decimal? nps_percpis { get; set; }
        public decimal? nps_valorbcpis { get; set; }
        public decimal? nps_valorpis { get; set; }
        public decimal? nps_qtdevendida { get; set; }
        public decimal? nps_valoraliquotapis { get; set; }

        /// <summary>
        /// sqlite-net needs this constructor to build objects when it reads rows.
        /// </summary>
        public NfItemPis()
        {
        }

        /// <summary>
        /// The last two parameters are optional and default to null, so a caller that passes only
        /// five arguments leaves nps_qtdevendida and nps_valoraliquotapis empty.
        /// </summary>
        public NfItemPis(int? NotaFiscalItemId, string nps_cstpis, decimal? nps_valorbcpis, decimal? nps_percpis, decimal? nps_valorpis, decimal? nps_qtdevendida = null, decimal? nps_valoraliquotapis = null)
        {
            this.NotaFiscalItemId = NotaFiscalItemId;
            this.nps_cstpis = nps_cstpis;
            this.nps_valorbcpis = nps_valorbcpis;
            this.nps_percpis = nps_percpis;
            this.nps_valorpis = nps_valorpis;
            this.nps_qtdevendida = nps_qtdevendida;
            this.nps_valoraliquotapis = nps_valoraliquotapis;
        }
    }
}
