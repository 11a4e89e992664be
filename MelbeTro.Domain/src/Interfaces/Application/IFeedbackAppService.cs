using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// Feedback is created per company and user from an untyped payload.
    /// </summary>
    public interface IFeedbackAppService
    {
        /// <summary>
        /// Lista todos os Feedbacks cadastradas no sistema
        /// </summary>
        IQueryable<Feedback> ListarTodos();
       
        /// <summary>
        /// Inclui um novo Feedback
        /// </summary>
        Feedback Incluir(int codigoEmpresa, long codigoUsuario, dynamic dados);


    }
}
