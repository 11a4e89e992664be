/*
 * Registration modes 1 to 3; value 3 is registered collection combined with refusal of automatic
 * debit.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum BoletoRegistro
    {
        [Description("1 - Com Cadastramento (Cobrança Registrada)")]
        ComCadastro = 1,
        [Description("2 - Sem Cadastramento (Cobrança sem Registro)")]
        SemCadastro = 2,
        [Description("3 - Com Cadastramento / Recusa do Débito Automático")]
        ComCadastroRDA = 3
    }
}
