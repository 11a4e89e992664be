/*
 * Store location record for PDV sync, holding identification, address, tax settings and a logo as
 * plain properties.
 */
using System;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    using System;

    public class LocalPdvDTO
    {
        public long loc_id { get; set; }
        public string loc_codigo { get; set; }
        public string loc_descricao { get; set; }
        /// <summary>
        /// Document numbers, codes and cep are strings, so formatting and leading zeros survive as
        /// given, and nothing here checks their format.
        /// </summary>
        public string loc_cnpj { get; set; }
        public string loc_inscricaoestadual { get; set; }
        public string loc_inscricaomunicipal { get; set; }
        public string loc_cidade { get; set; }
        public string loc_uf { get; set; }
        public string loc_cep { get; set; }
        public string loc_bairro { get; set; }
        public string loc_logradouro { get; set; }
        public string loc_complemento { get; set; }
        public string loc_pontoreferencia { get; set; }
        public string loc_numeroestabelecimento { get; set; }
        public string loc_telefone { get; set; }
        public string loc_email { get; set; }
        /// <summary>
        /// The nullable flags and codes in this block keep null distinct from false or 0.
        /// </summary>
        public Nullable<bool> loc_substitutotributario { get; set; }
        public string loc_numeroidentregistroempresa { get; set; }
        public string loc_cnaeprincipal { get; set; }
        public string loc_numeroinscrsubsttributario { get; set; }
        public Nullable<bool> loc_matriz { get; set; }
        public Nullable<decimal> loc_percaliquotaissqn { get; set; }
        public Nullable<int> loc_exigibilidadeissqn { get; set; }
        public Nullable<bool> loc_incentivofiscalissqn { get; set; }
        /// <summary>
        /// loc_cidibge is an int, unlike the string city and uf fields above.
        /// </summary>
        public Nullable<int> loc_cidibge { get; set; }
        public Nullable<int> loc_tipocontribuinte { get; set; }
        public string loc_senhagerencial { get; set; }
        public string loc_nomefantasia { get; set; }
        /// <summary>
        /// Logo as raw bytes, null when none is assigned.
        /// </summary>
        public byte[] loc_logo { get; set; }
        public Nullable<int> loc_tipotef { get; set; }
        public string loc_razaosocial { get; set; }
    }
}
