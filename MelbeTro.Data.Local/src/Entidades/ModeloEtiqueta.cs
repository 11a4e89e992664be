/*
 * A table with a single column, keyed by a long met_id the caller sets.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ModeloEtiqueta")]
    public class ModeloEtiqueta
    {
        [PrimaryKey]
        public long met_id { get; set; }
    }
}
