/*
 * Builds a Relatorio from a loosely typed payload: it copies the ids, production flag, name and
 * report structure, then passes the entity through AdicionarDataSources and AdicionarGrupo before
 * saving it once through a new MongoDbRepository and returning it.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Agents;
using System.Data.SqlClient;

namespace MelbeTro.Application
{
    public partial class RelatorioAppService : IRelatorioAppService
    {
        public Relatorio Incluir(dynamic dadosRelatorio)
        {
            MongoDbRepository<Relatorio> relatoriosRep = new MongoDbRepository<Relatorio>();

            Relatorio dadosInserir = new Relatorio();

            // The nullable casts let a null emp_id or loc_id through as null.
            dadosInserir.emp_id = (int?)dadosRelatorio.emp_id;
            dadosInserir.loc_id = (long?)dadosRelatorio.loc_id;
            // DataSources and Grupos start empty so the helpers called below have lists to add to.
            dadosInserir.DataSources = new List<DataSourceRelatorios>();
            dadosInserir.DisponivelProducao = dadosRelatorio.finalizar.DisponivelProducao;
            dadosInserir.Grupos = new List<GrupoRelatorio>();
            // The report structure is kept as text, not as a nested object.
            dadosInserir.JsonRelatorio = Convert.ToString(dadosRelatorio.estruturaRelatorio);
            dadosInserir.Nome = dadosRelatorio.informacoesBasicas.nome;

            // Each helper returns the entity, so the result is reassigned in turn.
            dadosInserir = AdicionarDataSources(dadosInserir, dadosRelatorio);
            dadosInserir = AdicionarGrupo(dadosInserir, dadosRelatorio);

            // Saved only after both helpers run.
            relatoriosRep.Incluir(dadosInserir);

            return dadosInserir;
        }
    }
}
