/*
 * Holds stock figures for one grade of a product at a location, pairing prg_ identifiers and the
 * mgp_ description with the same pre_ quantity fields used for whole-product rows.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaProdutoEstoqueGradeDTO
    {
        public long? pre_id { get; set; }
        public int emp_id { get; set; }
        public long loc_id { get; set; }
        public string loc_descricao { get; set; }
        public long? prg_id { get; set; }
        public string prg_ean { get; set; }
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public int mgp_id { get; set; }
        public string mgp_descricao { get; set; }
        public long? aes_id { get; set; }
        public string aes_descricao { get; set; }
        public int? pre_tiporegistro { get; set; }
        /// <summary>
        /// A non-nullable decimal, so it reads 0 when unset, unlike the nullable pre_ quantities
        /// below.
        /// </summary>
        public decimal prg_qtde { get; set; }
        public decimal? pre_qtde { get; set; }
        public decimal? pre_qtdePedido { get; set; }
        public decimal? pre_qtdeCondicional { get; set; }
        public decimal? pre_qtdeInventario { get; set; }
        public DateTime? pre_dataposicao { get; set; }
    }
}
