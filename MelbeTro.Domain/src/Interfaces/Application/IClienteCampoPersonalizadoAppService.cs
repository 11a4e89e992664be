/*
 * Lists a customer's custom field values by customer code.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IClienteCampoPersonalizadoAppService
    {
        IQueryable<ClienteCampoPersonalizado> Listar(long codigoCliente);
    }
}
