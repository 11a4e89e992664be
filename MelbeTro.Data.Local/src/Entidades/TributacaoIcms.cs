/*
 * Maps an ICMS tax row that holds only its key, icm_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("TributacaoIcms")]
    public class TributacaoIcms
    {
        [PrimaryKey]
        public long icm_id { get; set; }
    }
}
