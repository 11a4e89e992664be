/*
 * Declares one operation that takes an invoice id and API carrier data and returns an NfTransporte
 * entity.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotaFiscalTransportadoraAppService
    {
        NfTransporte Incluir(long NotaFiscalId, NotaFiscalTransportadora dadosTransportadora);
    }
}
