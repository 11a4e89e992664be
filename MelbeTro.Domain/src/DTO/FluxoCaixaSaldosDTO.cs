/*
 * Ties one ContaCorrente to a CodigoLocal with three nullable balances. Saldo, SaldoConta and
 * SaldoInicial are set separately, and nothing here derives one from another.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class FluxoCaixaSaldosDTO
    {
        public Int64 CodigoLocal { get; set; }
        public Int64 ContaCorrente { get; set; }
        public String NomeContaCorrente { get; set; }
        public decimal? Saldo { get; set; }
        public decimal? SaldoConta { get; set; }
        public decimal? SaldoInicial { get; set; }
    }
}
