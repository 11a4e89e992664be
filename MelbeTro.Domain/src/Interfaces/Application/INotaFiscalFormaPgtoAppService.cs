/*
 * Declares creating the NotaFiscalFormaPgto rows of a note from a DTO, from imported XML billing
 * data, or for an entry note; each method returns a List<NotaFiscalFormaPgto>.
 */
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotaFiscalFormaPgtoAppService
    {
        List<NotaFiscalFormaPgto> Incluir(NotaFiscal NotaFiscal, DTO.API.NotaFiscal formaPgtoNotaFiscal);

        List<NotaFiscalFormaPgto> IncluirFormaPgtoImportacaoXML(NotaFiscal notaFiscal, List<DTO.API.NotaFiscalEntradaXML.FaturamentoNotaEntradaDTO> dadosPagamento);
        List<NotaFiscalFormaPgto> IncluirEntrada(NotaFiscal notaF, DTO.API.NotaFiscal notaFiscal);
    }
}
