/*
 * Reads, creates, deletes and lists PermissaoGrupo records through MongoDbRepository, scoped by
 * company and user group. Each method builds its own repository, so no state is shared between
 * calls. Lookup and deletion go by Guid.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class PermissaoGrupoAppService : IPermissaoGrupoAppService
    {
        public PermissaoGrupo BuscarPorId(Guid idPermissaoGrupo)
        {
            var repository = new MongoDbRepository<PermissaoGrupo>();
            return repository.RetornarPorId(idPermissaoGrupo);
        }

        public PermissaoGrupo Editar(dynamic dadosPermissaoGrupo)
        {
            throw new NotImplementedException();
        }

        public void Excluir(Guid idPermissaoGrupo)
        {
            var repository = new MongoDbRepository<PermissaoGrupo>();
            var permissaoGrupo = repository.RetornarPorId(idPermissaoGrupo);
            // Deleting an id that matches nothing returns quietly without calling the repository.
            if (permissaoGrupo != null)
            {
                repository.Excluir(permissaoGrupo);
            }
        }

        public PermissaoGrupo Incluir(int codigoEmpresa, dynamic dadosPermissaoGrupo)
        {
            var repository = new MongoDbRepository<PermissaoGrupo>();
            // emp_id comes from the parameter, not the payload. gru_id is cast explicitly to long.
            // prg_permissoes passes through Convert.ToString, so a non-string value is stored as
            // its string form.
            var permissaoGrupo = new PermissaoGrupo()
            {
                emp_id = codigoEmpresa,
                gru_id = (long)dadosPermissaoGrupo.gru_id,
                prg_nome = dadosPermissaoGrupo.prg_nome,
                prg_permissoes = Convert.ToString(dadosPermissaoGrupo.prg_permissoes)
            };

            repository.Incluir(permissaoGrupo);

            return permissaoGrupo;
        }

        public IQueryable<PermissaoGrupo> Listar(int codigoEmpresa, long codigoGrupoUsuario)
        {
            var repository = new MongoDbRepository<PermissaoGrupo>();

            // Both company and user group must match for a record to be listed.
            return repository.BuscarPor(g => g.emp_id == codigoEmpresa && g.gru_id == codigoGrupoUsuario).AsQueryable();
        }
    }
}
