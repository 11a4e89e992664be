/*
 * SQLite table BoletoConvenio holding only its int key cvn_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("BoletoConvenio")]
    public class BoletoConvenio
    {
        [PrimaryKey]
        public int cvn_id { get; set; }
    }
}
