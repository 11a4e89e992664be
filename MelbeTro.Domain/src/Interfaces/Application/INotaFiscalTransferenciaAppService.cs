/*
 * Declares the contract for transfer invoices. Creating and editing take an untyped object plus
 * the location code, and both return a NotaFiscal entity. Listing and counting share the same
 * filter parameters. IncluirEntrada works from an existing invoice code.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotaFiscalTransferenciaAppService
    {
        NotaFiscal Incluir(object notaFiscalTransferencia, long codigoLocal);
        NotaFiscal Editar(object notaFiscalTransferencia, long codigoLocal);
        /// <summary>
        /// The paging arguments pagina and nroRegistros are optional. TotalRegistros takes the same
        /// filters without ordering or paging, so a caller can request one page and the total
        /// separately.
        /// </summary>
        IQueryable<ListaNotaFiscalDTO> Listar(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, TipoNFe tipoNFTransferencia,
                                                    string status = null, string situacao = null, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null);
        IEnumerable<NotaFiscalTransferenciaDTO> DadosNotaFiscal(long codigoLocal, long codigoNotaFiscal);
        IQueryable<ListaItensNotaFiscalDTO> ListarItensNotaFiscal(long codigoNotaFiscal);
        /// <summary>
        /// codigoSerie defaults to null when the caller omits it.
        /// </summary>
        NotaFiscal IncluirEntrada(long codigoLocal, long codigoNotaFiscal, long? codigoSerie = null);
        int TotalRegistros(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, TipoNFe tipoNFTransferencia,
                            string status = null, string situacao = null, string filtro = null);
    }
}
