/*
 * Records one run: its time, its user, two groups of three amounts, and the joined
 * bce_nomecredenciadora and bnd_nome.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class HistoricoConciliacaoCartaoDTO
    {
        public long hcc_id { get; set; }
        public long bce_id { get; set; }
        public long usu_id { get; set; }
        public DateTime hcc_datahoraconciliacao { get; set; }
        /// <summary>
        /// Non-nullable decimals that read 0 when unset. Nothing here derives the third amount of a
        /// group from the other two.
        /// </summary>
        public decimal hcc_totalbrutodebito { get; set; }
        public decimal hcc_taxadebito { get; set; }
        public decimal hcc_totalliquidodebito { get; set; }
        public decimal hcc_totalbrutocredito { get; set; }
        public decimal hcc_taxacredito { get; set; }
        public decimal hcc_totalliquidocredito { get; set; }
        public string hcc_observacao { get; set; }
        public string bce_nomecredenciadora { get; set; }
        /// <summary>
        /// bnd_id is int while the other ids are long.
        /// </summary>
        public int bnd_id { get; set; }
        public string bnd_nome { get; set; }

    }
}
