/*
 * Declares a listing of a seller's custom fields as IQueryable by seller code.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IVendedorCampoPersonalizadoAppService
    {
        IQueryable<VendedorCampoPersonalizado> Listar(long codigoVendedor);
    }
}
