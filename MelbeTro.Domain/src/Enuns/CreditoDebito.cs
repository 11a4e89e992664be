using System.ComponentModel;
namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Crédito ou Débito
    /// </summary>
    public enum CreditoDebito
    {
        /// <summary>
        /// Crédito
        /// </summary>
        [Description("Crédito")]
        Credito = 2,
        /// <summary>
        /// Debito
        /// </summary>
        [Description("Debito")]
        Debito = 1,
    }
}
