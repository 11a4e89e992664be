/*
 * Maps a user row keyed by usu_id, with active and support flags, email, name, password text and
 * an avatar held as raw bytes.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Usuario")]
    public class Usuario
    {
        [PrimaryKey]
        public long usu_id { get; set; }
        public bool usu_ativo { get; set; }
        public byte[] usu_avatar { get; set; }
        public string usu_email { get; set; }
        public string usu_nome { get; set; }
        public string usu_senha { get; set; }
        public bool usu_suporte { get; set; }
    }
}
