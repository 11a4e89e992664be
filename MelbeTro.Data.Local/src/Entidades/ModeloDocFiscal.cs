/*
 * A table with a single column, whose text mdf_id is the primary key.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ModeloDocFiscal")]
    public class ModeloDocFiscal
    {
        [PrimaryKey]
        public string mdf_id { get; set; }
    }
}
