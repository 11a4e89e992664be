/*
 * Records card and TEF payments (IntegraPagto) in the local database and keeps them in step with
 * the remote API. New payments come from a serialized DTO, optionally enriched with a SiTef TEF
 * response whose network code is resolved to an acquirer name and CNPJ through
 * AdquirenteCartaoAppService. Inserts are pushed through the pending sync queue in EnviarApi.
 * Reversal and status queries call the API directly over Http and only change local records on an
 * OK reply. Every method that starts from an id loads the record first through BuscaPagamento.
 */
using System;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local.Entidades;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO;
using System.Net;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.Entidades.TEF;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.Helpers;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class IntegraPagtoAppService
    {
        private RepositorioBase<IntegraPagto> _repositorioIntegraPagto = new RepositorioBase<IntegraPagto>
                                                                            (new BancoDados());

        public IntegraPagto BuscaPagamento(int Id)
        {
           return _repositorioIntegraPagto.BuscarPorId(Id);
        }

        /// <summary>
        /// Marks the existing payment with ErroProcessamento and saves that change first. It then
        /// inserts a new payment built from the TEF reversal response, which is queued to the API.
        /// The original record is kept, not replaced.
        /// </summary>
        public IntegraPagto CancelarPagamentoTef(int Id, TEF _dadosTef)
        {
            IntegraPagto pagamento = BuscaPagamento(Id);
            pagamento.imp_statuspgto = (int)ImportacaoStatusTipo.ErroProcessamento;
            _repositorioIntegraPagto.Editar(pagamento);
            //CONSULTAR ADQUIRENTE
            AdquirenteCartaoAppService adqApp = new AdquirenteCartaoAppService();
            // Resolves the acquirer in two steps: resposta.Rede goes to the enum, then the enum's
            // description is used as a name search with an empty CNPJ, which forces the name
            // branch of Buscar.
            AdquirenteCartaoEnum adqEnum = AdquirenteCartaoAppService.RetornaAdquirinteSiTef(_dadosTef.resposta.Rede);
            AdquirenteCartao adq = adqApp.Buscar(EnumHelper.retornaDescricao(adqEnum), "");
            //INCLUIR ENCONTRADOS
            IntegraPagto pag = new IntegraPagto()
            {
                imp_idintegracao = _dadosTef.resposta.NSUHost,
                imp_datainclusao = DateTime.Now,
                imp_tipopgto = pagamento.imp_tipopgto,
                imp_metodopgto = pagamento.imp_metodopgto,
                imp_submetodopgto = pagamento.imp_submetodopgto,
                imp_statuspgto = (int)ImportacaoStatusTipo.EnviadoReceber,
                imp_adquirinte = adq.adq_nome,
                imp_bandeiracartao = _dadosTef.resposta.NomeBandeira,
                imp_autorizacaonsu = _dadosTef.resposta.NSU,
                imp_autorizacao = _dadosTef.resposta.NSU,
                imp_valor = pagamento.imp_valor,
                imp_qtdeparcelas = pagamento.imp_qtdeparcelas,
                imp_json = JsonConvert.SerializeObject(_dadosTef),
                imp_cnpjadquirente = adq.adq_cnpj
            };
            _repositorioIntegraPagto.Incluir(pag);
            EnviarApi(pag);
            return pag;
        }

        /// <summary>
        /// dados must be a JSON string shaped like IntegraPagtoDTO. Only amount, type, method,
        /// submethod and installments are taken from it, and no acquirer or TEF data is set.
        /// </summary>
        public IntegraPagto Incluir(dynamic dados)
        {
            IntegraPagtoDTO dto = new JavaScriptSerializer().Deserialize<IntegraPagtoDTO>(dados);
            IntegraPagto novoIntegra = new IntegraPagto()
            {
                imp_valor = dto.imp_valor,
                imp_tipopgto = dto.imp_tipopgto,
                imp_metodopgto = dto.imp_metodopgto,
                imp_submetodopgto = dto.imp_submetodopgto,
                imp_qtdeparcelas = dto.imp_qtdeparcelas,
                imp_datainclusao = DateTime.Now,
                imp_statuspgto = 3//EnviadoReceber
            };
            // The local insert comes before EnviarApi, so the queued sync entry can be keyed on
            // the new record's Id.
            _repositorioIntegraPagto.Incluir(novoIntegra);
            EnviarApi(novoIntegra);
            return novoIntegra;
        }

        /// <summary>
        /// Both arguments are JSON strings, deserialized into IntegraPagtoDTO and TEF. Unlike
        /// Incluir and CancelarPagamentoTef, this method saves locally only and does not call
        /// EnviarApi.
        /// </summary>
        public IntegraPagto IncluirDadosTef(dynamic dadosTef, dynamic dados)
        {
            IntegraPagtoDTO dto = new JavaScriptSerializer().Deserialize<IntegraPagtoDTO>(dados);
            TEF dadosTefObj = new JavaScriptSerializer().Deserialize<TEF>(dadosTef);
            //CONSULTAR ADQUIRENTE
            AdquirenteCartaoAppService adqApp = new AdquirenteCartaoAppService();
            AdquirenteCartaoEnum adqEnum = AdquirenteCartaoAppService.RetornaAdquirinteSiTef(dadosTefObj.resposta.Rede);
            AdquirenteCartao adq = adqApp.Buscar(EnumHelper.retornaDescricao(adqEnum), "");
            //INCLUIR ENCONTRADOS
            IntegraPagto novoIntegra = new IntegraPagto()
            {
                imp_idintegracao = dadosTefObj.resposta.NSUHost,
                imp_datainclusao = DateTime.Now,
                imp_tipopgto = dto.imp_tipopgto,
                imp_metodopgto = dto.imp_metodopgto,
                imp_submetodopgto = dto.imp_submetodopgto,
                imp_statuspgto = (int)ImportacaoStatusTipo.EnviadoReceber,
                imp_adquirinte = adq.adq_nome,
                imp_bandeiracartao = dadosTefObj.resposta.NomeBandeira,
                imp_autorizacaonsu = dadosTefObj.resposta.NSU,
                imp_autorizacao = dadosTefObj.resposta.NSUHost,
                imp_valor = dto.imp_valor,
                imp_qtdeparcelas = dto.imp_qtdeparcelas,
                imp_json = JsonConvert.SerializeObject(dadosTefObj),
                imp_cnpjadquirente = adq.adq_cnpj
            };
            // When the response carries a non-empty EndtoEndId, it replaces NSUHost as the
            // authorization. Example: NSUHost "123" with EndtoEndId "E9" stores "E9".
            if (!string.IsNullOrEmpty(dadosTefObj.resposta.EndtoEndId)) 
            {
                novoIntegra.imp_autorizacao = dadosTefObj.resposta.EndtoEndId;
            }
            _repositorioIntegraPagto.Incluir(novoIntegra);

            return novoIntegra;
        }

        /// <summary>
        /// Asks the API to reverse the payment using its imp_id. The local status becomes Cancelado
        /// only when there is connectivity, the API connection flag is on and the reply is HTTP 200
        /// OK. In any other case the record is returned unchanged.
        /// </summary>
        public IntegraPagto EstornarPagamentoVero(int IdIntegracao)
        {
            IntegraPagto dados = BuscaPagamento(IdIntegracao);
            if (Internet.Conectado() && Program.connectionApi)
            {
                var http = new Http();
                var json = http.Post(Program.ApiMelbeTro + "IntegraPagto/EstornarPagamentoVero" + "?IdIntegracao=" + dados.imp_id.ToString(), true);
                if (json.Item1 == HttpStatusCode.OK)
                {
                    JObject o = JObject.Parse(json.Item2);                  
                    IntegraPagto pagAtuzAltService = new JavaScriptSerializer().Deserialize<IntegraPagto>(o.ToString());
                    dados.imp_statuspgto = (int)ImportacaoStatusTipo.Cancelado; //Cancelado
                    _repositorioIntegraPagto.Editar(dados);
                }
            }
            return dados;
        }

        /// <summary>
        /// Returns null when the payment is not found, has no imp_id, the app is offline or the API
        /// connection flag is off, or the reply is not OK.
        /// </summary>
        public IntegraPagto ConsultaPagamento(int id)
        {
            IntegraPagto dados = BuscaPagamento(id);
            if (dados != null && dados.imp_id != null)
            {
                if (Internet.Conectado() && Program.connectionApi)
                {
                    var http = new Http();
                    var json = http.Get(Program.ApiMelbeTro + "IntegraPagto/Buscar" + "?id=" + dados.imp_id.ToString(), true);
                    if(json.Item1 == HttpStatusCode.OK)
                    {
                        JObject o = JObject.Parse(json.Item2);                   
                        IntegraPagto pagAtuzAltService = new JavaScriptSerializer().Deserialize<IntegraPagto>(o.ToString());
                        if(dados != null)
                        {
                            // Eight fields are overwritten with the server's values, status
                            // included, and saved locally. Amount, type, method and installments
                            // keep their local values.
                            dados.imp_idintegracao = pagAtuzAltService.imp_idintegracao;
                            dados.imp_json = pagAtuzAltService.imp_json;
                            dados.imp_bandeiracartao = pagAtuzAltService.imp_bandeiracartao;
                            dados.imp_adquirinte = pagAtuzAltService.imp_adquirinte;
                            dados.imp_cnpjadquirente = pagAtuzAltService.imp_cnpjadquirente;
                            dados.imp_autorizacao = pagAtuzAltService.imp_autorizacao;
                            dados.imp_autorizacaonsu = pagAtuzAltService.imp_autorizacaonsu;
                            dados.imp_statuspgto = pagAtuzAltService.imp_statuspgto;
                            _repositorioIntegraPagto.Editar(dados);
                        }
                        return dados;
                    }else
                        return null;
                }else
                    return null;
            }else
            {
                return null;
            }
        }

        /// <summary>
        /// Queues the serialized payment as a POST to IntegraPagto/Incluir, keyed by table
        /// IntegraPagto, column imp_id and the entity's Id cast to long, then sends it at once.
        /// </summary>
        public void EnviarApi(IntegraPagto dados)
        {
            SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();

            string jsonObj = JsonConvert.SerializeObject(dados);

            SincronizacaoDadosPendentes sincronizacaoDadosPendentes = new SincronizacaoDadosPendentes("IntegraPagto/Incluir", "POST",
                                                                            jsonObj, "IntegraPagto", (long)dados.Id, "imp_id");
            sincronizaDadosAppService.Incluir(sincronizacaoDadosPendentes);
            sincronizaDadosAppService.Enviar(sincronizacaoDadosPendentes.Id);
        }

        /// <summary>
        /// Same queue-then-send steps as EnviarApi, but aimed at the IntegraPagto/Editar route.
        /// </summary>
        public void EnviarEditarApi(IntegraPagto dados)
        {
            SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();

            string jsonObj = JsonConvert.SerializeObject(dados);

            SincronizacaoDadosPendentes sincronizacaoDadosPendentes = new SincronizacaoDadosPendentes("IntegraPagto/Editar", "POST",
                                                                            jsonObj, "IntegraPagto", (long)dados.Id, "imp_id");
            sincronizaDadosAppService.Incluir(sincronizacaoDadosPendentes);
            sincronizaDadosAppService.Enviar(sincronizacaoDadosPendentes.Id);
        }
    }
}
