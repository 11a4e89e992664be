/*
 * Serves GrauParentesco records in two ways. DownloadDados returns the whole table for
 * synchronization through a raw SQL query with no parameters, so its company, local, date and
 * paging arguments have no effect. ListarTodos returns all records through the dedicated
 * repository. Each method builds its own MelbeTroContext, so the two share no state.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class GrauParentescoAppService : EntidadeDownloadAppService, IGrauParentescoAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            string consulta = "SELECT * FROM GrauParentesco";
            RepositoryBase<GrauParentesco> grauParentescoApp = new RepositoryBase<GrauParentesco>(new MelbeTroContext());

            // total is set to 1, not to the number of rows.
            return new RetornoSincroDTO { dados = grauParentescoApp.ComandoSql(consulta), total = 1 };
        }

        public IQueryable<GrauParentesco> ListarTodos()
        {
            GrauParentescoRepository cmd = new GrauParentescoRepository(new MelbeTroContext());

            return cmd.ListarTodos();
        }
    }
}
