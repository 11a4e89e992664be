/*
 * Maps a purchase order to the table OrdemCompra, tied to a supplier by for_id (long, the type of
 * Fornecedor.for_id), with status, dates, totals and an indexed orc_id. The class has no
 * constructor, so rows are built with object initializers.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("OrdemCompra")]
    public class OrdemCompra
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long for_id { get; set; }
        public string orc_atendente { get; set; }
        public DateTime? orc_dataconclusao { get; set; }
        public DateTime orc_datainclusao { get; set; }
        public string orc_formapagamento { get; set; }
        [Indexed]
        public long orc_id { get; set; }
        public string orc_nropedido { get; set; }
        public string orc_observacao { get; set; }
        public DateTime? orc_prazomaximo { get; set; }
        public int orc_status { get; set; }
        public decimal? orc_valordesconto { get; set; }
        public decimal? orc_valorfrete { get; set; }
        public decimal? orc_valortotal { get; set; }
    }
}
