/*
 * Keeps temporary label print data keyed only by codigoLocal: save a DadosImpressao list, read it
 * back, or delete it and get a bool result.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IEtiquetaAppService
    {
        DadosTemporariosEtiqueta SalvarDadosTemporarios(long codigoLocal, List<DadosImpressao> dadosImpressao);

        DadosTemporariosEtiqueta ListarDadosTemporarios(long codigoLocal);

        bool ExcluirDadosTemporarios(long codigoLocal);
    }
}
