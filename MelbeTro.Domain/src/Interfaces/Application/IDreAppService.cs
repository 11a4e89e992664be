/*
 * Declares Dre listings per empresa, either flat or as DreEstruturadoDTO, each with an optional
 * filter that defaults to null.
 */
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using Newtonsoft.Json;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IDreAppService
    {
        IQueryable<Dre> ListarTodas(int codigoEmpresa, string filtro = null);
        IQueryable<DreEstruturadoDTO> DreEstruturado(int codigoEmpresa, string filtro = null);
    }
}
