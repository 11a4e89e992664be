/*
 * Lists every GrupoRetornoRemessa record through its repository. Each call builds a new
 * MelbeTroContext and hands the IQueryable to the caller unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using System.Linq;

namespace MelbeTro.Application
{
    public class GrupoRetornoRemessaAppService : IGrupoRetornoRemessaAppService
    {

        public IQueryable<GrupoRetornoRemessa> ListarTodos()
        {
            GrupoRetornoRemessaRepository cmd = new GrupoRetornoRemessaRepository(new MelbeTroContext());

            return cmd.ListarTodos();
        }

    }
}
