using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum NFeTipoEvento
    {
        [XmlEnum("110110"), Description("Carta de correção")]
        CartaCorrecao = 110110,
        [XmlEnum("110111"), Description("Cancelamento")]
        Cancelamento = 110111,
        [XmlEnum("110112"), Description("Cancelamento por substituição")]
        CancelamentoPorSubstituicao = 110112,
        [XmlEnum("110140"), Description("EPEC")]
        Epec = 110140,
        [XmlEnum("210200"), Description("Confirmação da operação")]
        ConfirmacaoOperacao = 210200,
        [XmlEnum("210210"), Description("Ciência da operação")]
        CienciaOperacao = 210210,
        [XmlEnum("210220"), Description("Desconhecimento da operação")]
        DesconhecimentoOperacao = 210220,
        [XmlEnum("210240"), Description("Operação não realizada")]
        OperacaoNaoRealizada = 210240
    }
}
