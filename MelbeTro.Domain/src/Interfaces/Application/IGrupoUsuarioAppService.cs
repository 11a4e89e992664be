using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IGrupoUsuarioAppService
    {
        /// <summary>
        /// Lista todos os grupos de usuario
        /// </summary>
        IQueryable<GrupoUsuario> Listar(int codigoEmpresa, string filtro = null);

        /// <summary>
        /// Lista os usuarios relacionados ao grupo
        /// </summary>
        IQueryable<MelbeTro.Domain.Entities.Usuario> ListarUsuarios(int codigoEmpresa, long grupoId);

        /// <summary>
        /// Inclui uma novo GrupoUsuario
        /// </summary>
        GrupoUsuario Incluir(int codigoEmpresa, dynamic grupoUsuario);

        /// <summary>
        /// Edita um GrupoUsuario conforme id passado
        /// </summary>
        GrupoUsuario Editar(int codigoEmpresa, dynamic grupoUsuario);

        /// <summary>
        /// Exclui um GrupoUsuario conforme id passado
        /// </summary>
        void Excluir(long codigoGrupoUsuario);

        /// <summary>
        /// Returns the access time windows set for a group.
        /// </summary>
        List<UsuarioAcesso> ListaHorariosAcessoGrupo(int codigoEmpresa, long codigoGrupo);
    }
}
