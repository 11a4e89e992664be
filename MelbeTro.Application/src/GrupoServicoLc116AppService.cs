/*
 * Returns every GrupoServicoLc116 row through its repository, opening a new MelbeTroContext on
 * each call. The IQueryable comes back unfiltered, so callers can add their own conditions before
 * enumerating it.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Data.Entity;
using System.Linq;

namespace MelbeTro.Application
{
    public class GrupoServicoLc116AppService : IGrupoServicoLc116AppService
    {
        public IQueryable<GrupoServicoLc116> ListarGruposServicos()
        {
            MelbeTroContext _Context = new MelbeTroContext();
            GrupoServicoLc116Repository _GrupoServicoLc116Repository = new GrupoServicoLc116Repository(_Context);

            return _GrupoServicoLc116Repository.ListarTodos();
        }
    }
}
