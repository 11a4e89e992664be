/*
 * Contract listing LC116 services as DTOs. The filter string has no default.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IServicoLc116AppService
    {
        IQueryable<ServicoLc116DTO> ListarTodos(string filtro);
    }
}
