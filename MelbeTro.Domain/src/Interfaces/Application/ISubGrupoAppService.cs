/*
 * Contract for product subgroups per company: list as DTOs or as active entities, add and edit
 * with explicit fields, delete, and search by name.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ISubGrupoAppService
    {
        IQueryable<SubGrupoDTO> Listar(int codigoEmpresa, string filtro = null);

        /// <summary>
        /// grupo is nullable, so the group argument can be left empty. filtro defaults to null.
        /// </summary>
        IQueryable<Subgrupo> ListarAtivos(int codigoEmpresa, long? grupo, string filtro = null);

        Subgrupo Incluir(int codigoEmpresa, long codigoGrupo, string nomeSubGrupo, bool subGrupoAtivo);

        Subgrupo Editar(int codigoEmpresa, long codigoSubGrupo, long codigoGrupo, string nomeSubGrupo, bool subGrupoAtivo);

        bool Excluir(long codigoSubGrupo);

        /// <summary>
        /// Name search among the company's subgroups (the company is on the group).
        /// </summary>
        IQueryable<Subgrupo> BuscarSubGrupo(int codigoEmpresa, string nomeSubgrupo);
    }
}
