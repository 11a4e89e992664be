/*
 * Defines the local table of salespeople, keyed by ven_id with no auto-increment, with an optional
 * user link and an active flag.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Vendedor")]
    public class Vendedor
    {
        [PrimaryKey]
        public long ven_id { get; set; }
        public long? usu_id { get; set; }
        public bool ven_ativo { get; set; }
        public string ven_nome { get; set; }
    }
}
