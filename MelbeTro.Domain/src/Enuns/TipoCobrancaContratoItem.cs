/*
 * Contract item billing kinds numbered 0 to 3, without Description labels; Normal is the default.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoCobrancaContratoItem
    {
        Normal = 0,
        Bonificacao = 1,
        Brinde = 2,
        Informativo = 3
    }
}
