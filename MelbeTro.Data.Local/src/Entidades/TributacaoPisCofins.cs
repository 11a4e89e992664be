/*
 * Maps PIS and COFINS output rules keyed by pis_id. It holds CST codes as text, plus optional
 * rates and base-reduction percentages for each tax.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("TributacaoPisCofins")]
    public class TributacaoPisCofins
    {
        [PrimaryKey]
        public long pis_id { get; set; }
        public string cpc_saidacstcofins { get; set; }
        public string cpc_saidacstpis { get; set; }
        public decimal? pis_saidaperccofins { get; set; }
        public decimal? pis_saidapercpis { get; set; }
        public decimal? pis_saidapercredbccofins { get; set; }
        public decimal? pis_saidapercredbcpis { get; set; }
    }
}
