/*
 * Maps a faturamento amount to a decimal percentage rate.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFaixaSimplesNacionalAppService
    {
        decimal RetornaPercentualAliquota( decimal faturamento );
    }
}
