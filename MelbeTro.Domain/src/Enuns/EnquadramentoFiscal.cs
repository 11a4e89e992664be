/*
 * Company tax classification; values start at 0, so a default-initialized field reads as
 * MicroEmpresa.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum EnquadramentoFiscal
    {
        [Description("Microempresa")]
        MicroEmpresa = 0,
        [Description("Empresa de Pequeno Porte")]
        EmpresaPequenoPorte = 1,
        [Description("Empresário Individual")]
        EmpresarioIndividual = 2,
    }
}
