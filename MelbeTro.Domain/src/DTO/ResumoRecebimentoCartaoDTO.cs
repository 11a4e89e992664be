/*
 * Holds an fpg_ entry, an optional cpg_ entry and an rcc_valor amount; a null cpg_id means no cpg_
 * link.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ResumoRecebimentoCartaoDTO
    {
        public Int64 fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public Int64? cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public decimal rcc_valor { get; set; }
    }
}
