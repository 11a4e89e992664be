/*
 * Returns the additional fields that belong to one transporter, using a repository built on a new
 * context for each call.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class TransportadorCampoAdicionalAppService : ITransportadorCampoAdicionalAppService
    {
        public IQueryable<TransportadorCampoAdicional> Listar(long codigoTransportador)
        {
            TransportadorCampoAdicionalRepository transportadorCampoAdicionalRepository = new TransportadorCampoAdicionalRepository(new MelbeTroContext());
            // The result stays an IQueryable, so the caller can add more query operators to it.
            return transportadorCampoAdicionalRepository.Consultar(t => t.trn_id == codigoTransportador);
        }
    }
}
