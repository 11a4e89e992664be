/*
 * Sex of a person: male (1) or female (2).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum Sexo
    {
        [Description("Masculino")]
        Masculino = 1,
        [Description("Feminino")]
        Feminino = 2
    }
}
