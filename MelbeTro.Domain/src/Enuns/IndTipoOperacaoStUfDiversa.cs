/*
 * Operation type: fuels and lubricants at 0, direct-billed vehicle leasing at 1.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndTipoOperacaoStUfDiversa
    {
        CombustiveisLubrificantes = 0,
        LeasingVeiculosFaturamentoDireto = 1,
    }
}
