/*
 * Finds the Simples Nacional bracket whose revenue range contains the given revenue and returns
 * that bracket's rate percentage.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class FaixaSimplesNacionalAppService : IFaixaSimplesNacionalAppService
    {
        public Decimal RetornaPercentualAliquota(Decimal faturamento)
        {
            var repoFaixasNacionais = new RepositoryBase<FaixaSimplesNacional>(new MelbeTroContext());
            List<Object> parametros = new List<Object>();
            string strConsulta = "Select * From FaixaSimplesNacional Where {0} between fsn_faturamentoinicial and fsn_faturamentofinal ";
            parametros.Add(faturamento);

            // BETWEEN makes both bounds inclusive; if no bracket covers the revenue, First throws
            // InvalidOperationException, and if ranges overlap, the first row returned wins.
            return repoFaixasNacionais.ComandoSql(strConsulta, parametros).First().fsn_percaliquota;
        }
    }
}
