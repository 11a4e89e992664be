/*
 * Fetches report definitions and report data from the API whose base address is
 * Program.ApiMelbeTro, for generic reports keyed by a string id and Jasper reports keyed by an
 * integer id. Each method builds its own Http instance and hands back only Item2 of the call's
 * result. The Jasper data call merges the logged-in company, local and user codes with the
 * caller's filters before posting.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class RelatorioAppService
    {
        public string RetornaRelatorio(string idRelatorio)
        {
            Http http = new Http();
            string url = Program.ApiMelbeTro + "relatorio/RetornaRelatorio?idRelatorio=" + idRelatorio;
            return http.Get(url).Item2;
        }
        public string RetornaDadosRelatorio(string idRelatorio, dynamic filtros)
        {
            Http http = new Http();
            // The filters are nested under a "filtros" property, so the body is an object holding
            // them and not the bare filter value.
            dynamic postData = new ExpandoObject();
            postData.filtros = filtros;
            string url = Program.ApiMelbeTro + "relatorio/RetornaDadosRelatorio?idRelatorio=" + idRelatorio;
            dynamic result = http.Post(url, postData);
            return result.Item2;
        }
        public string RetornaRelatorioJasper(int idRelatorio)
        {
            Http http = new Http();
            string url = Program.ApiMelbeTro + "RelatorioJasper/BuscarRelatorio?relatorioId=" + idRelatorio;
            return http.Get(url).Item2;
        }
        public string RetornaDadosRelatorioJasper(int idRelatorio, string filtros, string nomeArquivo, string nomeRelatorio)
        {
            Http http = new Http();
            // The three session parameters go in first, so they always lead the list ahead of any
            // caller filter.
            List<RelatorioParametrosDTO> lstFiltros = new List<RelatorioParametrosDTO>();
            RelatorioParametrosDTO parametroEmpresa = new RelatorioParametrosDTO();
            parametroEmpresa.nome = "empresaLogado";
            parametroEmpresa.valor = Convert.ToString(Program.CodigoEmpresa);
            lstFiltros.Add(parametroEmpresa);

            RelatorioParametrosDTO parametroLocal = new RelatorioParametrosDTO();
            parametroLocal.nome = "localLogado";
            parametroLocal.valor = Convert.ToString(Program.CodigoLocal);
            lstFiltros.Add(parametroLocal);

            RelatorioParametrosDTO parametroUsuario = new RelatorioParametrosDTO();
            parametroUsuario.nome = "usuarioLogado";
            parametroUsuario.valor = Convert.ToString(Program.DadosLogin.codigo);
            lstFiltros.Add(parametroUsuario);

            // filtros must be a JSON array of objects with nome and valor; for example,
            // [{"nome":"produto","valor":"12"}] yields a four-entry list, and "[]" leaves only the
            // session entries.
            dynamic arrayFiltros = JsonConvert.DeserializeObject(filtros);
            foreach (var filtro in arrayFiltros)
            {
                RelatorioParametrosDTO parametroFiltro = new RelatorioParametrosDTO
                {
                    nome = Convert.ToString(filtro.nome),
                    valor = Convert.ToString(filtro.valor)
                };

                lstFiltros.Add(parametroFiltro);
            }

            string parametros = JsonConvert.SerializeObject(lstFiltros);
            // The merged list travels as JSON in the query string, while the body below carries
            // the caller's original filtros string, so the session values appear only in the URL.
            string url = Program.ApiMelbeTro + "RelatorioJasper/RetornaDadosRelatorio?pathRelatorio=" + nomeArquivo + "&parametros=" + parametros + "&tipo=PDF" + "&nomeRelatorio=" + nomeRelatorio;
            dynamic result = http.Post(url, filtros);
            return result.Item2;
        }
    }
}
