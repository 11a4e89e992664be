/*
 * Role a person plays in a record, numbered 1 to 5: customer, supplier, employee, salesperson or
 * carrier.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum PessoaPerfilCPR
    {
        [Description("Cliente")]
        Cliente = 1,
        [Description("Fornecedor")]
        Fornecedor = 2,
        [Description("Funcionário")]
        Funcionario = 3,
        [Description("Vendedor")]
        Vendedor = 4,
        [Description("Transportador")]
        Transportador = 5
    }
}
