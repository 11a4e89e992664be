/*
 * Pairs a pro_id with an optional prg_id; a null prg_id means no prg_ value.
 */
using MelbeTro.Helpers;
using Newtonsoft.Json;
using System;

namespace MelbeTro.Domain.DTO
{
    public class ProdutoIdDTO
    {
        public Int64 pro_id { get; set; }
        public Int64? prg_id { get; set; }
    }
}
