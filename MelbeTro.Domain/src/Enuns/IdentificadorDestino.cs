/*
 * Internal, interstate or foreign operation, numbered 1 to 3 as in DestinoOperacao but without
 * XmlEnum text.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IdentificadorDestino
    {
        [Description("Operação interna")]
        OperacaoInterna = 1,
        [Description("Operação interestadual")]
        OperacaoInterestadual = 2,
        [Description("Operação com exterior")]
        OperacaoExterior = 3
    }
}
