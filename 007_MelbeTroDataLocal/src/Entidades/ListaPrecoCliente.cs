using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ListaPrecoCliente")]
    public class ListaPrecoCliente
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? cli_id { get; set; }
        public long ltp_id { get; set; }
    }
}
