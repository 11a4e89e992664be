/*
 * Declares creating, deleting, editing and listing ModalidadeGrade entities per company.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IModalidadeGradeAppService
    {
        /// <summary>
        /// Incluir and Editar take dynamic input; only Incluir and Excluir take the company id.
        /// </summary>
        ModalidadeGrade Incluir(int empresaId, dynamic modalidadeGrade);
        bool Excluir(int empresaId, long modalidadeGradeId);
        ModalidadeGrade Editar(dynamic modalidadeGrade);
        IQueryable<ModalidadeGrade> ListarModalidade(int codigoEmpresa, string filtro = null);
        IQueryable<ModalidadeGrade> BuscarModalidade(int codigoEmpresa, long modalidadeId);
    }
}
