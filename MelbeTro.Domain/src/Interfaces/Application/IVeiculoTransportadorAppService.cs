/*
 * Declares listing a carrier's vehicles, filtered and by default active only, and saving a vehicle
 * list for a carrier.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IVeiculoTransportadorAppService
    {
        IQueryable<VeiculoTransportadorDTO> ListarVeiculoTransportador(long codigoTransportador, string filtro = null, bool apenasAtivos = true );
        void Salvar(long codTransportador, List<TransportadorVeiculo> listaEnderecos);
    }
}
