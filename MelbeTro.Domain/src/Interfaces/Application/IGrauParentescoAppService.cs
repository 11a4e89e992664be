using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IGrauParentescoAppService
    {
        /// <summary>
        /// Lista todos os Graus de Parentesco cadastrados no sistema
        /// </summary>
        IQueryable<GrauParentesco> ListarTodos();        
    }
}
