/*
 * Maps the CstIbsCbs table, pairing a string key cst_id with its cst_codigo.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("CstIbsCbs")]
    public class CstIbsCbs
    {
        [PrimaryKey]
        public string cst_id { get; set; }
        public string cst_codigo { get; set; }
    }
}
