/*
 * Incluir and Editar take an API Hotel DTO with the company code, Excluir reports a bool, and
 * Listar returns a queryable page of HotelDTO.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IHotelAppService
    {
        bool Excluir(long codigoHotel);

        Hotel Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.Hotel hotel);

        Hotel Editar(int codigoEmpresa, MelbeTro.Domain.DTO.API.Hotel hotel);

        /// <summary>
        /// hotelAtivo is a nullable int, not a bool.
        /// </summary>
        IQueryable<HotelDTO> Listar(long emp_id, string filtro = null, int? hotelAtivo = null, string ordem = null, int? pagina = null, int? nroRegistros = null);
    }
}
