/*
 * Contract for prospect negotiation proposals identified by Guid: fetch, create from a dynamic
 * payload, and change or read the status.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPropostaNegociacaoProspectAppService
    {
        PropostaNegociacaoProspect BuscarPorId(Guid idPropostaNegociacaoProspect);

        PropostaNegociacaoProspect Incluir(dynamic dadosPropostaNegociacaoProspect);

        void AlterarStatusProposta(Guid idPropostaNegociacaoProspect, StatusPropostaNegociacaoProspect status);

        /// <summary>
        /// Returns the status as a nullable int, not as the enum that AlterarStatusProposta
        /// accepts.
        /// </summary>
        int? StatusProposta(Guid idPropostaNegociacaoProspect);
    }
}
