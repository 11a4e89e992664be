/*
 * Declares company parameter maintenance from an API DTO and lookup by company code. Both return
 * the Entities type, written qualified because the DTO.API type shares its name.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO.API;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IParametrosEmpresaAppService
    {
        Entities.ParametrosEmpresa ManutencaoParametrosEmpresa(int codigoEmpresa, DTO.API.ParametrosEmpresa parametros);
        Entities.ParametrosEmpresa BuscarParametros(int codigoEmpresa);
    }
}
