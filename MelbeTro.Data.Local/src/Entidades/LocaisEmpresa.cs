/*
 * Maps the LocaisEmpresa table: one row per loc_id with the address, identification, logo bytes
 * and tax fields of that location.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("LocaisEmpresa")]
    public class LocaisEmpresa
    {
        [PrimaryKey]
        public long loc_id { get; set; }
        public string loc_bairro { get; set; }
        public string loc_cep { get; set; }
        public string loc_cidade { get; set; }
        public string loc_cnpj { get; set; }
        public string loc_complemento { get; set; }
        /// <summary>
        /// loc_logo holds raw bytes and is stored as a blob column.
        /// </summary>
        public byte[] loc_logo { get; set; }
        public string loc_logradouro { get; set; }
        public string loc_nomefantasia { get; set; }
        public string loc_numeroestabelecimento { get; set; }
        /// <summary>
        /// loc_senhagerencial is a plain string column; this class does not transform it.
        /// </summary>
        public string loc_senhagerencial { get; set; }
        public string loc_telefone { get; set; }
        public string loc_uf { get; set; }
        public string loc_descricao { get; set; }
        /// <summary>
        /// loc_percaliquotaissqn is the only nullable numeric value here; loc_tipocontribuinte and
        /// loc_cidibge default to 0 when unset.
        /// </summary>
        public decimal? loc_percaliquotaissqn { get; set; }
        public string loc_pontoreferencia { get; set; }
        public int loc_tipocontribuinte { get; set; }
        public long loc_cidibge { get; set; }
        public string loc_inscricaoestadual { get; set; }
    }
}
