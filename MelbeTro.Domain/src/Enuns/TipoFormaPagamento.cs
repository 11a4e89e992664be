/*
 * Payment form: cash (0, the default) or on credit terms (1).
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoFormaPagamento
    {
        AVista = 0,
        APrazo = 1
    }
}
