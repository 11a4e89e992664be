/*
 * Holds one flat settings record of int codes, message strings and amounts, and has no logic. Only
 * dbl_percjuromora, dbl_diasparaprotestar, dbl_valorminimoprotesto, dbl_diasbaixa and
 * dbl_padraoarquivoremessa can be null. The other int and decimal members read as 0 when unset.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class DefinicaoBoletoDTO
    {
        public Int64 dbl_id { get; set; }

        public Int64 fpg_id { get; set; }

        public string dbl_mensagem1 { get; set; }

        public string dbl_mensagem2 { get; set; }

        public string dbl_mensagem3 { get; set; }

        public string dbl_mensagemmora { get; set; }

        public int dbl_tipojuromora { get; set; }

        /// <summary>
        /// Nullable while dbl_valormulta is not, so arithmetic with it yields null when it is
        /// unset: 2.5m * (decimal?)null is null.
        /// </summary>
        public decimal? dbl_percjuromora { get; set; }

        public int dbl_formatonossonumero { get; set; }

        public string dbl_numeroconvenio { get; set; }

        public string dbl_numerocontrato { get; set; }

        public int dbl_formaemissao { get; set; }

        public int dbl_distribuicao { get; set; }

        public string dbl_aceite { get; set; }

        public int dbl_codigoprotesto { get; set; }

        public int? dbl_diasparaprotestar { get; set; }

        public decimal? dbl_valorminimoprotesto { get; set; }

        public int dbl_codigomulta { get; set; }

        public int dbl_diasaplicarmulta { get; set; }

        public decimal dbl_valormulta { get; set; }

        public int dbl_codigobaixa { get; set; }

        public int? dbl_diasbaixa { get; set; }

        public string dbl_msglocalpagamento { get; set; }

        /// <summary>
        /// Kept as strings, so leading zeros survive and comparisons are textual: "0099" orders
        /// before "100" ordinally, and "9" orders after "10".
        /// </summary>
        public string dbl_nossonumeroinicial { get; set; }

        public string dbl_nossonumerofinal { get; set; }

        public int dbl_boletosfaltantes { get; set; }

        public string dbl_nomearquivoremessa { get; set; }

        public string dbl_extensaoarquivoremessa { get; set; }

        public int? dbl_padraoarquivoremessa { get; set; }
        /// <summary>
        /// crt_id is int while dbl_id and fpg_id are Int64, and crt_descricao rides along as text.
        /// </summary>
        public int crt_id { get; set; }
        public string crt_descricao { get; set; }

        public int dbl_modeloimpressao { get; set; }
    }
}
