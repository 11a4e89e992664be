/*
 * Recipient manifestation kinds numbered 0 to 3; CienciaEmissao is the default.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoManifesto
    {
        CienciaEmissao = 0,
        ConfirmacaoOperacao = 1,
        OperacaoNaoRealizada = 2,
        DesconhecimentoOperacao = 3
    }
}
