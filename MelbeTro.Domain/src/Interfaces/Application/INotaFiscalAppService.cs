/*
 * Declares the NotaFiscal operations of a local: filtered, paged listing with a matching count,
 * create and edit, cancel, delete, Inutilizar, correction letters, Estorno, XML export, DAV
 * printing, and CRM and sales reports. Typed methods take DTO.API.NotaFiscal, while others take
 * dynamic, so their fields are checked only at run time. Several results are typed object and must
 * be inspected by the caller.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INotaFiscalAppService
    {
        /// <summary>
        /// Both dates must be passed but may be null; every other filter is a string defaulting to
        /// null, and ordem, pagina and nroRegistros shape the page.
        /// </summary>
        IQueryable<ListaNotaFiscalDTO> Listar(long codigoLocal,
                                              DateTime? dataInicial, DateTime? dataFinal,
                                              string status = null, string finalidade = null, string tipoNota = null,
                                              string vendedor = null, string operacaoFiscal = null, string filtro = null,
                                              string formaPagamento = null, string condicaoPagamento = null, string modeloNota = null,
                                              string ordem = null, int? pagina = null, int? nroRegistros = null
                                              , string produtos = null);

        /// <summary>
        /// Takes the same filters as Listar without ordem and paging, so it can give the total
        /// behind a page; here the dates have defaults too.
        /// </summary>
        int TotalRegistros(long codigoLocal,
                            DateTime? dataInicial = null, DateTime? dataFinal = null,
                            string status = null, string finalidade = null, string tipoNota = null,
                            string vendedor = null, string operacaoFiscal = null, string filtro = null,
                            string formaPagamento = null, string condicaoPagamento = null, string modeloNota = null,string produtos = null);

        /// <summary>
        /// ListarRejeitadasInutilizacao needs only the local; ListarNfEmDigitacaoInutilizacao also
        /// takes two nullable dates.
        /// </summary>
        IQueryable<NotaFiscalParaInutilizacaoDTO> ListarRejeitadasInutilizacao(long codigoLocal);
        IQueryable<NotaFiscalParaInutilizacaoDTO> ListarNfEmDigitacaoInutilizacao(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal);

        IEnumerable<NotaFiscalDTO> ListarNotaFiscal(long codigoLocal, long codigoNotaFiscal);

        /// <summary>
        /// IncluirNF and EditarNF take the typed DTO.API.NotaFiscal plus company and local codes;
        /// Incluir and Editar below take dynamic input.
        /// </summary>
        NotaFiscal IncluirNF(int codigoEmpresa, long codigoLocal, DTO.API.NotaFiscal notaFiscal);
        NotaFiscal EditarNF(long codigoEmpresa, long codigoLocal, DTO.API.NotaFiscal notaFiscal);
        
        NotaFiscal Incluir(long codigoLocal, dynamic notaFiscal);

        NotaFiscal Editar(long codigoEmpresa, long codigoLocal, dynamic notaFiscal);

        /// <summary>
        /// Cancelar, ExcluirNfImp, EmitirCartaCorrecao and Correcao receive only the dynamic note,
        /// with no separate local parameter.
        /// </summary>
        object Cancelar(dynamic notaFiscal);

        object ExcluirNfImp(dynamic notaFiscal);
        
        /// <summary>
        /// Takes a list of InutilizacaoNFeDTO requests and the user id, and returns a list of
        /// retInutNFe results.
        /// </summary>
        List<Entities.NFe.Servicos.Inutilizacao.retInutNFe> InutilizarNumeracaoNFe(long codigoLocal, long usuarioId, List<DTO.NFe.InutilizacaoNFeDTO> dadosInutilizacao);

        object EmitirCartaCorrecao(dynamic notaFiscal);

        NotaFiscal Correcao(dynamic notaFiscal);

        object VerificarTempoEmissao(long codigoNotaFiscal);

        /// <summary>
        /// Returns a retEnviNFe from the Autorizacao namespace rather than an object.
        /// </summary>
        Entities.NFe.Servicos.Autorizacao.retEnviNFe Estorno(dynamic notaFiscal);

        string NfeRetornaNota(long idNota);

        string ExportarXml(long codigoLocal, string chaveNfe);

        string NfeRetornaXmlPDV(string chaveNfe);

        VendedorDTO RetornaVendedorNota(long idNota, long idLocal);

        List<DTO.ProdutoCRM.NotaFiscalDTO> RetornaDadosCompraVendaCRMProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, int tiponota, DateTime? dataInicial = null, DateTime? dataFinal = null);

        /// <summary>
        /// Excluir takes only the local and note id; ExcluirNF also takes usuarioLogadoId and a
        /// justificativa.
        /// </summary>
        bool Excluir(long codigoLocal, long notaFiscalId);

        bool ExcluirNF(long codigoLocal, long notaFiscalId, long usuarioLogadoId, string justificativa);

        #region CRM
        /// <summary>
        /// The CRM queries are scoped by local and client with an optional date range;
        /// RetornaTotaisGruposCRM also needs the company.
        /// </summary>
        List<ListaNotasFiscaisClienteCrmDTO> ListaNotasFiscaisClienteCRM(long codigoLocal, long codigoCliente, DateTime? dataInicial = null, DateTime? dataFinal = null);

        List<ListaItensNotasClienteCrmDTO> ListaItensNotasClienteCRM(long codigoLocal, long codigoCliente, DateTime? dataInicial = null, DateTime? dataFinal = null);

        List<ListaTotaisNotaPorGrupoDTO> RetornaTotaisGruposCRM(int codigoEmpresa, long codigoLocal, long codigoCliente, DateTime? dataInicial = null, DateTime? dataFinal = null);
        
        #endregion

        DTO.ProdutoCRM.DadosUltimaCompraVendaCRMDTO RetornaDadosUltimaCompraVendaCRM(long codigoLocal, long codigoProduto, int tiponota);

        List<DTO.Vendas.RetornaVendasVendedorDTO> RetornaVendasVendedor(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null,
                                                                    long? codigoVendedor = null);

        /// <summary>
        /// Same parameters as RetornaItensEtiquetaNota; the two differ only in the DTO type
        /// returned.
        /// </summary>
        List<ListaItensNotaEtiquetaDTO> RetornaItensNotaEntrada(long codigoLocal,
                                                                long idNotaFiscal,
                                                                long codigoListaPreco);

        List<ListaItensNotaEtqDTO> RetornaItensEtiquetaNota(long codigoLocal,
                                                            long idNotaFiscal,
                                                            long codigoListaPreco);

        NotaFiscal IncluirCupomWeb(long codigoLocal, dynamic notaFiscal);

        /// <summary>
        /// Returns the DAV as raw bytes.
        /// </summary>
        byte[] ImprimeDAV(long idNota);
        
        object VerificarTempoEmissaoCupom(long codigoNotaFiscal);

        /// <summary>
        /// Returns a string rather than a number.
        /// </summary>
        string RetornaTicketMedio(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal);

        List<NotaFiscalResumidoDTO> RetornaNotasPorCaixa(long localId, long controleCaixaId, string status = null);

        /// <summary>
        /// Looks a note up by Guid within a local instead of by numeric id.
        /// </summary>
        NotaFiscal BuscarNotaFiscalPorGuid(long codigoLocal, Guid guid);

        bool ExcluirNfImportada(long codigoLocal, long notaFiscalId);

        /// <summary>
        /// Takes the DTO.API.NotaFiscalContingencia shape instead of DTO.API.NotaFiscal.
        /// </summary>
        NotaFiscal EditarNFContingencia(long codigoEmpresa, long codigoLocal, DTO.API.NotaFiscalContingencia notaFiscal);
        NotaFiscal GetNotaFiscal(long codigoLocal, long localId);
    }
}
