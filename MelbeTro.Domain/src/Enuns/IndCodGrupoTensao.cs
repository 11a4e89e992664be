/*
 * Voltage groups numbered 1 to 14 in list order; the number is the position, not part of the name,
 * so A4 is 5.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndCodGrupoTensao
    {
        A1 = 1,
        A2 = 2,
        A3 = 3,
        A3a = 4,
        A4 = 5,
        AS = 6,
        B1 = 7,
        B1BaixaRenda = 8,
        B2Rural = 9,
        B2Cooperativa = 10,
        B2ServicoPublico = 11,
        B3DemaisClasses = 12,
        B4a = 13,
        B4b = 14
    }
}
