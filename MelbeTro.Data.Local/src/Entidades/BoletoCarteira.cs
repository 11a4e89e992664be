/*
 * SQLite table BoletoCarteira holding only its int key crt_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("BoletoCarteira")]
    public class BoletoCarteira
    {
        [PrimaryKey]
        public int crt_id { get; set; }
    }
}
