/*
 * Read-only label data for one product or grade item: ids, code, texts, brand, two optional
 * prices, EAN codes, reference and label code. All setters are private and nothing here assigns
 * them, so values must come through reflection-based mapping; otherwise every field keeps its
 * default.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class DadosEtiquetaProdutoDTO
    {
        public long pro_id { get; private set; }
        public long pro_codigo { get; private set; }
        public string pro_descricao { get; private set; }
        public string mar_nome { get; private set; }
        /// <summary>
        /// Both prices are nullable; a caller picking one must handle the case where both are null.
        /// </summary>
        public Nullable<decimal> ListaPrecoGrade { get; private set; }
        public Nullable<decimal> ListaPrecoProduto { get; private set; }
        public string pro_ean { get; private set; }
        public string prg_ean { get; private set; }
        public string pro_referencia { get; private set; }
        public string pro_codigoetiqueta { get; private set; }
        public string Observacao { get; private set; }
        public string mgp_descricao { get; private set; }
        /// <summary>
        /// prg_id is null when the row has no grade item; prg_ean and mgp_descricao are then null
        /// or empty too.
        /// </summary>
        public Nullable<long> prg_id { get; private set; }
    }
}
