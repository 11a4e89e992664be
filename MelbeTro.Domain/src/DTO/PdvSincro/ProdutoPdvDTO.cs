/*
 * Product record for PDV sync with codes, tax ids and flags as plain properties, holding data
 * only.
 */
using System;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class ProdutoPdvDTO
    {
        public long pro_id { get; set; }
        /// <summary>
        /// pro_codigo is numeric while pro_ean and pro_referencia are strings.
        /// </summary>
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public string pro_referencia { get; set; }
        public string pro_descricao { get; set; }
        public Nullable<long> mar_id { get; set; }
        public string pro_ncm { get; set; }
        /// <summary>
        /// Foreign ids here use three types: ump_id, orm_id and cei_id are strings, cen_id and
        /// csv_id are int?, and the rest are long?.
        /// </summary>
        public string ump_id { get; set; }
        public Nullable<int> cen_id { get; set; }
        public string orm_id { get; set; }
        public Nullable<long> pis_id { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public Nullable<bool> pro_ativo { get; set; }
        public Nullable<bool> pro_usabalanca { get; set; }
        public Nullable<long> sgp_id { get; set; }
        public string pro_modelo { get; set; }
        public Nullable<int> csv_id { get; set; }
        public Nullable<long> ncm_id { get; set; }
        public string cei_id { get; set; }
        /// <summary>
        /// pro_produto, pro_servico, pro_materiaprima and pro_kitcomposicao are independent
        /// nullable flags, and the class does not stop several of them from being true at once.
        /// </summary>
        public Nullable<bool> pro_produto { get; set; }
        public Nullable<bool> pro_servico { get; set; }
        public Nullable<bool> pro_materiaprima { get; set; }
        public Nullable<bool> pro_kitcomposicao { get; set; }
        public string pro_observacao { get; set; }
        public string pro_fci { get; set; }
        public Nullable<long> gru_id { get; set; }
        public Nullable<bool> pro_eaninvalido { get; set; }
        public Nullable<bool> pro_escalanaorelevante { get; set; }
        public string pro_cnpjfabricante { get; set; }
        public Nullable<bool> pro_usagrade { get; set; }
        public Nullable<bool> pro_fabricacaopropria { get; set; }
        public Nullable<bool> pro_controlelote { get; set; }
        public Nullable<long> trb_id { get; set; }
        /// <summary>
        /// Nullable, so a product with no maximum set reads as null rather than 0.
        /// </summary>
        public Nullable<decimal> pro_descontomaximo { get; set; }
    }
}
