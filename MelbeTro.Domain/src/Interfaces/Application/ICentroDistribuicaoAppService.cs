/*
 * Distribution centers are stored as Local entities: list them per company, add or edit them from
 * API data, and check by company and CNPJ whether one exists.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICentroDistribuicaoAppService
    {
        IQueryable<Local> ListarCentroDistribuicaoEmpresa(int codigoEmpresa, string filtro = null, bool apenasAtivas = false);
        Local Incluir(int codigoEmpresa, DTO.API.CentroDistribuicao dados);
        Local Editar(int codigoEmpresa, DTO.API.CentroDistribuicao dados);
        bool VerificarCentroExistente(long codigoEmpresa, string cnpjLocal);
    }
}
