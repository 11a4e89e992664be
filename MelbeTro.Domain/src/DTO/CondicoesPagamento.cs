/*
 * Defines CondicaoPagamento with its own default discount and interest percentages, its
 * FormaPagamento list and a Parcelamento schedule in which each row has a number, a day count and
 * a percentage.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class CondicaoPagamento
    {
        public string cpg_descricao { get; set; }

        public bool cpg_ativo { get; set; }

        public decimal? cpg_descontopadrao { get; set; }

        public decimal? cpg_percentualjuros { get; set; }

        public int cpg_id { get; set; }

        public bool mostraParcela { get; set; }

        public List<FormaPagamento> formasPagamento { get; set; }

        public List<Parcelamento> parcelamento { get; set; }

    }

    public class Parcelamento
    {
        public int pcl_numeroparcela { get; set; }

        public int pcl_numerodias { get; set; }

        /// <summary>
        /// Per-row percentage; this class does not check how the rows of one schedule add up.
        /// </summary>
        public decimal pcl_percparcela { get; set; }
    }
}
