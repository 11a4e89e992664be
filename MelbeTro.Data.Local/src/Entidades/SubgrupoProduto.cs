/*
 * Maps a product subgroup with its name, active flag and optional group gru_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("SubgrupoProduto")]
    public class SubgrupoProduto
    {
        [PrimaryKey]
        public long? sgp_id { get; set; }
        public long? gru_id { get; set; }
        public bool sgp_ativo { get; set; }
        public string sgp_nome { get; set; }
    }
}
