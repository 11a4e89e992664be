/*
 * Maps a phone type with a description and an active flag, keyed by tpt_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("TipoTelefone")]
    public class TipoTelefone
    {
        [PrimaryKey]
        public int tpt_id { get; set; }
        public string tpt_descricao { get; set; }
        public bool tpt_ativo { get; set; }
    }
}
