/*
 * Holds one pis_ record for an emp_id: cpc_ code strings and their cpc_descr texts in mirrored
 * sets for saida, entrada pf and entrada pj, each for pis and for cofins, plus nullable
 * percentages under the same split.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations;
namespace MelbeTro.Domain.DTO
{
    public class TributacaoPisCofinsDTO
    {
        public long pis_id { get; set; }

        public int emp_id { get; set; }

        public int? nat_id { get; set; }

        public string nat_descricao { get; set; }

        public string pis_descricao { get; set; }

        /// <summary>
        /// Each code has a matching cpc_descr property; they are separate strings, so changing one
        /// leaves the other as it was.
        /// </summary>
        public string cpc_saidacstpis { get; set; }

        public string cpc_entradacstpispf { get; set; }

        public string cpc_entradacstpispj { get; set; }

        public string cpc_saidacstcofins { get; set; }

        public string cpc_entradacstcofinspf { get; set; }

        public string cpc_entradacstcofinspj { get; set; }

        public string cpc_descrsaidacstpis { get; set; }

        public string cpc_descrsaidacstcofins { get; set; }

        public string cpc_descrentradacstpispf { get; set; }

        public string cpc_descrentradacstcofinspf { get; set; }

        public string cpc_descrentradacstpispj { get; set; }

        public string cpc_descrentradacstcofinspj { get; set; }

        /// <summary>
        /// The percentage fields all use the pis_ prefix, including those for cofins, and all are
        /// decimal?, so an unset rate is null rather than 0.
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

        public bool pis_ativo { get; set; }
    }
}
