/*
 * Maps the ModalidadeGrade table; mgp_imprimenaetiqueta is nullable, so a row may carry no print
 * flag.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ModalidadeGrade")]
    public class ModalidadeGrade
    {
        [PrimaryKey]
        public long mgp_id { get; set; }
        public string mgp_descricao { get; set; }
        public bool? mgp_imprimenaetiqueta { get; set; }
    }
}
