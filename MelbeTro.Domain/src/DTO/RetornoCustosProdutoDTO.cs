/*
 * Holds five nullable decimal pre_ values for one loc_id and pro_id, with optional prg_id and
 * pre_id. Each pre_ value can be null on its own, so null means that value is absent, not zero.
 */
using MelbeTro.Domain.Entities;
using System;

namespace MelbeTro.Domain.DTO
{
    public class RetornoCustosProdutoDTO
    {
        public Int64 loc_id { get; set; }
        public Int64 pro_id { get; set; }
        public Int64? prg_id { get; set; }
        public Int64? pre_id { get; set; }
        public decimal? pre_valorcustomedio { get; set; }
        public decimal? pre_custoultimacompra { get; set; }
        public decimal? pre_custocomicms { get; set; }
        public decimal? pre_custosemicms { get; set; }
        public decimal? pre_valorcustoinformado { get; set; }
    }
}
