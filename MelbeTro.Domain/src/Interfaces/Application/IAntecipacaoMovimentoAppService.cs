/*
 * Reverses advance movements for an invoice id, which may be null.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IAntecipacaoMovimentoAppService
    {
        bool EstornaMoEstornarMovimentoAntecipacao(long? idNotaFiscal);
    }
}
