/*
 * Contract for restaurants: add and edit from an API DTO per company, delete by code with a
 * boolean result, and list as DTOs. The list takes optional filter, int status, ordering and
 * paging.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRestauranteAppService
    {
        bool Excluir(long codigoRestaurante);
        Restaurante Incluir(int codigoEmpresa, DTO.API.Restaurante restaurante);
        Restaurante Editar(int codigoEmpresa, DTO.API.Restaurante restaurante);
        IQueryable<RestauranteDTO> Listar(long emp_id, string filtro = null, int? restauranteAtivo = null, string ordem = null, int? pagina = null, int? nroRegistros = null);
    }
}
