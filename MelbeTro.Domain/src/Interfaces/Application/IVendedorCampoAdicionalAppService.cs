/*
 * Declares a listing of a seller's additional fields as IQueryable by seller code.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IVendedorCampoAdicionalAppService
    {
        IQueryable<VendedorCampoAdicional> Listar(long codigoVendedor);
    }
}
