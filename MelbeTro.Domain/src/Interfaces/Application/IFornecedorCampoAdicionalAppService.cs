using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFornecedorCampoAdicionalAppService
    {
        /// <summary>
        /// Lista os campos adicionais de um fornecedor
        /// </summary>
        IQueryable<FornecedorCampoAdicional> Listar(long codigoFornecedor);
    }
}
