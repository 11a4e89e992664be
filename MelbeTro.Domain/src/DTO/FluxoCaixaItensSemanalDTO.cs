/*
 * One row per span from DataInicialSemana to DataFinalSemana for one nullable
 * CodigoContaGerencial, with four nullable amounts. Both dates are non-nullable and read as
 * DateTime.MinValue when unset.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class FluxoCaixaItensSemanalDTO
    {
        public DateTime DataInicialSemana { get; set; }
        public DateTime DataFinalSemana { get; set; }
        public Int64? CodigoContaGerencial { get; set; }
        public string DescricaoContaGerencial { get; set; }
        public decimal? Valor_ProvisaoReceber { get; set; }
        public decimal? Valor_ProvisaoPagar { get; set; }
        public decimal? Valor_RealizadoEntrada { get; set; }
        public decimal? Valor_RealizadoSaida { get; set; }
    }
}
