/*
 * Keeps the local IBPT tax table in step with the remote API and uses it to estimate the taxes on
 * a sale item. AtualizarDadosTabela downloads the rows for the state of the current store location
 * and replaces the table. retornaValorAproximadoTributos then looks up a row by NCM code and
 * applies its percentages to a base amount.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class IbptAppService
    {
        /// <summary>
        /// Returns false when the location named by Program.CodigoLocal is not found or the
        /// download does not answer 200 OK; the table is left untouched in both cases.
        /// </summary>
        public bool AtualizarDadosTabela()
        {

            var repLocaisEmpresas = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var http = new Http();

            bool retorno = false;

            var localEmpresa = repLocaisEmpresas.Buscar(l => l.loc_id == Program.CodigoLocal);
            if (localEmpresa != null)
            {
                var response = http.Get(Program.ApiMelbeTro + "IBPT/Download?uf=" + localEmpresa.loc_uf, true);
                if (response.Item1 == System.Net.HttpStatusCode.OK)
                {
                    var listaIbpt = JsonConvert.DeserializeObject<List<IBPT>>(response.Item2);
                    var banco = new BancoDados();

                    // The table is emptied and refilled inside one transaction, which is committed
                    // only after all the new rows are inserted.
                    banco.BeginTransaction();
                    banco.ZerarTabela("IBPT");
                    banco.IncluirRegistros(listaIbpt.AsEnumerable());
                    banco.Commit();

                    retorno = true;
                }

            }
            return retorno;
        }

        /// <summary>
        /// A row matching both the NCM code and the IPI exception is preferred; when none exists,
        /// or no exception is given, any row for the NCM is used. Each share is baseCalculo times
        /// its percentage over 100, rounded to 2 places. For a base of 50 with rates of 10 federal,
        /// 18 state and 0 municipal, the result is 5.00, 9.00 and 0.00, with a total of 14.00.
        /// </summary>
        public IbptDTO retornaValorAproximadoTributos(string codigoNcm, string extIpi, int origemMercadoria, decimal baseCalculo)
        {
            try
            {

                var repIbpt = new RepositorioBase<IBPT>(new BancoDados());

                IBPT obj;
                if (!string.IsNullOrEmpty(extIpi))
                {
                    obj = repIbpt.Buscar(i => i.codigo == codigoNcm && i.ex == extIpi);
                    if(obj == null)
                    {
                        obj = repIbpt.Buscar(i => i.codigo == codigoNcm);
                    }
                }
                else
                {
                    obj = repIbpt.Buscar(i => i.codigo == codigoNcm);
                }

                var ibpt = new IbptDTO();
                if (obj != null)
                {
                    // Foreign origins (1, 2, 6 and 7) take the imported federal rate; every other
                    // origin takes the national one.
                    if (origemMercadoria == (int)IbptGeralPorMercadoria.Estrangeira_AdquiridaMercadoInterno ||
                        origemMercadoria == (int)IbptGeralPorMercadoria.Estrangeira_AdquiridaBrasileiro ||
                        origemMercadoria == (int)IbptGeralPorMercadoria.Estrangeira_ImporAddicao ||
                        origemMercadoria == (int)IbptGeralPorMercadoria.Estrangeira_ImporDireta)
                    {
                        ibpt.valorIbptFederal = ValorHelper.Arredondar(baseCalculo * obj.importadosfederal / 100, 2);
                    }
                    else
                    {
                        ibpt.valorIbptFederal = ValorHelper.Arredondar(baseCalculo * obj.nacionalfederal / 100, 2);
                    }

                    ibpt.valorIbptEstadual = ValorHelper.Arredondar(baseCalculo * obj.estadual / 100, 2);
                    ibpt.valorIbptMunicipal = ValorHelper.Arredondar(baseCalculo * obj.municipal / 100, 2);

                    // The total adds the shares after they are rounded, so it equals their visible
                    // sum.
                    ibpt.valorIbptTotal = ValorHelper.Arredondar(ibpt.valorIbptEstadual + ibpt.valorIbptFederal + ibpt.valorIbptMunicipal, 2);

                    ibpt.chaveIbpt = obj.chave;

                }

                return ibpt;

            }
            catch (Exception)
            {
                // Any failure, such as a database error, yields an empty DTO, the same result as
                // when no row is found.
                return new IbptDTO();
            }

        }
    }
}
