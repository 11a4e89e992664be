/*
 * Builds an in-memory list of reports with adicionaRelatoriosLista, narrows it with filters read
 * from a dynamic parameter object, and returns it as an IQueryable. ListarRelatorioFixoSistema
 * uses the overload without company and location, while Listar passes both. Each applies a
 * case-insensitive name search when pesquisa is non-empty, then an optional group filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Agents;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class RelatorioAppService : IRelatorioAppService
    {
        public IQueryable<Relatorio> ListarRelatorioFixoSistema(dynamic parametros)
        {
            List<Relatorio> relatorios = new List<Relatorio>();
            relatorios = adicionaRelatoriosLista(relatorios);

            if (!string.IsNullOrEmpty((string)parametros.pesquisa))
            {
                string pesquisa = (string)parametros.pesquisa;
                // Besides matching the name, this keeps only reports with no emp_id and no loc_id,
                // so that restriction applies only when a search term is given.
                relatorios = relatorios.FindAll(r => {
                    return ((r.emp_id == null) && (r.loc_id == null) && (r.Nome.ToUpper().Contains(pesquisa.ToUpper())));
                });
            }

            // The group filter runs only when grupo.Type is null. grupo.id must then convert to a
            // Guid, or the cast throws at runtime.
            if (parametros.grupo.Type == null)
            {
                Guid codigoGrupo = (Guid)parametros.grupo.id;
                List<Relatorio> relatoriosGrupos = relatorios;
                relatorios = new List<Relatorio>();

                foreach (Relatorio r in relatoriosGrupos)
                {
                    // A report is kept once if any of its groups has the Id, even if several do.
                    if (r.Grupos.FindAll(g => g.Id == codigoGrupo).Count() > 0)
                    {
                        relatorios.Add(r);
                    }
                }
            }

            // The result wraps a list, so later query operators run in memory.
            return relatorios.AsQueryable();
        }

        public IQueryable<Relatorio> Listar(int codigoEmpresa, long codigoLocal, dynamic parametros)
        {
            List<Relatorio> relatorios = new List<Relatorio>();

            relatorios = adicionaRelatoriosLista(relatorios, codigoEmpresa, codigoLocal);

            // Comparing with true skips this filter when emDesenvolvimento is false or null.
            if (parametros.emDesenvolvimento == true) {
                relatorios = relatorios.FindAll(r => {
                    return !r.DisponivelProducao;
                });
            }

            if (!string.IsNullOrEmpty((string)parametros.pesquisa))
            {
                string pesquisa = (string)parametros.pesquisa;
                relatorios = relatorios.FindAll(r => {
                    return (r.Nome.ToUpper().Contains(pesquisa.ToUpper()));
                });
            }

            if (parametros.grupo.Type == null)
            {
                Guid codigoGrupo = (Guid)parametros.grupo.id;
                List<Relatorio> relatoriosGrupos = relatorios;
                relatorios = new List<Relatorio>();

                foreach (Relatorio r in relatoriosGrupos)
                {
                    if (r.Grupos.FindAll(g => g.Id == codigoGrupo).Count() > 0)
                    {
                        relatorios.Add(r);
                    }
                }
            }

            return relatorios.AsQueryable();
        }
    }
}
