/*
 * Distribution codes 1 to 4 saying who distributes the boleto, each number matching the leading
 * digit of its label.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum BoletoDistribuicao
    {
        [Description("1 - Banco Distribui")]
        BancoDistribui = 1,
        [Description("2 - Cliente Distribui")]
        ClienteDistribui = 2,
        [Description("3 - Banco envia e-mail")]
        BancoEnviaEmail = 3,
        [Description("4 - Banco envia SMS")]
        BancoEnviaSMS = 4
    }
}
