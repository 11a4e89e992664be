/*
 * Flat row that joins cep_, cid_, est_, log_, bai_ and pse_ fields. Every id except lcd_id is
 * nullable, so a row can lack any of those parts.
 */
namespace MelbeTro.Domain.DTO
{
    /// <summary>
    /// Classe para consulta de CEP
    /// </summary>
    public class LogradouroCidadeDTO
    {
        public int lcd_id { get; set; }
        public int? cep_id { get; set; }
        public string cep_cep { get; set; }
        public int? cid_id { get; set; }
        public string cid_descricao { get; set; }
        /// <summary>
        /// Stored as an integer, so any leading zeros in the code are not kept; the pse_ codes
        /// below remain strings.
        /// </summary>
        public int? cid_ibge { get; set; }
        public int? est_id { get; set; }
        public string est_descricao { get; set; }
        public string est_sigla { get; set; }
        public int? log_id { get; set; }
        public string log_logradouro { get; set; }
        /// <summary>
        /// bai_id is long? while the other ids are int?, so mapping code must not assume a single
        /// id type.
        /// </summary>
        public long? bai_id { get; set; }
        public string bai_nome { get; set; }
        public string pse_nome { get; set; }
        public string pse_codigobacen { get; set; }
        public string pse_sigla { get; set; }
        public int? pse_id { get; set; }
    }
}
