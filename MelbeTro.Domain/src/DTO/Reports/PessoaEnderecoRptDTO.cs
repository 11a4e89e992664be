/*
 * Describes a person's addresses for reporting, joined with street, postal code, district, city,
 * state, country and state-registration data. PessoaEnderecoRptDTO carries the column-style
 * fields; RetornoPessoaEnderecoRptDTO carries readable names, turns the two address flags into
 * string properties, and in its constructor builds a 20-entry schema. The schema follows property
 * order but has no entry for pee_id, lcd_id, tpe_id, log_id or cid_id, so those five values sit on
 * the object without a column description. Every schema type here is "string" except codigo_Pessoa
 * and codigo_ibge, declared "number".
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    /// <summary>
    /// Flat row whose prefixes group fields by source: pee_ address, log_ street, cep_ postal code,
    /// bai_ district, cid_ city, est_ state, pie_ state registration, pse_ country.
    /// </summary>
    public class PessoaEnderecoRptDTO
    {
        public Int64 pee_id { get; set; }
        public Int64 pes_id { get; set; }
        public int lcd_id { get; set; }
        public int tpe_id { get; set; }
        public string tpe_descricao { get; set; }
        public string pee_complemento { get; set; }
        public string pee_localreferencia { get; set; }
        /// <summary>
        /// Both flags are bool here, while their counterparts in RetornoPessoaEnderecoRptDTO are
        /// string.
        /// </summary>
        public bool pee_ativo { get; set; }
        public bool pee_enderecoprincipal { get; set; }
        public string pee_numero { get; set; }
        /// <summary>
        /// Coordinates are strings, not numbers, so no numeric range is enforced on them.
        /// </summary>
        public string pee_latitude { get; set; }
        public string pee_longitude { get; set; }
        public int log_id { get; set; }
        public string log_logradouro { get; set; }
        public string cep_cep { get; set; }
        public string bai_nome { get; set; }
        public int cid_id { get; set; }
        public string cid_descricao { get; set; }
        /// <summary>
        /// Nullable, so a city with no IBGE code can be represented as null instead of 0.
        /// </summary>
        public int? cid_ibge { get; set; }
        public string est_sigla { get; set; }
        public string est_descricao { get; set; }
        public string pie_inscricaoestadual { get; set; }
        /// <summary>
        /// pie_ativa has no counterpart property in RetornoPessoaEnderecoRptDTO.
        /// </summary>
        public bool pie_ativa { get; set; }
        public string pse_nome { get; set; }
        public string pse_sigla { get; set; }
        public string pse_codigobacen { get; set; }
    }

    /// <summary>
    /// Readable-named address row; of its 25 data properties, 20 have schema entries.
    /// </summary>
    public class RetornoPessoaEnderecoRptDTO
    {
        /// <summary>
        /// pee_id and lcd_id, like tpe_id, log_id and cid_id below, have no schema entry.
        /// </summary>
        public Int64 pee_id { get; set; }
        public Int64 codigo_Pessoa { get; set; }
        public int lcd_id { get; set; }
        public int tpe_id { get; set; }
        public string descricao_Tipo_Endereco { get; set; }
        public string complemento { get; set; }
        public string local_de_Referencia { get; set; }
        /// <summary>
        /// Both flags are strings here, so the schema declares them "string" and the text of each
        /// value is set by whoever fills the object.
        /// </summary>
        public string ativo { get; set; }
        public string endereco_Principal { get; set; }
        public string numero { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public int log_id { get; set; }
        public string logradouro { get; set; }
        public string cep { get; set; }
        public string bairro { get; set; }
        public int cid_id { get; set; }
        public string cidade { get; set; }
        /// <summary>
        /// Nullable int declared "number"; SchemaDTO has no field for nullability, so consumers
        /// must handle null themselves.
        /// </summary>
        public int? codigo_ibge { get; set; }
        public string sigla_Estado { get; set; }
        public string estado { get; set; }
        public string inscricao_Estadual { get; set; }
        public string pais { get; set; }
        public string sigla_pais { get; set; }
        public string codigo_Bacen_Pais { get; set; }

        /// <summary>
        /// Built per instance; every address object carries its own 20-entry list.
        /// </summary>
        public List<SchemaDTO> squemaRetorno { get; set; }
        public RetornoPessoaEnderecoRptDTO()
        {
            squemaRetorno = new List<SchemaDTO>();

            // The schema starts at codigo_Pessoa, not pee_id, which is the first property.
            var col = new SchemaDTO();
            col.name = "codigo_Pessoa";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "descricao_Tipo_Endereco";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "complemento";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "local_de_Referencia";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // The flag columns are declared "string", matching their string properties rather than
            // the bool source fields.
            col.name = "ativo";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "endereco_Principal";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "numero";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // Coordinates stay "string" in the schema, as they are in both classes.
            col.name = "latitude";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "longitude";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "logradouro";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // The postal code is declared "string", so leading zeros survive as text.
            col.name = "cep";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "bairro";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "cidade";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // codigo_ibge is one of only two "number" columns in this schema.
            col.name = "codigo_ibge";
            col.type = "number";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "sigla_Estado";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "estado";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "inscricao_Estadual";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "pais";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            col.name = "sigla_pais";
            col.type = "string";
            squemaRetorno.Add(col);

            col = new SchemaDTO();
            // The country's central-bank code is declared "string", as the string property holds
            // it.
            col.name = "codigo_Bacen_Pais";
            col.type = "string";
            squemaRetorno.Add(col);
        }
    }
}
