/*
 * Buyer presence for an operation: not applicable (0), in-person, internet, telephone, NFC-e home
 * delivery and in-person off-site (1 to 5), plus other remote (9).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndicadorPresenca
    {
        [Description("Não se aplica")]
        NaoAplica = 0,
        [Description("Operação presencial")]
        OperacaoPresencial = 1,
        [Description("Operação não presencial, pela Internet")]
        OperacaoNaoPresencialInternet = 2,
        [Description("Operação não presencial, Teleatendimento")]
        OperacaoNaoPresencialTeleatendimento = 3,
        [Description("NFC-e em operação com entrega a domicílio")]
        NFCeOperacaoEntregaDomicilio = 4,
        [Description("Operação presencial, fora do estabeleciomento")]
        OperacaoPresencialForaEstabelecimento = 5,
        /// <summary>
        /// The jump from 5 to 9 leaves 6 to 8 unnamed, so a range check of 0 to 5 would exclude
        /// this member.
        /// </summary>
        [Description("Operação não presencial, outros")]
        OperacaoNaoPresencialOutros = 9,
    }
}
