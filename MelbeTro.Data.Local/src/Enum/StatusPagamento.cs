/*
 * Lists the statuses a payment can take, each with an explicit value.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum StatusPagamento
    {
        /// <summary>
        /// Void is 0, so an unset StatusPagamento field reads as Void.
        /// </summary>
        Void = 0,
        Approved = 1,
        Rejected = 2,
        Pending = 3,
        Cancelled = 4,
        Aborted = 5,
        Done = 6
    }
}
