/*
 * Lists the dashboard panels a location may see and returns a panel's image. Visibility comes from
 * the location's plan: panels whose minimum plan is at or below it pass, optionally narrowed by
 * category and by name.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers.FilterHelper;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class PainelDashboardAppService : IPainelDashboardAppService
    {
        public IQueryable<PainelDashboard> Listar(long codigoLocal, int? categoria, string filtro = null)
        {
            PainelDashboardRepository repositorio = new PainelDashboardRepository(new MelbeTroContext());
            LocalRepository localRepositorio = new LocalRepository(new MelbeTroContext());
            // The plan is read from the first entry of LocaisPlanos after loading that relation;
            // First throws when the location has no plans.
            Local local = localRepositorio.BuscarPorId(codigoLocal);
            localRepositorio.carregarDadosRelacionados(local, "LocaisPlanos");
            var plano = local.LocaisPlanos.First().pla_id;
            localRepositorio.Dispose();

            var query = new Helpers.FilterHelper.Filter<PainelDashboard>();
            // With plan id 3, panels whose pnd_planominimo is 1, 2 or 3 pass and 4 does not.
            query.By("pnd_planominimo", Helpers.FilterHelper.Enums.Operation.LessThanOrEqual, plano);

            if(categoria != null)
            {
                query.By("pnd_categoria", Helpers.FilterHelper.Enums.Operation.Equal, categoria.Value);
            }

            // A null or empty filtro adds no name condition, so every panel passes that check.
            if (!String.IsNullOrEmpty(filtro))
            {
                query.By("pnd_nome", Helpers.FilterHelper.Enums.Operation.Contain, filtro);
            }

            return repositorio.Consultar(query.BuildExpression());

        }

        public byte[] RetornaImagem(long painelId)
        {
            PainelDashboardRepository repositorio = new PainelDashboardRepository(new MelbeTroContext());
            var consulta = repositorio.BuscarPorId(painelId);

            return consulta.pnd_imagem;
        }
    }
}
