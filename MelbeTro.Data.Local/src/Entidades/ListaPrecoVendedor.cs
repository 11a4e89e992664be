/*
 * Join table that links an ltp_id to a ven_id; both are indexed so either side can be searched,
 * and SQLite assigns Id on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ListaPrecoVendedor")]
    public class ListaPrecoVendedor
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [Indexed]
        public long ltp_id { get; set; }
        [Indexed]
        public long ven_id { get; set; }
    }
}
