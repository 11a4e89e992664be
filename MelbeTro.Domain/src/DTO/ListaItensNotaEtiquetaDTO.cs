/*
 * Per-item row. pro_codigo is Int64? here but Int64 in ListaProdutoPrecoDTO, so copying across
 * needs a null check.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaItensNotaEtiquetaDTO
    {
        public Int64 pro_id { get; set; }

        public string pro_descricao { get; set; }

        public decimal nfi_qtde { get; set; }

        public string pro_ean { get; set; }

        public Int64? pro_codigo { get; set; }

        public string pro_codigoetiqueta { get; set; }

        public string pro_referencia { get; set; }

        public decimal lpi_valorvenda { get; set; }

        /// <summary>
        /// Nullable, so it is null when the row has no prg_id.
        /// </summary>
        public Int64? prg_id { get; set; }
    }
}
