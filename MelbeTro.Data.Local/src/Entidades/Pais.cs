/*
 * Maps a country row whose key pse_id is supplied by the caller, not generated.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Pais")]
    public class Pais
    {
        [PrimaryKey]
        public int pse_id { get; set; }
        public string pse_nome { get; set; }
        public string pse_codigobacen { get; set; }
    }
}
