/*
 * Join table that links a cli_id to an ltp_id; both are indexed so either side can be searched,
 * and SQLite assigns Id on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ListaPrecoCliente")]
    public class ListaPrecoCliente
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [Indexed]
        public long? cli_id { get; set; }
        [Indexed]
        public long ltp_id { get; set; }
    }
}
