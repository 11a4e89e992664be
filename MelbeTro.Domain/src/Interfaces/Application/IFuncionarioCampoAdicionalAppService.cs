using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFuncionarioCampoAdicionalAppService
    {
        /// <summary>
        /// Lista os campos adicionais de um funcionario
        /// </summary>
        IQueryable<FuncionarioCampoAdicional> Listar(long codigoFuncionario);
    }
}
