/*
 * Maps one step of an instalment plan: instalment number, days offset and optional share, keyed by
 * the caller-supplied pcl_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Parcelamento")]
    public class Parcelamento
    {
        [PrimaryKey]
        public long pcl_id { get; set; }
        public long? cpg_id { get; set; }
        public int pcl_numeroparcela { get; set; }
        public int pcl_numerodias { get; set; }
        public decimal? pcl_percparcela { get; set; }
    }
}
