/*
 * Electricity consumption classes numbered 1 to 8 in alphabetical order of name, with no
 * attributes.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndClasseConsumoEnergia
    {
        Comercial = 1,
        ConsumoProprio = 2,
        IluminacaoPublica = 3,
        Industrial = 4,
        PoderPublico = 5,
        Residencial = 6,
        Rural = 7,
        ServicoPublico = 8

    }
}
