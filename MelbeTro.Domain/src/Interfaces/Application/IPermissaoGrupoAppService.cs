/*
 * Declares group permission management: listing per company and user group, lookup and deletion by
 * Guid, and create and edit from dynamic payloads. Only creation also takes the company code.
 */
using System;
using System.Linq;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPermissaoGrupoAppService
    {
        IQueryable<PermissaoGrupo> Listar(int codigoEmpresa, long codigoGrupoUsuario);
        PermissaoGrupo BuscarPorId(Guid idPermissaoGrupo);
        PermissaoGrupo Incluir(int codigoEmpresa, dynamic dadosPermissaoGrupo);
        PermissaoGrupo Editar(dynamic dadosPermissaoGrupo);
        void Excluir(Guid idPermissaoGrupo);
    }
}
