using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Fato gerador da operação
    /// </summary>
    public enum TpOperGov
    {
        /// <summary>
        /// Fornecimento
        /// </summary>
        [Description("Fornecimento")]
        [XmlEnum("1")]
        Fornecimento,

        /// <summary>
        /// Recebimento do pagamento, conforme fato gerador do IBS/CBS definido no Art. 10 § 2º
        /// </summary>
        [Description("Recebimento do pagamento, conforme fato gerador do IBS/CBS definido no Art. 10 § 2º")]
        [XmlEnum("2")]
        RecebimentoPagamento
    }
}
