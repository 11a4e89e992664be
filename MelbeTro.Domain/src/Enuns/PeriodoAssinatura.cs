/*
 * Subscription period where each value is its length in months. For example, Trimestral = 3 stands
 * for three months.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum PeriodoAssinatura
    {
        [Description("Mensal")]
        Mensal = 1,
        [Description("Trimestral")]
        Trimestral = 3,
        [Description("Semestral")]
        Semestral = 6,
        [Description("Anual")]
        Anual = 12
    }
}
