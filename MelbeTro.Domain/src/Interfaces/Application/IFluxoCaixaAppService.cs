/*
 * Lists cash flow for a location and company, returning FluxoCaixaDTO sequences.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFluxoCaixaAppService
    {
        /// <summary>
        /// The daily listing takes a date range plus integer codes for period, presentation and
        /// organisation.
        /// </summary>
        IEnumerable<FluxoCaixaDTO> ListarDiarioLocal(long codigoLocal, int codigoEmpresa, int fluxoCaixaPeriodo, DateTime fluxoCaixaDataInicial, DateTime fluxoCaixaDataFinal, int fluxoCaixaApresentacao, int fluxoCaixaOrganizacao);

        /// <summary>
        /// The annual variant bounds the range by start and end years instead of dates.
        /// </summary>
        IEnumerable<FluxoCaixaDTO> ListarAnualLocal(long codigoLocal, int codigoEmpresa, int fluxoCaixaPeriodo, int fluxoCaixaAnoInicial, int fluxoCaixaAnoFinal, int fluxoCaixaApresentacao, int fluxoCaixaOrganizacao);

        /// <summary>
        /// The synthetic variant takes only the date range, with no period, presentation or
        /// organisation codes.
        /// </summary>
        IEnumerable<FluxoCaixaDTO> ListaDiarioLocalSintetico(long codigoLocal, int codigoEmpresa, DateTime fluxoCaixaDataInicial, DateTime fluxoCaixaDataFinal);
    }
}
