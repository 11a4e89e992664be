using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFornecedorCampoPersonalizadoAppService
    {
        /// <summary>
        /// Lista os campos personalizados de um fornecedor
        /// </summary>
        IQueryable<FornecedorCampoPersonalizado> Listar(long codigoFornecedor);
    }
}
