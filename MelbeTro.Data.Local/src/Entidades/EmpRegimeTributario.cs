/*
 * Values run from 1 to 3, so a default 0 matches no member.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum EmpRegimeTributario
    {
        SimplesNacional = 1,
        SimplesNacionalExcessoSublimite = 2,
        RegimeNormal = 3
    }
}
