/*
 * Maps the DefinicaoBoleto table; the caller sets dbl_id, and fpg_id is a non-nullable long that
 * defaults to 0.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("DefinicaoBoleto")]
    public class DefinicaoBoleto
    {
        [PrimaryKey]
        public long dbl_id { get; set; }
        public string dbl_nossonumerofinal { get; set; }
        public long fpg_id { get; set; }
    }
}
