/*
 * Cheque status. AguardandoDeposito (0) is the default, and value 1 is unused, so Disponivel is 2
 * and the members run up to 7.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusCheque
    {
        [Description("Aguardando depósito")]
        AguardandoDeposito = 0,
        [Description("Disponível")]
        Disponivel = 2,
        [Description("Quitado")]
        Quitado = 3,
        [Description("Repassado")]
        Repassado = 4,
        [Description("Devolvido pelo banco")]
        Devolvido = 5,
        [Description("Renegociação")]
        Renegociacao = 6,
        [Description("Não processado")]
        NaoProcessado = 7
    }
}
