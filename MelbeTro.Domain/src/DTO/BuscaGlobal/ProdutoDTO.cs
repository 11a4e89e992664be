/*
 * Holds one product as a flat, mutable record with no logic. Product fields sit beside the id and
 * text of each linked lookup, so callers need no second query to show the related names.
 */
namespace MelbeTro.Domain.DTO.BuscaGlobal
{
    public class ProdutoDTO
    {
        /// <summary>
        /// pro_id and pro_codigo are non-nullable longs, so an unset instance reports 0 rather than
        /// null.
        /// </summary>
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public string pro_descricao { get; set; }
        public string pro_observacao { get; set; }
        public string pro_fci { get; set; }
        public bool pro_ativo { get; set; }
        public long? sgp_id { get; set; }
        public string sgp_nome { get; set; }
        public long? gru_id { get; set; }
        public string gru_nome { get; set; }
        /// <summary>
        /// orm_id, ump_id and tpi_id are strings, unlike the numeric sgp_id, gru_id, pis_id and
        /// mar_id keys.
        /// </summary>
        public string orm_id { get; set; }
        public string orm_descricao { get; set; }
        public string ump_id { get; set; }
        public string ump_descricao { get; set; }
        /// <summary>
        /// ump_casasdecimais is a non-nullable int, so it reads 0 when unset.
        /// </summary>
        public int ump_casasdecimais { get; set; }
        public string tpi_id { get; set; }
        public string tpi_descricao { get; set; }
        public long? pis_id { get; set; }
        public string pis_descricao { get; set; }
        public int? nat_id { get; set; }
        public string nat_descricao { get; set; }
        public int? csv_id { get; set; }
        public string csv_descricao { get; set; }
        public long? mar_id { get; set; }
        public string mar_nome { get; set; }
        public string ncm_codigo { get; set; }
    }
}
