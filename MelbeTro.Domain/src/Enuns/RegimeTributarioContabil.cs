/*
 * Accounting tax regime, numbered 1 to 4 with no XML codes: real, presumed or arbitrated profit,
 * or Simples Nacional.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum RegimeTributarioContabil
    {
        [Description("Lucro real")]
        LucroReal = 1,
        [Description("Lucro presumido")]
        LucroPresumido = 2,
        [Description("Simples Nacional")]
        SimplesNacional = 3,
        [Description("Lucro arbitrado")]
        LucroArbitrado = 4
    }
}
