/*
 * Runs a raw SQL join of the PDV with its company and company location, maps the rows to
 * DadosContribuintePdvDTO and returns them as a JSON array string.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class DadosContribuinteAppService
    {
        public string BuscarDadosContribuinte()
        {
            // Inner joins drop any PDV that has no matching Empresa or LocaisEmpresa row.
            var sql = @"SELECT empresa.emp_id, LocaisEmpresa.loc_id,empresa.emp_regimetributario,LocaisEmpresa.loc_tipocontribuinte,
                           LocaisEmpresa.loc_percaliquotaissqn,LocaisEmpresa.loc_cep,LocaisEmpresa.loc_uf
                           FROM PDV
                           INNER JOIN Empresa on(pdv.emp_id = empresa.emp_id)
                           INNER JOIN LocaisEmpresa on(LocaisEmpresa.loc_id = pdv.loc_id)";

            RepositorioBase<DadosContribuintePdvDTO> _repositorio = new RepositorioBase<DadosContribuintePdvDTO>(new BancoDados());
            // If no rows come back, the result is an empty JSON array.
            return JsonConvert.SerializeObject(_repositorio.ComandoSql(sql).ToList());
        }
    }
}
