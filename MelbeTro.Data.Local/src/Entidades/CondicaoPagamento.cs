/*
 * Maps the CondicaoPagamento SQLite table through sqlite-net attributes; cpg_id is a key the
 * caller sets, and each nullable column reads back as null when unset.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("CondicaoPagamento")]
    public class CondicaoPagamento
    {
        [PrimaryKey]
        public long? cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public bool? cpg_ativo { get; set; }
        public decimal? cpg_descontopadrao { get; set; }
        public decimal? cpg_percentualjuros { get; set; }
    }
}
