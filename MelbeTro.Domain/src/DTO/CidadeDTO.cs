/*
 * Flattens one postal-code lookup into ids and names for city, state and country, with the street
 * and district. The city IBGE code, street id and district id are nullable; the other ids default
 * to 0.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class CidadeDTO
    {
        public int cep_id { get; set; }
        public string cep_cep { get; set; }
        public int cid_id { get; set; }
        public string cid_descricao { get; set; }
        public int est_id { get; set; }
        public string est_descricao { get; set; }
        public string est_sigla { get; set; }
        /// <summary>
        /// Nullable&lt;int&gt; here, while ClientePDVDTO and DadosCidadeDTO hold IBGE codes as
        /// strings, so moving values between them needs a parse or a format.
        /// </summary>
        public Nullable<int> cid_ibge { get; set; }
        public int pse_id { get; set; }
        public string pse_nome { get; set; }
        public string pse_codigobacen { get; set; }
        /// <summary>
        /// log_id and bai_id may be null when the lookup resolves only to city level, with the
        /// matching text left null or empty.
        /// </summary>
        public Nullable<long> log_id { get; set; }
        public string log_logradouro { get; set; }
        public Nullable<long> bai_id { get; set; }
        public string bai_nome { get; set; }
    }
}
