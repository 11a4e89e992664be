/*
 * Who contracts or provides the freight for a shipment. The XmlEnum codes equal the numeric
 * values.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum ModalidadeFrete
    {
        [XmlEnum("0"), Description("Contratação do frete por conta do remetente (CIF)")]
        ContratacaoPorContaDoRemetente = 0,
        [XmlEnum("1"), Description("Contratação do frete por conta do destinatário (FOB)")]
        ContratacaoPorContaDoDestinatario = 1,
        [XmlEnum("2"), Description("Contratação do frete por conta de terceiros")]
        ContratacaoPorContaDeTerceiros = 2,
        [XmlEnum("3"), Description("Transporte próprio por conta do remetente")]
        ProprioPorContaDoEmitente = 3,
        [XmlEnum("4"), Description("Transporte próprio por conta do destinatário")]
        ProprioPorContaDoDestinatario = 4,
        /// <summary>
        /// The codes jump from 4 to 9, so a range check of 0 to 5 would miss
        /// SemOcorrenciaTransporte, which means no transport at all.
        /// </summary>
        [XmlEnum("9"), Description("Sem ocorrência de transporte")]
        SemOcorrenciaTransporte = 9
    }
}
