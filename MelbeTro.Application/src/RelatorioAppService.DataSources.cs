/*
 * Rebuilds a report's data-source list from dynamic request data, turning each entry in
 * fonteDados.listaDataSourceUtilizado into a DataSourceRelatorios with its text settings copied
 * over.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;

namespace MelbeTro.Application
{
    public partial class RelatorioAppService : IRelatorioAppService
    {
        private Relatorio AdicionarDataSources(Relatorio relatorio, dynamic dadosRelatorio)
        {
            // Existing data sources are discarded, so the result holds only the request's entries,
            // in request order.
            relatorio.DataSources = new List<DataSourceRelatorios>();
            DataSourceRelatoriosAppService DataSourceAppService = new DataSourceRelatoriosAppService();
            foreach (dynamic dataSource in dadosRelatorio.fonteDados.listaDataSourceUtilizado)
            {
                // An entry without id goes to Incluir; one with id is loaded by it, and the Guid
                // cast throws if id isn't a Guid.
                DataSourceRelatorios dataSourceRelatorio = dataSource.id == null ? DataSourceAppService.Incluir(dataSource) : DataSourceAppService.BuscarPorId((Guid)dataSource.id);
                // These five values overwrite what a loaded record held.
                dataSourceRelatorio.Parametros = Convert.ToString(dataSource.parametros);
                dataSourceRelatorio.Relacionamento = Convert.ToString(dataSource.relacionamento);
                dataSourceRelatorio.Atributos = Convert.ToString(dataSource.atributos);
                dataSourceRelatorio.ParametrosInternos = Convert.ToString(dataSource.parametrosInternos);
                dataSourceRelatorio.AtributoPrincipal = Convert.ToString(dataSource.atributoPrincipal);
                relatorio.DataSources.Add(dataSourceRelatorio);
            }
            // Returns the same instance it was given, now changed.
            return relatorio;
        }
    }
}
