/*
 * One period entry: a nullable Mes, a DateTime DataInicial beside the string DataBaseInicio and
 * DataBaseFim, and four nullable amounts.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class FluxoCaixaContaGerencialItemMesDTO
    {
        public int? Mes { get; set; }
        public string DataBaseInicio { get; set; }
        public DateTime DataInicial { get; set; }
        public string DataBaseFim { get; set; }
        /// <summary>
        /// Sums of these need null handling, because 5m + (decimal?)null is null.
        /// GetValueOrDefault() keeps a total numeric.
        /// </summary>
        public decimal? Valor_ProvisaoReceber { get; set; }
        public decimal? Valor_ProvisaoPagar { get; set; }
        public decimal? Valor_RealizadoEntrada { get; set; }
        public decimal? Valor_RealizadoSaida { get; set; }
    }
}
