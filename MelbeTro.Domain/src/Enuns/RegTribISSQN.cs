/*
 * Special municipal service-tax (ISSQN) regime, numbered 1 to 6: municipal microenterprise,
 * estimate, professional society, cooperative, MEI or ME/EPP.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum RegTribISSQN
    {
        [Description("Microempresa municipal")]
        MicroempresaMunicipal = 1,
        [Description("Estimativa")]
        Estimativa = 2,
        [Description("Sociedade de profissionais")]
        SociedadeProfissionais = 3,
        [Description("Cooperativa")]
        Cooperativa = 4,
        [Description("Microempreendedor individual (MEI)")]
        Mei = 5,
        [Description("Microempresa ou empresa de pequeno porte (ME/EPP)")]
        MeEpp = 6
    }
}
