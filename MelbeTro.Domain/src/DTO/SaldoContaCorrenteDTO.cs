/*
 * Wraps one nullable saldo, so null stays distinct from 0.
 */
namespace MelbeTro.Domain.DTO
{
    public class SaldoContaCorrenteDTO
    {
        public decimal? saldo { get; set; }
    }
}
