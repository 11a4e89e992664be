/*
 * Event reception kinds numbered 0 to 4; Nenhum, which is 0, means none and is the default.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoRecepcaoEvento
    {
        Nenhum = 0,
        Cancelamento = 1,
        CartaCorrecao = 2,
        Epec = 3,
        ManifestacaoDestinatario = 4
    }
}
