/*
 * Defines the local SQLite row for a pre-sale. Customer name and tax id, payment form and
 * condition descriptions, and the user's name are stored next to their ids, so a row reads without
 * looking up other tables. The class has no constructor of its own, and rows are filled through
 * the setters.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("PreVenda")]
    public class PreVenda
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? ClienteId { get; set; }
        public string cli_cpfcnpj { get; set; }
        public string cli_nome { get; set; }
        public string cpg_descricao { get; set; }
        public long? cpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public long fpg_id { get; set; }
        public long? notaFiscalId { get; set; }
        public string numeroPreVenda { get; set; }
        public DateTime? pre_datahora { get; set; }
        public decimal? pre_valor { get; set; }
        public decimal? pre_valordesconto { get; set; }
        public long usu_id { get; set; }
        public string usu_nome { get; set; }
        /// <summary>
        /// pre_status is a plain int that this code links to no enum. It reads 0 when unset.
        /// </summary>
        public int pre_status { get; set; }
    }
}
