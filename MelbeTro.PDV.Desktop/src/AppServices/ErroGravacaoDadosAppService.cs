/*
 * Stores data-write errors in the local ErroGravacaoDados table and exposes them for reading and
 * correction. IncluirDadosErro records the JSON, the exception text and the timestamp, and can
 * also open a ticket through RegistrarLogErro. RetornarErroGravacaoDados returns every record as
 * JSON. ListaErroGravacaoDados filters the records by date range and by text. AtualizarJson
 * replaces the stored JSON of one record after validating it. Each method creates its own
 * repository over a new BancoDados instance, so no state is shared between calls.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ErroGravacaoDadosAppService
    {
        #region Métodos

        /// <summary>
        /// Método utilizado para gravar os erros e abrir um chamado para análise do ERP.
        /// </summary>
        public void IncluirDadosErro(string json, string exception, DateTime dataHora, bool abrirChamado = true)
        {
            RepositorioBase<ErroGravacaoDados> _repositorio = new RepositorioBase<ErroGravacaoDados>(new Data.Local.BancoDados());

            var erro = new ErroGravacaoDados();
            erro.egd_datahoraexception = dataHora;
            erro.egd_json = json;
            erro.egd_exception = exception;
            _repositorio.Incluir(erro);

            // The ticket is opened only after Incluir, so RegistrarLogErro receives the same
            // entity instance that was just persisted.
            if (abrirChamado)
            {
                RegistrarLogErro.RegistrarChamadoErroGravacaoDadosBancoPDV(erro);
            }
        }

        /// <summary>
        /// Retorna todos os registros de erro.
        /// </summary>
        public string RetornarErroGravacaoDados()
        {
            RepositorioBase<ErroGravacaoDados> _repositorio = new RepositorioBase<ErroGravacaoDados>(new Data.Local.BancoDados());

            // No filter or paging is applied; the whole table is serialized.
            return JsonConvert.SerializeObject(_repositorio.ListarTodos());
        }

        /// <summary>
        /// Atualiza o Json
        /// </summary>
        public bool AtualizarJson(int? Id, string json)
        {
            //O json e o id são obrigatórios
            if (!Id.HasValue || string.IsNullOrWhiteSpace(json))
                return false;

            //O json deve ser um formato válido
            try
            {
                // The parse result is discarded; the call only validates syntax, and only
                // JsonReaderException is turned into false, so other exception types propagate.
                JToken.Parse(json);
            }
            catch (JsonReaderException)
            {
                return false;
            }

            RepositorioBase<ErroGravacaoDados> _repositorio = new RepositorioBase<ErroGravacaoDados>(new Data.Local.BancoDados());
            // When Id has no value the method has already returned false, so the lookup always
            // receives a value.
            var registro = _repositorio.BuscarPorId(Id);
            
            //O erro precisa ser um id válido.
            if (registro == null)
                return false;

            registro.egd_json = json;

            _repositorio.Editar(registro);
            return true;
        }

        /// <summary>
        /// Lista os errros
        /// </summary>
        public string ListaErroGravacaoDados(DateTime dataHoraInicial, DateTime dataHoraFinal, string filtro)
        {
            RepositorioBase<ErroGravacaoDados> _repositorio = new RepositorioBase<ErroGravacaoDados>(new Data.Local.BancoDados());

            // Time-of-day in both arguments is ignored: the range runs from midnight of the start
            // day to 23:59:59 of the end day, formatted as text for the SQL BETWEEN, so both days
            // are included whole.
            var inicio = Convert.ToDateTime(dataHoraInicial.Date).ToString("yyyy-MM-dd 00:00:00");
            var fim = Convert.ToDateTime(dataHoraFinal.Date).ToString("yyyy-MM-dd 23:59:59");

            string sql = "select * from ErroGravacaoDados";
            sql += $" where ErroGravacaoDados.egd_datahoraexception BETWEEN  '{inicio}' and '{fim}' ";
            if (!string.IsNullOrEmpty(filtro))
            {
                // Each single quote is doubled so the filter text stays inside the SQL string
                // literal; for example, O'Brien becomes O''Brien.
                var filtroSeguro = filtro.Replace("'", "''");
                // The filter is a substring match (LIKE '%…%') against either the JSON or the
                // exception column; an empty or null filter skips this clause entirely.
                sql += $" and (ErroGravacaoDados.egd_json like '%{filtroSeguro}%' or  ErroGravacaoDados.egd_exception like '%{filtroSeguro}%')";
            }
            return JsonConvert.SerializeObject(_repositorio.ComandoSql(sql));
        }


        #endregion
    }
}
