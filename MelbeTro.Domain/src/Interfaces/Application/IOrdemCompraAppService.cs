/*
 * Declares the purchase-order lifecycle: listing, creation, editing, cancellation, receiving,
 * status change, cancelling or reopening a received order, maintenance of a finalized order, and
 * generating a stock entry. Entity results are written as Entities.OrdemCompra to keep them apart
 * from the OrdemCompra parameter type. That parameter type comes from one of the imported DTO
 * namespaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.ProdutoCRM;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IOrdemCompraAppService
    {
        /// <summary>
        /// Each text filter after the date range is optional and defaults to null.
        /// </summary>
        IQueryable<ListaOrdemCompraDTO> Listar(long codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, string status = null, string fornecedor = null, string transportador = null, string filtro = null);

        Entities.OrdemCompra Incluir(long codigoEmpresa, long codigoLocal, long codigoUsuario, OrdemCompra ordemCompra);

        Entities.OrdemCompra Editar(long codigoLocal, OrdemCompra ordemCompra);

        /// <summary>
        /// Cancellation takes a dynamic payload, so member names are checked only at run time. The
        /// received-order variants below take only an order id.
        /// </summary>
        Entities.OrdemCompra CancelarOrdemCompra(dynamic ordemCompra);

        /// <summary>
        /// ReceberOrdemDeCompra and GerarEntradaOrdemCompra share the ReceberOrdemCompra payload
        /// and report the outcome as a bool rather than as an entity.
        /// </summary>
        bool ReceberOrdemDeCompra(long codigoEmpresa, long codigoLocal, ReceberOrdemCompra ordeCompra);

        IQueryable<OrdemCompraFornecedor> ListarOrdemFornecedor(int codigoEmpresa, long codigoLocal, string cpfCnpj);

        Entities.OrdemCompra AlterarStatus(long ordemCompraId);

        Entities.OrdemCompra CancelarOrdemCompraRecebida(long orc_id);

        Entities.OrdemCompra ReabrirOrdemCompraRecebida(long orc_id);

        List<DTO.ProdutoCRM.OrdemCompraDTO> RetornaDadosOrdemCompraCRMProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, DateTime? dataInicial = null, DateTime? dataFinal = null);

        Entities.OrdemCompra ManutencaoOrdemFinalizada(long codigoLocal, OrdemCompra ordemCompra);

        bool GerarEntradaOrdemCompra(int codigoEmpresa, long codigoLocal, ReceberOrdemCompra ordemCompra);
    }
}
