/*
 * Declares the stock service contract, with queries for stock quantities, listings, values and
 * costs, and commands that record entry, exit and inventory movements and return a ProdutoEstoque.
 * Most methods are keyed by location and product codes. Grade, warehouse and sector codes are
 * passed as nullable longs. TotalRegistros takes most of the ListarEstoques filters but no paging
 * or ordering arguments, so a caller can count matching rows separately from fetching one page.
 */
using MelbeTro.Domain.DTO;
using ProdutoCRM = MelbeTro.Domain.DTO.ProdutoCRM;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IEstoqueAppService
    {
        /// <summary>
        /// Returns a sequence, so a single product query can yield several quantity rows.
        /// </summary>
        IEnumerable<QuantidadeEstoqueDTO> ConsultarEstoque(int codigoEmpresa, long codigoLocal, long codigoProduto);

        /// <summary>
        /// Exit carries the invoice number and series. produtoGradeId defaults to null, so callers
        /// without a grade can omit it.
        /// </summary>
        ProdutoEstoque IncluirRegistroSaida(long codigoLocal, long codigoProduto, decimal quantidadeSaida, long? codigoArmazem, long? codigoSetor,
                                            long numeroNota, string serieNota, long? produtoGradeId = null);

        /// <summary>
        /// Entry also takes four nullable cost values. validarQtde defaults to true, so callers
        /// must pass false explicitly to turn it off.
        /// </summary>
        ProdutoEstoque IncluirRegistroEntrada(long codigoLocal, long codigoProduto, decimal quantidadeEntrada, long? codigoArmazem, long? codigoSetor,
                                              long numeroNota, string serieNota, decimal? custoUltimaCompra, decimal? custoMedio, decimal? custoSemIcms, decimal? custoComIcms,
                                              long? codigoProdutoEstoque = null, decimal? custoInformado = null, string justificativaRegistro = null, bool validarQtde = true);


        /// <summary>
        /// Returns IQueryable, so callers can add further query operators before it executes.
        /// pagina, nroRegistros, ordem and tpEstoque are null unless given.
        /// </summary>
        IQueryable<ListaProdutoEstoqueDTO> ListarEstoques(int codigoEmpresa, long codigoLocal, int tipoLista, long? produtoCodigo, long? marcaCodigo, long? grupoCodigo, long? subGrupoCodigo,
                                                                         string produtoCodigoEan, string filtro = null, int? pagina = null, int? nroRegistros = null, string ordem = null, long? tpEstoque = null);

        IEnumerable<ListaProdutoEstoqueDTO> ListarEstoqueArmazem(int codigoEmpresa, long codigoLocal, long produtoCodigo);

        /// <summary>
        /// Inventory records take a dataPosicao and a required justificativa instead of an invoice
        /// number and series.
        /// </summary>
        ProdutoEstoque IncluirRegistroInventario(long codigoLocal, long codigoProduto, decimal quantidadeSaida, long? codigoArmazem, long? codigoSetor, decimal? custoMedio,
                                                 decimal? custoUltimaCompra, decimal? custoComIcms, decimal? custoSemIcms, DateTime dataPosicao, string justificativa, decimal? custoInformado = null);

        IEnumerable<ValorEstoqueLocalDTO> ValorEstoqueLocal(int codigoEmpresa, long codigoLocal);

        IEnumerable<ValorEstoqueGrupoDTO> ValorEstoqueGrupo(int codigoEmpresa, long codigoLocal);

        List<GradeProdutoEstoqueDTO> ListarEstoqueGradesProdutos(int empresaId, long localId, long? produtoId, long? produtoGradeId, string produtoCodigoEan);

        /// <summary>
        /// Needs only the invoice id and reports the outcome as a bool.
        /// </summary>
        bool CancelarEstoqueNota(long idNotaFiscal);
        
        /// <summary>
        /// codigoProduto and codigoEan are both optional, so the product can be identified by
        /// either one.
        /// </summary>
        bool VerificaGradeProdutoApi(int empresaId, long? codigoProduto = null, string codigoEan = null);

        IQueryable<ListaProdutoEstoqueDTO> ListarEstoquesPDV(int codigoEmpresa, long codigoLocal, int tipoLista, long? produtoId = null, string produtoCodigoEan = null,
                                                             string filtro = null);

        RetornoCustosProdutoDTO BuscaCustosProduto(long produtoId, long localId, long? produtoGradeId);

        ValorTotalDTO BuscaEstoqueProduto(long codigoLocal, long codigoProduto, long? codigoGrade = null);
        
        int TotalRegistros(int codigoEmpresa, long codigoLocal, int tipoLista, long? produtoId = null, long? marcaCodigo = null, long? grupoCodigo = null, long? subGrupoCodigo = null, 
                           string produtoCodigoEan = null, string filtro = null);


        /// <summary>
        /// Both dates default to null, so the period bounds are optional.
        /// </summary>
        List<ProdutoCRM.MovimentoEstoqueDTO> RetornaDadosMovimentacaoEstoqueCRMProduto(long codigoLocal, long codigoProduto, DateTime? dataInicial = null, DateTime? dataFinal = null);

        ProdutoConversaoEstoque BuscaProdutoConversaoEstoque(long produtoId);
    }
}
