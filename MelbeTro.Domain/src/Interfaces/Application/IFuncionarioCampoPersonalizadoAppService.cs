using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFuncionarioCampoPersonalizadoAppService
    {
        /// <summary>
        /// Lista os campos personalizados de um funcionario
        /// </summary>
        IQueryable<FuncionarioCampoPersonalizado> Listar(long codigoFuncionario);
    }
}
