/*
 * Declares how vendedores are listed, linked to and unlinked from a price list; both write methods
 * return the ListaPreco entity.
 */
using System.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IListaPrecoVendedorAppService
    {

        IQueryable<ListaPrecoVendedoresDTO> ListarVendedores(long codigoLista, string filtro);

        ListaPreco Incluir(long codigoListaPreco, long codigoVendedor);

        /// <summary>
        /// codigoVendedor is nullable here, unlike in Incluir.
        /// </summary>
        ListaPreco Excluir(long codigoListaPreco, long? codigoVendedor);
    }
}
