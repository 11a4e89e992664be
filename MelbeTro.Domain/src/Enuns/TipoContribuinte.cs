/*
 * Taxpayer kinds numbered 1 to 4: commerce, industry, industry-equivalent and service.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoContribuinte
    {
        [Description("Comércio")]
        Comercio = 1,

        [Description("Indústria")]
        Industria = 2,

        [Description("Equiparado Indústria")]
        EquiparadoIndustria = 3,

        [Description("Serviço")]
        Servico = 4

    }
}
