/*
 * Lists a customer's additional field values by customer code.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IClienteCampoAdicionalAppService
    {
        IQueryable<ClienteCampoAdicional> Listar(long codigoCliente);
    }
}
