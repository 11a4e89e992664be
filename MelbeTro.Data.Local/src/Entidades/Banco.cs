/*
 * SQLite table Banco whose only column, the text ban_id, is its key.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Banco")]
    public class Banco
    {
        [PrimaryKey]
        public string ban_id { get; set; }
    }
}
