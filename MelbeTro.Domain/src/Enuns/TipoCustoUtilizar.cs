/*
 * Which cost to use, numbered 0 to 4: average, informed, last purchase, without ICMS or with ICMS;
 * average is the default.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoCustoUtilizar
    {
        [Description("Custo Médio")]
        CustoMedio = 0,

        [Description("Custo Informado")]
        CustoInformado = 1,

        [Description("Última Compra")]
        UltimaCompra = 2,

        [Description("Sem ICMS")]
        SemICMS = 3,

        [Description("Com ICMS")]
        ComICMS = 4
    }
}
