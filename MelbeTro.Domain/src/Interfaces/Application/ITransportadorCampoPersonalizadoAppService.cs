/*
 * Declares a listing of a carrier's custom fields, returned as IQueryable by carrier code.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITransportadorCampoPersonalizadoAppService
    {
        IQueryable<TransportadorCampoPersonalizado> Listar(long codigoTransportador);
    }
}
