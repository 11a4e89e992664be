/*
 * Declares sales-order operations: paged listing with a matching count, per-order detail, status
 * and evolution summaries, status edits, cancellation, creation, editing, post-invoice situation
 * updates, and CRM views per client or per product. Entity results are written as Entities.Pedido
 * because the unqualified Pedido parameter resolves to an imported DTO type.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.ClienteCRM;
using MelbeTro.Domain.DTO.ProdutoCRM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPedidoAppService
    {
        /// <summary>
        /// Here status is required, while pagina and nroRegistros default to 0. TotalRegistros
        /// repeats these filters without paging or ordering, so a grid can request one page and the
        /// total separately.
        /// </summary>
        IQueryable<ListaPedidoDTO> ListarPedido(int codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal,
                                                string status, string ativoPedido = null, string filtro = null, int pagina = 0, int nroRegistros = 0, string ordem = null, string filtroAdicional = "");

        /// <summary>
        /// Unlike in ListarPedido, the date range and the status are optional here.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null,
                            string status = null, string ativoPedido = null, string filtro = null, string filtroAdicional = "");

        IEnumerable<DTO.PedidoDTO> ListaPedido(long codigoLocal, long codigoPedido);

        /// <summary>
        /// Takes the same company, location, date and activity filters as the listing, but no
        /// paging.
        /// </summary>
        IEnumerable<StatusPedidoDTO> ListarPedidosStatus(int codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, string ativoPedido, string filtro = null);

        IEnumerable<PedidoEvolucaoDTO> ListarEvolucaoPedidos(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal);

        /// <summary>
        /// Status edit and cancellation both take dynamic payloads, so member names are resolved
        /// only at run time.
        /// </summary>
        Entities.Pedido EditarStatusPedido(dynamic pedido);

        Entities.Pedido CancelarPedido(dynamic pedido);

        Entities.Pedido IncluirPedido(Pedido pedido);

        Entities.Pedido EditarPedido(int codigoEmpresa, Pedido pedido);

        /// <summary>
        /// This overload works from the order code and returns only a bool. The next one takes a
        /// dynamic payload and returns the edited entity.
        /// </summary>
        bool EditarSituacaoPedidoAposEmissaoNfe(int codigoEmpresa, long codigoLocal, long codigoPedido);

        /// <summary>
        /// Editar situacao do pedido após emitir a nota fiscal
        /// </summary>
        Entities.Pedido EditarSituacaoPedidoAposEmissaoNfe(int codigoEmpresa, long codigoLocal, dynamic dadosPedido);

        //Retorna os dados dos pedidos para fazer a demonstracao no CRM do Cliente
        DTO.ClienteCRM.PedidoDTO RetornaDadosPedidoCRM(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null);

        //Retorna os dados dos pedidos para fazer a demonstracao no CRM do Produto
        List<DTO.ProdutoCRM.PedidoDTO> RetornaDadosPedidoCRMProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, DateTime? dataInicial = null, DateTime? dataFinal = null);

        /// <summary>
        /// As in the other CRM methods, the date bounds default to null.
        /// </summary>
        List<ListarPedidosAbertosCrmDTO> RetornaDadosPedidosAberto(long codigoLocal, long codigoCliente, DateTime? dataInicial = null, DateTime? dataFinal = null);

    }
}
