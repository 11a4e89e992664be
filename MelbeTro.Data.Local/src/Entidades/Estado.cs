/*
 * Maps the Estado table, keyed by an est_id the caller sets.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Estado")]
    public class Estado
    {
        [PrimaryKey]
        public int est_id { get; set; }
        /// <summary>
        /// The est_descricao property is stored in the est_nome column, so raw SQL must use
        /// est_nome.
        /// </summary>
        [Column("est_nome")]
        public string est_descricao { get; set; }
        public string est_sigla { get; set; }
        public bool est_status { get; set; }
        public int pse_id { get; set; }
    }
}
