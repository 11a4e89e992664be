/*
 * Stores and reads report data-source records through a generic MongoDB repository. Each method
 * builds its own repository instance, so the methods share no state and need no particular call
 * order.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Web;
using System.Collections.Generic;

namespace MelbeTro.Application
{
    public class DataSourceRelatoriosAppService : IDataSourceRelatoriosAppService
    {
        public DataSourceRelatorios BuscarPorId(Guid idDataSourceRelatorios)
        {
            return new MongoDbRepository<DataSourceRelatorios>().RetornarPorId(idDataSourceRelatorios);
        }

        public DataSourceRelatorios Editar(dynamic dadosDataSourceRelatorios)
        {
            throw new NotImplementedException();
        }

        public DataSourceRelatorios Excluir(dynamic dadosDataSourceRelatorios)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The input is dynamic, so its member names are resolved only at runtime, and a missing
        /// member throws during binding. Relacionamento, AtributoPrincipal, Atributos and
        /// Parametros go through Convert.ToString, so they are stored as text. The other members
        /// are assigned directly, so their runtime types must convert to the property types.
        /// </summary>
        public DataSourceRelatorios Incluir(dynamic dadosDataSourceRelatorio)
        {
            var mongoRepo = new MongoDbRepository<DataSourceRelatorios>();
            var dataSourceRelatorio = new DataSourceRelatorios() 
            {
                Nome                = dadosDataSourceRelatorio.Nome,
                Descricao           = dadosDataSourceRelatorio.Descricao,
                Relacionamento      = Convert.ToString(dadosDataSourceRelatorio.Relacionamento),
                Entidade            = dadosDataSourceRelatorio.Entidade,
                AtributoPrincipal   = Convert.ToString(dadosDataSourceRelatorio.AtributoPrincipal),
                Atributos           = Convert.ToString(dadosDataSourceRelatorio.Atributos),
                Parametros          = Convert.ToString(dadosDataSourceRelatorio.Parametros),
                Exibir              = dadosDataSourceRelatorio.Exibir
            };

            // The same instance passed to Incluir is returned after insertion.
            mongoRepo.Incluir(dataSourceRelatorio);

            return dataSourceRelatorio;
        }

        /// <summary>
        /// This returns every stored record, with no filtering or paging at this level.
        /// </summary>
        public IList<DataSourceRelatorios> Listar()
        {
            return new MongoDbRepository<DataSourceRelatorios>().RetornarTodos();
        }
    }
}
