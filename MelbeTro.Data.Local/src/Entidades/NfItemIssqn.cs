/*
 * Stores the ISSQN base, percentage and amount of one invoice item, linked by NotaFiscalItemId,
 * with an Id that SQLite assigns on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NfItemIssqn")]
    public class NfItemIssqn
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? NotaFiscalItemId { get; set; }
        public decimal? nfs_valorbc { get; set; }
        public decimal? nfs_percissqn { get; set; }
        public decimal? nfs_valorissqn { get; set; }
    }
}
