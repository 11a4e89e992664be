/*
 * Local SQLite table holding only its key; BancoDados creates it on first open.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("BandeiraCartaoIntegracao")]
    public class BandeiraCartaoIntegracao
    {
        [PrimaryKey]
        public long bci_id { get; set; }
    }
}
