/*
 * Declares a listing of a carrier's additional fields, returned as IQueryable by carrier code.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITransportadorCampoAdicionalAppService
    {
        IQueryable<TransportadorCampoAdicional> Listar(long codigoTransportador);
    }
}
