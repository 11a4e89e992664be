/*
 * System a record belongs to: ERP (1) or PDV (2).
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum Sistema
    {
        [Description("ERP")]
        Erp = 1,
        [Description("PDV")]
        Pdv = 2
    }
}
