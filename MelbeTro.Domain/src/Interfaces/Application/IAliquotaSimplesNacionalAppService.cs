/*
 * Simples Nacional rate service per company and month, taking API DTOs and returning entities;
 * both namespaces define AliquotaSimplesNacional, so each use is qualified.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IAliquotaSimplesNacionalAppService
    {
        #region Métodos

        Entities.AliquotaSimplesNacional Incluir(int codigoEmpresa, DTO.API.AliquotaSimplesNacional aliquota);
        Entities.AliquotaSimplesNacional Editar(int codigoEmpresa, DTO.API.AliquotaSimplesNacional aliquota);
        AliquotaSimplesNacionalDTO Listar(int codigoEmpresa, int mes, int ano);
        /// <summary>
        /// Arguments here go month, year, company, unlike Listar, which takes the company first.
        /// </summary>
        Entities.AliquotaSimplesNacional Buscar(int mes, int ano, int codigoEmpresa);

        RetornoHttp<Entities.AliquotaSimplesNacional> BuscarTodos(int codigoEmpresa, int pagina, int nroregistro, string ordem);

        #endregion
    }
}
