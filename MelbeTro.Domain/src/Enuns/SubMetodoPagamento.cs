/*
 * Payment sub-methods numbered 1 to 6, with English member names paired with Portuguese labels; no
 * member is 0, so default(SubMetodoPagamento) matches none.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum SubMetodoPagamento
    {
        [Description("A Vista")]
        Full_Payment = 1,
        [Description("Pre Datado")]
        Predated_Debit = 2,
        [Description("Parcelado")]
        Financed_Debit = 3,
        [Description("Parcelado Lojista")]
        Financed_no_Fees = 4,
        [Description("Parcelado Administradora")]
        Financed_with_Fees = 5,
        [Description("Recorrente")]
        Recurrent = 6
    }

}
