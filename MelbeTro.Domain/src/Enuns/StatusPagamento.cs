/*
 * Payment states numbered 1 to 9, with English member names and Portuguese labels in their
 * Description attributes.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusPagamento
    {
        [Description("Aprovado")]
        Approved = 1,
        [Description("Rejeitado")]
        Rejected = 2,
        [Description("Pendente")]
        Pending = 3,
        [Description("Cancelada")]
        Cancelled = 4,
        [Description("Abortada")]
        Aborted = 5,
        [Description("Finalizada")]
        Done = 6,
        [Description("Não Autorizada")]
        Unauthorized = 7,
        /// <summary>
        /// This label repeats the member name as written, with no space.
        /// </summary>
        [Description("PendenteEstorno")]
        PendenteEstorno = 8,
        [Description("Não conciliado")]
        NaoConciliado = 9
    }

}
