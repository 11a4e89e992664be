/*
 * Flat product row with optional prg_ fields and price data; it has no behavior.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaProdutoComGradeePrecoDTO
    {
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_descricao { get; set; }
        public string pro_referencia { get; set; }
        public string pro_ean { get; set; }
        public string prg_ean { get; set; }
        /// <summary>
        /// pro_usabalanca and pro_controlelote are nullable bools, so null is a third state beside
        /// true and false, while pro_kitcomposicao defaults to false.
        /// </summary>
        public bool? pro_usabalanca { get; set; }
        public bool pro_kitcomposicao { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public long ltp_id { get; set; }
        public long? prg_id { get; set; }
        /// <summary>
        /// lpi_valorvenda is a string, not a decimal, so any arithmetic on it needs parsing first
        /// and its text format is whatever the filler wrote.
        /// </summary>
        public string lpi_valorvenda { get; set; }
        public string descricaograde { get; set; }
        public int? total { get; set; }
        public string ump_id { get; set; }
        public string prg_codigoetiqueta { get; set; }
        public bool? pro_controlelote { get; set; }
    }
}
