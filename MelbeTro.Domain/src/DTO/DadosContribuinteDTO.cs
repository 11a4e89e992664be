/*
 * Holds emp_ and loc_ values side by side with an est_sigla string; every member is a plain
 * auto-property with no logic or checks.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class DadosContribuinteDTO
    {
        public Int32 emp_id { get; set; }

        public int emp_regimetributario { get; set; }
        
        public int emp_enquadramentofiscal { get; set; }

        public Int64 loc_id { get; set; }

        public Int32 loc_tipocontribuinte { get; set; }

        /// <summary>
        /// Null here is distinct from a stored zero.
        /// </summary>
        public decimal? loc_percaliquotaissqn { get; set; }

        public String est_sigla { get; set; }
    }
}
