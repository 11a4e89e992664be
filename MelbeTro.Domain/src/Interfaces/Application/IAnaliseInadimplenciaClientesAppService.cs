/*
 * Four customer default listings, for crediário, cheques, cards, or all together, each taking a
 * company, a branch list and a base date given as strings. Results are IQueryable, so each query
 * runs only when it is enumerated.
 */
using MelbeTro.Domain.DTO;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IAnaliseInadimplenciaClientesAppService
    {
        IQueryable<AnaliseInadimplenciaClientesDTO> ListarCrediario(int codigoEmpresa, string filiais, string dataBase);
        IQueryable<AnaliseInadimplenciaClientesDTO> ListarCheques(int codigoEmpresa, string filiais, string dataBase);
        IQueryable<AnaliseInadimplenciaClientesDTO> ListarCartoes(int codigoEmpresa, string filiais, string dataBase);
        IQueryable<AnaliseInadimplenciaClientesDTO> ListarTodos(int codigoEmpresa, string filiais, string dataBase);
    }
}
