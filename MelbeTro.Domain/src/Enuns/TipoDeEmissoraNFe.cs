using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Regime tributário do emitente (loc_regimetributario), na numeração do CRT; 0 quando o
    /// emitente não é pessoa jurídica.
    /// </summary>
    public enum TipoDeEmissoraNFe
    {
        [Description("Não informado")]
        NaoInformado = 0,
        [Description("Simples Nacional")]
        SimplesNacional = 1,
        [Description("Simples Nacional - excesso de sublimite")]
        SimplesNacionalExcessoSublimite = 2,
        [Description("Regime normal")]
        RegimeNormal = 3
    }
}
