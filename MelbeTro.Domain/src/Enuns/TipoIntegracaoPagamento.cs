/*
 * Payment integration kind, integrated (1) or not integrated (2), serialized as digits.
 */
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoIntegracaoPagamento
    {
        [XmlEnum("1")]
        TipIntegradoAutomacao = 1,
        [XmlEnum("2")]
        TipNaoIntegrado = 2,
    }
}
