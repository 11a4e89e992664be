/*
 * Application service contract for removing a conditional-sale item by the long code it receives.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IVendaCondicionalItemAppService
    {
        bool Excluir(long codigoVenda);
    }
}
