/*
 * Maps the EstadoCivil table; its key ecv_id is a nullable int the caller sets.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("EstadoCivil")]
    public class EstadoCivil
    {
        [PrimaryKey]
        public int? ecv_id { get; set; }
        public string ecv_descricao { get; set; }
    }
}
