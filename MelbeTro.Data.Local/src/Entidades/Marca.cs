/*
 * Maps the Marca table; its key mar_id is a nullable long the caller sets.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Marca")]
    public class Marca
    {
        [PrimaryKey]
        public long? mar_id { get; set; }
        public bool mar_ativa { get; set; }
        public string mar_nome { get; set; }
    }
}
