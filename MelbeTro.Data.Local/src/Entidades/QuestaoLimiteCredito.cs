/*
 * Maps a credit-limit question keyed by qlc_id, with its answer type and emp_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("QuestaoLimiteCredito")]
    public class QuestaoLimiteCredito
    {
        [PrimaryKey]
        public long qlc_id { get; set; }
        public int qlc_tiporesposta { get; set; }
        public int emp_id { get; set; }
    }
}
