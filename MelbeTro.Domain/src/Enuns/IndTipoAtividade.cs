/*
 * Activity type: industrial or equivalent is 0, the default; all others are 1.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndTipoAtividade
    {
        IndustrialOuEquiparado = 0,
        Outros = 1,

    }
}
