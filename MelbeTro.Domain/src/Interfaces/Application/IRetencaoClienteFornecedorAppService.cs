/*
 * Contract for client and supplier retentions. Incluir takes and returns a whole list of API DTOs,
 * while Editar handles one item and returns the entity. cli_id is nullable.
 */
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRetencaoClienteFornecedorAppService
    {
        List<DTO.API.RetencaoClienteFornecedor> Incluir(long? cli_id, List<DTO.API.RetencaoClienteFornecedor> ret);

        RetencaoClienteFornecedor Editar(long? cli_id, DTO.API.RetencaoClienteFornecedor ret);

        bool Excluir(long id);

        IQueryable<RetencaoClienteFornecedor> Listar(string filtro = null);
    }
}
