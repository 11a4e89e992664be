/*
 * Declares one operation creating a NotaFiscal from a DTO.API.NotaFiscalDebitoCredito.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotaFiscalDebitoCreditoAppService
    {
        NotaFiscal Incluir(DTO.API.NotaFiscalDebitoCredito notaFiscal);
    }
}
