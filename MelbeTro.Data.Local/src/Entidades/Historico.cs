/*
 * Maps the Historico table; his_ativo is nullable, so a row may carry no active value at all.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Historico")]
    public class Historico
    {
        [PrimaryKey]
        public long his_id { get; set; }
        public bool? his_ativo { get; set; }
        public string his_descricao { get; set; }
    }
}
