/*
 * Declares creating NotaFiscalItem rows for a note from a DTO or, for an entry note, from XML data
 * together with its Fornecedor and parsed nfeProc.
 */
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotaFiscalItemAppService
    {
        List<NotaFiscalItem> Incluir(int codigoEmpresa, NotaFiscal notaFiscal, DTO.API.NotaFiscal dadosNotaFiscal);
        /// <summary>
        /// Returns void, unlike the other two methods, which return the item list.
        /// </summary>
        void IncluirItensNotaEntradaXML(int codigoEmpresa, NotaFiscal notaF, Fornecedor fornecedor, DTO.API.NotaFiscalEntradaXML notaEntrada, Entities.NFe.nfeProc _nfe);
        List<NotaFiscalItem> IncluirItemEntrada(int codigoEmpresa, NotaFiscal notaFiscal, DTO.API.NotaFiscal dadosNf);
    }
}
