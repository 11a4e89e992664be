/*
 * Stores one referenced document key per row for an ntf_id, with dfr_tipo as an int, under an Id
 * that SQLite assigns on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NfeCteReferenciada")]
    public class NfeCteReferenciada
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? ntf_id { get; set; }
        public string dfr_chave { get; set; }
        public int dfr_tipo { get; set; }

        /// <summary>
        /// sqlite-net needs this constructor to build objects when it reads rows.
        /// </summary>
        public NfeCteReferenciada()
        {
        }

        /// <summary>
        /// The constructor takes ntf_id as a required long but stores it in a nullable column.
        /// </summary>
        public NfeCteReferenciada(string dfr_chave, long ntf_id, int dfr_tipo)
        {
            this.dfr_chave = dfr_chave;
            this.ntf_id = ntf_id;
            this.dfr_tipo = dfr_tipo;
        }
    }
}
