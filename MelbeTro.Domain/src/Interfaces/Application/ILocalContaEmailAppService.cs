/*
 * Declares listing, creating, editing and deleting the e-mail accounts of a local.
 */
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ILocalContaEmailAppService
    {
        IQueryable<LocalContaEmailDTO> Listar(long codigoLocal, string filtro = null);
        IQueryable<LocalContaEmailDTO> ListarProvedoresEmail(long codigoLocal, long? codigoEmail,string filtro = null);

        /// <summary>
        /// Incluir and Editar take dynamic, so the fields of contaEmail are only bound at run time.
        /// </summary>
        Entities.ContasEmailLocal Incluir(dynamic contaEmail);
        Entities.ContasEmailLocal Editar(dynamic contaEmail);
        bool Excluir(long codigoEmail);
    }
}
