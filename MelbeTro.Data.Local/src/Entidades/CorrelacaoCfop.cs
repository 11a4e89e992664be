/*
 * Maps the CorrelacaoCfop table, pairing an entry CFOP with an exit CFOP for a crr_tiponota value
 * under a crr_id the caller supplies.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("CorrelacaoCfop")]
    public class CorrelacaoCfop
    {
        [PrimaryKey]
        public int crr_id { get; set; }
        public string cfop_entrada { get; set; }
        public string cfop_saida { get; set; }
        public int crr_tiponota { get; set; }
    }
}
