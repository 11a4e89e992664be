/*
 * Interest, discount and fine kinds numbered 1 to 6, with the received and paid sides as separate
 * members: interest is 1 and 2, discounts are 3 and 4, and fines are 5 and 6.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoJuroDesconto
    {
        [Description("Juros Recebidos")]
        JurosRecebidos = 1,

        [Description("Juros Pagos")]
        JurosPagos = 2,

        [Description("Descontos Obtidos")]
        DescontosObtidos = 3,

        [Description("Descontos Concedidos")]
        DescontosConcedidos = 4,

        [Description("Multas Pagas")]
        MultasPagas = 5,

        [Description("Multas Recebidas")]
        MultasRecebidas = 6
    }
}
