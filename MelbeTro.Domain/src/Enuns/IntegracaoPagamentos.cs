/*
 * Payment integration choice. Zero means none, and values 1 to 3 select TEF, an integrated POS
 * terminal or a third kind.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum IntegracaoPagamentos
    {
        [Description("Nenhuma")]
        Nenhuma = 0,
        [Description("TEF")]
        Tef = 1,
        [Description("POS integrado")]
        PosIntegrado = 2,
        [Description("Payer")]
        Payer = 3
    }
}
