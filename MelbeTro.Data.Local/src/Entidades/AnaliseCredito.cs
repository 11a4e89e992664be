/*
 * Maps a credit-analysis record to the SQLite table AnaliseCredito through sqlite-net attributes.
 * A constructor fills in the client link, the inclusion date and the credit limit.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("AnaliseCredito")]
    public class AnaliseCredito
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? ClienteId { get; set; }
        public DateTime anc_datainclusao { get; set; }
        [Indexed]
        public long anc_id { get; set; }
        public decimal? anc_valorlimitecredito { get; set; }
        public long? cli_id { get; set; }

        public AnaliseCredito()
        {
        }

        /// <summary>
        /// Id stays unset for the AutoIncrement key, anc_id stays 0 and cli_id stays null, so
        /// callers that need them must assign them after construction.
        /// </summary>
        public AnaliseCredito(int? ClienteId, DateTime anc_datainclusao, decimal? anc_valorlimitecredito)
        {
            this.ClienteId = ClienteId;
            this.anc_datainclusao = anc_datainclusao;
            this.anc_valorlimitecredito = anc_valorlimitecredito;
        }
    }
}
