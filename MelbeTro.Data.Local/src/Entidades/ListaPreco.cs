/*
 * Maps a price list to the table ListaPreco, keyed by an ltp_id the caller supplies. The
 * constructor sets ltp_id along with every other column.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ListaPreco")]
    public class ListaPreco
    {
        [PrimaryKey]
        public long ltp_id { get; set; }
        public long? loc_id { get; set; }
        public DateTime? ltp_datafinal { get; set; }
        public DateTime? ltp_datainicial { get; set; }
        public string ltp_nome { get; set; }
        public bool ltp_principal { get; set; }

        public ListaPreco()
        {
        }

        /// <summary>
        /// ltp_datainicial comes before ltp_datafinal, and both are DateTime?, so swapping them in
        /// a positional call compiles without error.
        /// </summary>
        public ListaPreco(long ltp_id, long? loc_id, string ltp_nome, DateTime? ltp_datainicial, DateTime? ltp_datafinal, bool ltp_principal)
        {
            this.ltp_id = ltp_id;
            this.loc_id = loc_id;
            this.ltp_nome = ltp_nome;
            this.ltp_datainicial = ltp_datainicial;
            this.ltp_datafinal = ltp_datafinal;
            this.ltp_principal = ltp_principal;
        }
    }
}
