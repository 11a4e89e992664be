using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IListaPrecoClienteAppService
    {
        /// <summary>
        /// Retorna a lista de cliente de uma determinada lista , baseado no parametro ID passado
        /// </summary>
        IQueryable<ListaPrecoClienteDTO> ListarClientes(long codigoLista, string filtro);

        /// <summary>
        /// Links a client to a price list and returns the list.
        /// </summary>
        ListaPreco Incluir(long codigoListaPreco, long codigoCliente);
        /// <summary>
        /// The client is nullable here, unlike in Incluir.
        /// </summary>
        ListaPreco Excluir(long codigoListaPreco, long? codigoCliente);

    }
}
