/*
 * Lists the states of an instalment, from open through partial payment and settlement to
 * rescheduling.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum StatusParcela
    {
        /// <summary>
        /// ParcelaAberta is 0, so an unset StatusParcela reads as an open instalment.
        /// </summary>
        ParcelaAberta = 0,
        PagamentoParcial = 1,
        Liquidada = 2,
        Reparcelada = 3
    }
}
