/*
 * Holds one PIS/COFINS tax record as a flat, mutable record with no calculation. It splits into
 * saida values and entrada values, and the entrada side is further split into pf and pj variants
 * for each tax.
 */
namespace MelbeTro.Domain.DTO.BuscaGlobal
{
    public class TributacaoPisCofinsDTO
    {
        public long pis_id { get; set; }
        public int emp_id { get; set; }
        public int? nat_id { get; set; }
        public string nat_descricao { get; set; }
        public string pis_descricao { get; set; }
        /// <summary>
        /// The CST codes are held as strings, so nothing here checks their format or length.
        /// </summary>
        public string cpc_saidacstpis { get; set; }
        public string cpc_entradacstpispf { get; set; }
        public string cpc_entradacstpispj { get; set; }
        public string cpc_saidacstcofins { get; set; }
        public string cpc_entradacstcofinspf { get; set; }
        public string cpc_entradacstcofinspj { get; set; }
        /// <summary>
        /// Each cpc_descr field pairs with the cpc_ code field of the same direction, tax and pf/pj
        /// variant.
        /// </summary>
        public string cpc_descrsaidacstpis { get; set; }
        public string cpc_descrsaidacstcofins { get; set; }
        public string cpc_descrentradacstpispf { get; set; }
        public string cpc_descrentradacstcofinspf { get; set; }
        public string cpc_descrentradacstpispj { get; set; }
        public string cpc_descrentradacstcofinspj { get; set; }
        /// <summary>
        /// The percentages are nullable decimals, so an unset rate stays null rather than 0. There
        /// is no range check, so values above 100 or below 0 are accepted.
        /// </summary>
        public decimal? pis_saidapercpis { get; set; }
        public decimal? pis_saidapercredbcpis { get; set; }
        public decimal? pis_saidaperccofins { get; set; }
        public decimal? pis_saidapercredbccofins { get; set; }
        public decimal? pis_entradapercpispf { get; set; }
        public decimal? pis_entradapercredbcpispf { get; set; }
        public decimal? pis_entradapercpispj { get; set; }
        public decimal? pis_entradapercredbcpispj { get; set; }
        public decimal? pis_entradaperccofinspf { get; set; }
        public decimal? pis_entradapercredbccofinspf { get; set; }
        public decimal? pis_entradaperccofinspj { get; set; }
        public decimal? pis_entradapercredbccofinspj { get; set; }
        /// <summary>
        /// pis_ativo is a non-nullable bool, so it defaults to false.
        /// </summary>
        public bool pis_ativo { get; set; }
    }
}
