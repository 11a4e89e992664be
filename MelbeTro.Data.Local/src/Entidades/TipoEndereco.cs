/*
 * Maps an address type with a description and an active flag, keyed by tpe_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("TipoEndereco")]
    public class TipoEndereco
    {
        [PrimaryKey]
        public int tpe_id { get; set; }
        public string tpe_descricao { get; set; }
        public bool tpe_ativo { get; set; }
    }
}
