/*
 * Contract exposing one parameterless boolean method named teste.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IProdutoImagemAppService
    {
        bool teste();
    }
}
