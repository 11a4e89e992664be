/*
 * Boleto write-off or return codes 1 to 3; each Description begins with the same digit as its
 * value.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum BoletoCodigoBaixa
    {
        [Description("1 - Baixar / Devolver")]
        BaixarDevolver = 1,
        [Description("2 - Não Baixar / Não Devolver")]
        NaoBaixarDevolver = 2,
        [Description("3 - Cancelar Prazo para Baixa / Devolução")]
        CancelarPrazoBaixaDevolucao = 3
    }
}
