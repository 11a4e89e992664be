/*
 * Maps a cash-register row for pdv_id and usu_id to the table ControleCaixa. Only the closing time
 * is nullable, so a row can exist with an opening time and no closing time.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ControleCaixa")]
    public class ControleCaixa
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public DateTime ctx_datahoraabertura { get; set; }
        public DateTime? ctx_datahorafechamento { get; set; }
        public long ctx_id { get; set; }
        public long pdv_id { get; set; }
        public long usu_id { get; set; }
    }
}
