/*
 * DANFE print layouts numbered 0 to 6. Each XmlEnum matches the member's value, so XmlSerializer
 * writes that digit. tiSemGeracao, which is 0, means no DANFE is produced.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoImpressao
    {
        [XmlEnum("0")]
        [Description("Sem DANFe")]
        tiSemGeracao = 0,

        [XmlEnum("1")]
        [Description("DANFe Retrato")]
        tiRetrato = 1,

        [XmlEnum("2")]
        [Description("DANFe Paisagem")]
        tiPaisagem = 2,

        [XmlEnum("3")]
        [Description("DANFe Simplificado")]
        tiSimplificado = 3,

        /// <summary>
        /// Values 4 and 5 serve NFC-e, which is either printed or sent as an electronic message.
        /// </summary>
        [XmlEnum("4")]
        [Description("DANFe NFC-e")]
        tiNFCe = 4,

        [XmlEnum("5")]
        [Description("DANFe NFC-e em mensagem eletrônica")]
        tiMsgEletronica = 5,

        [XmlEnum("6")]
        [Description("DANFE Simplificado Tipo 2 (nas condições do Ajuste SINIEF 13/26)")]
        tiSimplificadoTipo2 = 6,
    }
}
