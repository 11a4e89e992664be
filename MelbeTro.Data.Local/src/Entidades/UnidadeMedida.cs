/*
 * Maps a unit of measure, keyed by its text id, with its number of decimal places.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("UnidadeMedida")]
    public class UnidadeMedida
    {
        [PrimaryKey]
        public string ump_id { get; set; }
        public int ump_casasdecimais { get; set; }
    }
}
