/*
 * Row with pro_ fields, optional prg_ fields and a pro_usagrade flag. Nothing here ties the flag
 * to whether prg_id is set.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaProdutoPrecoDTO
    {
        public Int64 pro_id { get; set; }
        public Int64 pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public string pro_descricao { get; set; }
        public string descricaograde { get; set; }
        public Int64? prg_id { get; set; }
        public string prg_ean { get; set; }
        /// <summary>
        /// Nullable amounts that are null when unset. lpi_valorvenda is a non-nullable decimal in
        /// ListaItensNotaEtiquetaDTO, so copying it there needs a default.
        /// </summary>
        public decimal? lpi_valorvenda { get; set; }
        public decimal? lpi_perccomissao { get; set; }
        public string ump_id { get; set; }
        public decimal? estoque { get; set; }
        public string descricaomarca { get; set; }
        public string prg_codigoetiqueta { get; set; }
        public bool pro_usagrade { get; set; }
        public string pro_referencia { get; set; }
    }
}
