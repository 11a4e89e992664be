/*
 * Root of a nested shape: CodigoEmpresa, CodigoLocal and NomeLocal, four nullable totals, opening
 * and closing balances, and lists of FluxoCaixaSaldosDTO, FluxoCaixaItensDTO and
 * FluxoCaixaCategoriaDTO. Each category holds its own item list and each item holds per-period
 * entries, so the same Valor_ fields repeat at every level. Nothing here adds the lower levels
 * into the totals above; whoever fills the object must.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class FluxoCaixaDTO
    {
        public int CodigoEmpresa { get; set; }
        public Int64 CodigoLocal { get; set; }
        public string NomeLocal { get; set; }
        public decimal? Valor_ProvisaoReceber { get; set; }
        public decimal? Valor_ProvisaoPagar { get; set; }
        public decimal? Valor_RealizadoEntrada { get; set; }
        public decimal? Valor_RealizadoSaida { get; set; }
        public decimal? Valor_SaldoInicial { get; set; }
        public decimal? Valor_SaldoFinal { get; set; }
        public List<FluxoCaixaSaldosDTO> listaFluxoSaldos { get; set; }
        public List<FluxoCaixaItensDTO> listaFluxoItens { get; set; }
        public List<FluxoCaixaCategoriaDTO> listaFluxoCategoria { get; set; }

        /// <summary>
        /// All three lists start empty, so a new instance can be enumerated or serialized without
        /// null checks.
        /// </summary>
        public FluxoCaixaDTO()
        {
            listaFluxoSaldos = new List<FluxoCaixaSaldosDTO>();
            listaFluxoCategoria = new List<FluxoCaixaCategoriaDTO>();
            listaFluxoItens = new List<FluxoCaixaItensDTO>();
        }
    }
}
