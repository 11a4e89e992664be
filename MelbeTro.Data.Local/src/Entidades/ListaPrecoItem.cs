/*
 * Maps the ListaPrecoItem table: one lpi_valorvenda for a pro_id, with an optional prg_id, inside
 * an ltp_id, plus commission fields; the caller sets lpi_id, not SQLite.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ListaPrecoItem")]
    public class ListaPrecoItem
    {
        [PrimaryKey]
        public long lpi_id { get; set; }
        public bool lpi_naocalculacomissao { get; set; }
        public decimal? lpi_perccomissao { get; set; }
        public decimal lpi_valorvenda { get; set; }
        public long ltp_id { get; set; }
        public long? prg_id { get; set; }
        public long pro_id { get; set; }

        /// <summary>
        /// sqlite-net needs this parameterless constructor to build the objects it reads from the
        /// table.
        /// </summary>
        public ListaPrecoItem()
        {
        }

        /// <summary>
        /// The parameters come in a different order from the properties: lpi_valorvenda comes
        /// before lpi_perccomissao, and the bool flag comes last.
        /// </summary>
        public ListaPrecoItem(long lpi_id, long ltp_id, long pro_id, long? prg_id, decimal lpi_valorvenda, decimal? lpi_perccomissao, bool lpi_naocalculacomissao)
        {
            this.lpi_id = lpi_id;
            this.ltp_id = ltp_id;
            this.pro_id = pro_id;
            this.prg_id = prg_id;
            this.lpi_valorvenda = lpi_valorvenda;
            this.lpi_perccomissao = lpi_perccomissao;
            this.lpi_naocalculacomissao = lpi_naocalculacomissao;
        }
    }
}
