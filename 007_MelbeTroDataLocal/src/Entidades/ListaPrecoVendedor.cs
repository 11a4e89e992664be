using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ListaPrecoVendedor")]
    public class ListaPrecoVendedor
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long ltp_id { get; set; }
        public long ven_id { get; set; }
    }
}
