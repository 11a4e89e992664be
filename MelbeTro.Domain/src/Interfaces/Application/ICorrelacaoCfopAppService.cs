/*
 * Declares a CFOP correlation lookup that returns a string and takes an optional local code. It
 * also declares storing a list of API.CorrelacaoCfop rows for a local.
 */
using System.Collections.Generic;
using API = MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICorrelacaoCFOPAppService
    {
        string CorrelacaoCFOP(int tipoNota, int tipoCorrelacao, string cfpo, long? codigoLocal = null);
        CorrelacaoCfop IncluirCorrelacaoCfopLocal(long codigoLocal, List<API.CorrelacaoCfop> dadosCorrelacao);
    }
}
