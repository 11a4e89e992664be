/*
 * Holds one product stock row at a location with quantities, costs, brand and other descriptive
 * fields, then a second group of fields used when the product has grades. Nested lists attach
 * per-grade stock rows and images to the product. The class is a pure data holder with no
 * behavior.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ListaProdutoEstoqueDTO
    {
        public long? pre_id { get; set; }
        public int emp_id { get; set; }
        public long loc_id { get; set; }
        public string loc_codigo { get; set; }
        public string loc_descricao { get; set; }
        public long? aes_id { get; set; }
        public string aes_descricao { get; set; }
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_descricao { get; set; }
        public string pro_ean { get; set; }
        public long? mar_id { get; set; }
        public string mar_nome { get; set; }
        public int? pre_tiporegistro { get; set; }
        public decimal? pre_qtde { get; set; }
        public decimal? pre_qtdePedido { get; set; }
        public decimal? pre_qtdeCondicional { get; set; }
        public decimal? pre_qtdeInventario { get; set; }
        public DateTime? pre_dataposicao { get; set; }
        public bool possuiEstoqueInicial { get; set; }
        public decimal? pre_valorcustomedio { get; set; }
        public decimal? pre_custocomicms { get; set; }
        public decimal? pre_custosemicms { get; set; }
        public decimal? pre_custoultimacompra { get; set; }
        public string pre_justificativa { get; set; }

        /// <summary>
        /// Caso possuir grade
        /// </summary>

        public long? prg_id { get; set; }
        /// <summary>
        /// A nullable bool, so it has three states (true, false, unset), while pro_usagrade below
        /// is a plain bool that defaults to false.
        /// </summary>
        public bool? possuiGrade { get; set; }
        public decimal? qtdEstoque { get; set; }
        public decimal? qtdPedido { get; set; }
        public decimal? qtdCondicional { get; set; }
        public bool pro_usagrade { get; set; }
        public string ean { get; set; }
        public decimal? precoVendaMaximo { get; set; }
        public decimal? precoVendaMinimo { get; set; }
        public long? ump_casasdecimais { get; set; }

        /// <summary>
        /// No constructor creates this list or imagens, so both stay null until a caller assigns
        /// them.
        /// </summary>
        public List<GradeProdutoEstoqueDTO> grades { get; set; }
        public List<ImagemProdutoDTO> imagens { get; set; }
    }
}
