/*
 * Maps the IcmsOrigemDestino table: each iod_id row holds two UF strings, a required iod_percicms
 * and an optional iod_percicmsreducaobc; cso_id and cst_id are text, while icm_id is a long.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("IcmsOrigemDestino")]
    public class IcmsOrigemDestino
    {
        [PrimaryKey]
        public long iod_id { get; set; }
        public string cso_id { get; set; }
        public string cst_id { get; set; }
        public long icm_id { get; set; }
        public decimal iod_percicms { get; set; }
        public decimal? iod_percicmsreducaobc { get; set; }
        public string iod_ufdestino { get; set; }
        public string iod_uforigem { get; set; }
    }
}
