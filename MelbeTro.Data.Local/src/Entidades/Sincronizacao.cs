/*
 * Records, for each entity name, the moment of its last synchronization, under a generated Id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Sincronizacao")]
    public class Sincronizacao
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string entidade { get; set; }
        public DateTime ultimaSincronizacao { get; set; }
    }
}
