/*
 * Declares creating a NotaFiscal from DTO.API.NotaFiscalEntrada or DTO.API.NotaFiscalEntradaXML,
 * and validating or loading an NFe by its text or by chaveNfe.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotaFiscalEntradaAppService
    {

        NotaFiscal Incluir(int codigoEmpresa, long codigoLocal, DTO.API.NotaFiscalEntrada notaFiscal);

        NotaFiscal IncluirNotaEntrada(int codigoEmpresa, long codigoLocal, DTO.API.NotaFiscalEntradaXML notaEntrada);

        NotaFiscalDTO ValidarNfe(string notaFiscal, long codigoLocal);
        NotaFiscalDTO CarregarNfe(string chaveNfe, long codigoLocal);

        /// <summary>
        /// CarregarNfeGW and ValidarXML return NotaFiscalEntradaDTO instead of NotaFiscalDTO.
        /// </summary>
        NotaFiscalEntradaDTO CarregarNfeGW(string chaveNfe, long codigoLocal);

        NotaFiscalEntradaDTO ValidarXML(string notaFiscal, long codigoLocal);
        
    }
}
