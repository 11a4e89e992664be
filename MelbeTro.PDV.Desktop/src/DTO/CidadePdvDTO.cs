/*
 * Flat data holder that gathers several groups of related id and text fields into one object and
 * has no logic of its own. Blank lines set the groups apart.
 */
namespace MelbeTro.PDV.Desktop.DTO {
    public class CidadePdvDTO {
        public int cep_id { get; set; }
        public string cep_cep { get; set; }

        public int cid_id { get; set; }
        public string cid_descricao { get; set; }
        public int est_id { get; set; }
        public string est_descricao { get; set; }
        public string est_sigla { get; set; }
        /// <summary>
        /// Nullable, unlike the int ids above, so a missing value stays null instead of reading 0.
        /// </summary>
        public int? cid_ibge { get; set; }

        public int pse_id { get; set; }
        public string pse_nome { get; set; }
        public string pse_codigobacen { get; set; }

        /// <summary>
        /// This id and bai_id below are nullable longs. The other ids are non-nullable ints that
        /// read 0 when never set.
        /// </summary>
        public long? log_id { get; set; }
        public string log_logradouro { get; set; }

        public long? bai_id { get; set; }
        public string bai_nome { get; set; }
    }
}
