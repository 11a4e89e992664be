/*
 * Inventory cost basis: average (1), last purchase (2) or without ICMS (3).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndCustoInventario
    {
        [Description("Custo Médio")]
        Medio = 1,
        [Description("Custo da Última Compra")]
        UltimaCompra = 2,
        [Description("Custo Sem ICMS")]
        SemIcms = 3,
    }
}
