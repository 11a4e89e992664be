/*
 * SQLite-mapped BandeiraCartao row. The key bnd_id has no AutoIncrement, so the caller must set it
 * before insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("BandeiraCartao")]
    public class BandeiraCartao
    {
        [PrimaryKey]
        public int bnd_id { get; set; }
        public string bnd_nome { get; set; }
        public byte[] bnd_logo { get; set; }
        public int bnd_tbandnfe { get; set; }
    }
}
