/*
 * Computes a customer's credit limit from income and questionnaire answers, keeps local
 * AnaliseCredito records, and sends unsent ones to the MelbeTro API. GerarLimiteCredito only
 * calculates and returns JSON. Incluir, the Editar overloads and Excluir change the local store.
 * The two send methods post each record and then write the returned anc_id back through
 * Editar(AnaliseCredito), so a record with anc_id 0 is one not yet accepted by the API.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System.Linq;
using System.Text;
using System.Net.Http;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class AnaliseCreditoAppService
    {
        /// <summary>
        /// Shared by every method here, so all reads and writes go through this one repository and
        /// its BancoDados instance.
        /// </summary>
        private RepositorioBase<AnaliseCredito> _repositorioAnaliseCredito = new RepositorioBase<AnaliseCredito>(new MelbeTro.Data.Local.BancoDados());
        
        /// <summary>
        /// Retorna o limite de crédito a partir da renda e das respostas
        /// </summary>
        public string GerarLimiteCredito(dynamic dados)
        {
            // The company parameter is a whole-number percentage, so it is divided by this to get
            // a fraction; for example, 30 becomes 0.3.
            int CONST_PERCENTUAL_RENDA = 100;
            RepositorioBase<ParametrosEmpresa> repPar = new RepositorioBase<ParametrosEmpresa>(new MelbeTro.Data.Local.BancoDados());
            ParametrosEmpresa paramEmpresa = repPar.Buscar(p => p.emp_id == Program.CodigoEmpresa);

            AnaliseCreditoDTO objetoJson = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<AnaliseCreditoDTO>(dados);
            decimal tempPercentual = 0.0M;
            // If the company parameter is null, the limit falls back to 30% of income. This line
            // fails if no ParametrosEmpresa row matches Program.CodigoEmpresa.
            decimal? percentualRendaParam = paramEmpresa.par_percentuallimitecredito / CONST_PERCENTUAL_RENDA ?? 0.3M;
            // Spouse income counts as 0 when missing, but a null pef_renda makes the total null,
            // so the method returns "null". Example: 2000 + 1000 = 3000, and at 0.3 the base limit
            // is 900.
            decimal? rendaTotal = (objetoJson.pef_rendaconjuge ?? 0) + objetoJson.pef_renda;
            decimal? retorno = rendaTotal * percentualRendaParam;

            foreach (var questionario in objetoJson.questionario)
            {
                // Only answers whose question has qlc_tiporesposta 2 change the limit. The
                // answer's rlc_somasubtrai picks whether its percentage is added or subtracted.
                if (questionario.pergunta.qlc_tiporesposta == 2)
                {
                    if (questionario.resposta.rlc_somasubtrai == 1)
                    {
                        tempPercentual += questionario.resposta.rlc_percentual / 100;
                    }
                    else
                    {
                        tempPercentual -= questionario.resposta.rlc_percentual / 100;
                    }
                }
            }

            if (tempPercentual != 0)
            {
                // The net adjustment scales the base limit. With a base of 900 and a net of 0.05,
                // the limit becomes 900 + 45 = 945.
                retorno = retorno + (retorno * tempPercentual);
            }

            return JsonConvert.SerializeObject(retorno);
        }

        /// <summary>
        /// Always returns true and stamps the record with the current local time.
        /// </summary>
        public bool Incluir(int idCliente, decimal? valorLimiteCredito)
        {
            _repositorioAnaliseCredito.IncluirOuEditar(new AnaliseCredito(idCliente, System.DateTime.Now, valorLimiteCredito));
            return true;
        }

        /// <summary>
        /// Looks for the record by ClienteId first, then by cli_id. If one is found, only its limit
        /// is updated; otherwise a new record is inserted.
        /// </summary>
        public bool Editar(int idCliente, int cli_id, decimal? valorLimiteCredito)
        {
            var _analiseCredito = _repositorioAnaliseCredito.Buscar(l => l.ClienteId == idCliente);

            if (_analiseCredito == null)
            {
                _analiseCredito = _repositorioAnaliseCredito.Buscar(l => l.cli_id == cli_id);
            }

            if(_analiseCredito != null)
            {
                _analiseCredito.anc_valorlimitecredito = valorLimiteCredito;
                _repositorioAnaliseCredito.Editar(_analiseCredito);
            }
            else
            {
                Incluir(idCliente, valorLimiteCredito);
            }

            return true;
        }

        /// <summary>
        /// Loads the stored record by Id and saves it with the anc_id taken from the argument. The
        /// send methods use this to record the id the API returned.
        /// </summary>
        public bool Editar(AnaliseCredito analise)
        {
            var _analise = _repositorioAnaliseCredito.BuscarPorId(analise.Id);
            _analise.anc_id = analise.anc_id;
            _analise.cli_id = _analise.cli_id;
            _analise.ClienteId = _analise.ClienteId;
            _analise.anc_datainclusao = _analise.anc_datainclusao;
            _analise.anc_valorlimitecredito = _analise.anc_valorlimitecredito;
            _repositorioAnaliseCredito.Editar(_analise);
            return true;
        }

        /// <summary>
        /// Deletes every record for the given ClienteId in one SQL command and returns true.
        /// </summary>
        public bool Excluir(int codigoCliente)
        {
            string s = "DELETE from AnaliseCredito where ClienteId = " + codigoCliente;
            _repositorioAnaliseCredito.ComandoSql(s);
            return true;
        }

        /// <summary>
        /// Finds the record by cli_id, then the customer whose Id equals that value. It posts the
        /// customer's cli_id and the limit, and returns false on any status other than OK.
        /// </summary>
        public bool EnviarAnaliseCreditoMelbetro(int codigoClientePdv)
        {
            var _analise = _repositorioAnaliseCredito.Buscar(a => a.cli_id == codigoClientePdv);
            var localCliente = new RepositorioBase<Cliente>(new MelbeTro.Data.Local.BancoDados());
            var _cliente = localCliente.Buscar(a => a.Id == _analise.cli_id);

            //Sincroniza com o MelbeTro
            dynamic objMelbetro = new JObject();
            objMelbetro.cli_id = _cliente.cli_id;
            objMelbetro.anc_valorlimitecredito = _analise.anc_valorlimitecredito;

            var content = new StringContent(objMelbetro.ToString(), Encoding.UTF8, "application/json");
            var http = new Http();
            var result = http.Post(Program.ApiMelbeTro + "AnaliseCredito/Incluir", content, true);
            if (result.Item1 == System.Net.HttpStatusCode.OK)
            {
                // The response body must hold anc_id. Saving it marks the record as synchronized.
                dynamic retornoIncluirMelbetro = JObject.Parse(result.Item2);
                AnaliseCredito retorno = new AnaliseCredito();
                retorno.Id = _analise.Id;
                retorno.anc_id = retornoIncluirMelbetro.anc_id;
                Editar(retorno);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends every record still at anc_id 0, looking up each customer by ClienteId. It returns
        /// true even when posts fail, and failed records keep anc_id 0, so a later call sends them
        /// again.
        /// </summary>
        public bool EnviarAnalisesCreditoMelbetro()
        {
            //Novos clientes com id_melbetro zerado
            var _analises = from c in _repositorioAnaliseCredito.ListarTodos()
                               where c.anc_id == 0
                               select c;

            foreach (var _analise in _analises)
            {
                //Sincroniza com o MelbeTro
                var _cliente = new RepositorioBase<Cliente>(new MelbeTro.Data.Local.BancoDados()).Buscar(a => a.Id == _analise.ClienteId);
                dynamic objMelbetro = new JObject();
                objMelbetro.cli_id = _cliente.cli_id;
                objMelbetro.anc_valorlimitecredito = _analise.anc_valorlimitecredito;

                var content = new StringContent(objMelbetro.ToString(), Encoding.UTF8, "application/json");
                var http = new Http();
                var result = http.Post(Program.ApiMelbeTro + "AnaliseCredito/Incluir", content, true);
                if (result.Item1 == System.Net.HttpStatusCode.OK)
                {
                    dynamic retornoIncluirMelbetro = JObject.Parse(result.Item2);
                    AnaliseCredito retorno = new AnaliseCredito();
                    retorno.Id = _analise.Id;
                    retorno.anc_id = retornoIncluirMelbetro.anc_id;
                    Editar(retorno);
                }
            }
            return true;
        }
    }
}
