/*
 * Maps the GrauParentesco table: a grp_id the caller sets and its description.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("GrauParentesco")]
    public class GrauParentesco
    {
        [PrimaryKey]
        public long grp_id { get; set; }
        public string grp_descricao { get; set; }
    }
}
