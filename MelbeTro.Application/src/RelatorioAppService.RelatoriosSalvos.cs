/*
 * Merges saved reports from a MongoDB repository into a caller's report list, filtered by company
 * and location, with bulky fields cleared and reports already present by Id skipped; the same list
 * instance is changed and returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using System.Web;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MelbeTro.Domain.Enuns;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Application
{
    public partial class RelatorioAppService : IRelatorioAppService
    {

        private List<Relatorio> adicionaRelatoriosLista(List<Relatorio> listaRelatorios, int? codigoEmpresa = null, long? codigoLocal = null)
        {

            MongoDbRepository<Relatorio> objMongo = new MongoDbRepository<Relatorio>();
            IQueryable<Relatorio> listaAdicionais;
            // With neither filter, only reports whose company and location are both null match;
            // otherwise the company's reports without a location also match, so company 5 with a
            // null location yields company-5 reports with null loc_id.
            if (codigoEmpresa == null && codigoLocal == null)
            {
                listaAdicionais = objMongo.BuscarPor(r => r.emp_id == codigoEmpresa && r.loc_id == codigoLocal).AsQueryable();
            }
            else
            {
                listaAdicionais = objMongo.BuscarPor(r => r.emp_id == codigoEmpresa && (r.loc_id == codigoLocal || r.loc_id == null)).AsQueryable();
            }

            foreach (Relatorio relAdicional in listaAdicionais)
            {
                // These fields are cleared before the duplicate check, so each added entry is a
                // summary; a report already in the list keeps its existing data.
                relAdicional.JsonRelatorio = null;
                relAdicional.historico = null;
                relAdicional.DataSources = new List<DataSourceRelatorios>();
                if (listaRelatorios.Find(r => r.Id == relAdicional.Id) == null)
                {
                    listaRelatorios.Add(relAdicional);
                }
            }
            return listaRelatorios;

        }

        /// <summary>
        /// Starts empty for each service instance.
        /// </summary>
        private List<Dictionary<string, string>> entidadesInstrucaoSQL = new List<Dictionary<string, string>>();
    }
}
