/*
 * Service document kind: NFSe (1) or NFCom (2).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoProdutoServico
    {
        [Description("NFSe")]
        NFSe = 1,
        [Description("NFCom")]
        NFCom = 2
    }
}
