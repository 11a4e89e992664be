/*
 * Declares user permission management, including copying a group's permissions to a user and a
 * page-permission DTO listing per plan and user.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPermissaoUsuarioAppService
    {
        /// <summary>
        /// Listar is overloaded: this one takes no location code, and the next one adds
        /// codigoLocal. Both accept an optional page filter that defaults to null.
        /// </summary>
        IQueryable<PermissaoUsuario> Listar(long codigoUsuario, int codigoEmpresa, string pagina = null);
        IQueryable<PermissaoUsuario> Listar(long codigoUsuario, int codigoEmpresa, long codigoLocal, string pagina = null);
        PermissaoUsuario BuscarPorId(Guid idPermissaoUsuario);
        PermissaoUsuario Incluir(int codigoEmpresa, dynamic dadosPermissaoUsuario);
        /// <summary>
        /// Editing takes the record Guid separately from the dynamic payload.
        /// </summary>
        PermissaoUsuario Editar(Guid idPermissaoUsuario, dynamic dadosPermissaoUsuario);
        /// <summary>
        /// Unlike the group service's Excluir, this one returns the PermissaoUsuario entity.
        /// </summary>
        PermissaoUsuario Excluir(Guid idPermissaoUsuario);
        void AtribuirPermissoesDoGrupoParaUsuario(GrupoUsuario grupoUsuario, List<PermissaoGrupo> listaPermissaoGrupo);
        List<PermissaoPaginasDTO> ListarPermissoesPaginas(long codigoPlano, long codigoUsuario);
    }
}
