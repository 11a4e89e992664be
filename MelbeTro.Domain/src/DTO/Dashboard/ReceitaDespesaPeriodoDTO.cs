/*
 * Defines four result shapes that share receita, despesa and resultado decimal values. Each is
 * keyed by a different label: a date plus period string, a conta_gerencial, a category, or only a
 * tipo_conta.
 */
using System;

namespace MelbeTro.Domain.DTO.Dashboard
{
    public class ReceitaDespesaPeriodoDTO
    {
        public DateTime data { get; set; }
        public decimal vlr_total_receita { get; set; }
        public decimal vlr_total_despesa { get; set; }
        /// <summary>
        /// vlr_resultado is its own settable value; none of these classes derives it from receita
        /// and despesa.
        /// </summary>
        public decimal vlr_resultado { get; set; }
        public string periodo { get; set; }
    }

    public class ResultadoContaGerencialDTO
    {
        public decimal vlr_total_receita { get; set; }
        public decimal vlr_total_despesa { get; set; }
        public decimal vlr_resultado { get; set; }
        public string conta_gerencial { get; set; }
    }

    public class ResultadoCategoriaDTO
    {
        public decimal vlr_total_receita { get; set; }
        public decimal vlr_total_despesa { get; set; }
        public decimal vlr_resultado { get; set; }
        public string categoria_conta_gerencial { get; set; }
    }

    public class ResultadoTipoContaDTO
    {
        public decimal vlr_resultado { get; set; }
        public string tipo_conta { get; set; }
    }
}
