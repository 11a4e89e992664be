/*
 * Declares price-list item operations: add, edit and remove an item, look up one price, and list
 * items as DTOs.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IListaPrecoItemAppService
    {
        #region Métodos de CRUD

        /// <summary>
        /// A null codigoProdutoGrade adds the product without a grade; the same nullable grade code
        /// is used by BuscarPrecoItem.
        /// </summary>
        ListaPrecoItem Incluir(long codigoListaPreco, long codigoProduto, long? codigoProdutoGrade, decimal valorVenda, decimal? percentualComissao, bool naoCalculaComissao);

        ListaPrecoItem Editar(long codigoItemLista, decimal valorVenda, decimal? percentualComissao, bool naoCalculaComissao);

        /// <summary>
        /// Excluir needs the list code as well as the item code, while Editar finds the item by its
        /// code alone.
        /// </summary>
        ListaPrecoItem Excluir(long codigoLista, long codigoItemLista);

        #endregion

        #region Métodos de Consulta

        ListaPrecoItem BuscarPrecoItem(long codigoListaPreco, long codigoProduto, long? codigoGrade);
        decimal BuscarPrecoPadraoItem(long codigoEmpresa, long codigoLocal, long codigoProduto);

        IEnumerable<ListaPrecoItemDTO> ListarListaPrecoItem(int codigoEmpresa, long? codigoLocal, long? codigoCliente, long? codigoVendedor, long? codigoProduto);
        IQueryable<ListaPrecoItemDTO>   ListarItens(long codigoLista, string filtro);

        #endregion
    }
}
