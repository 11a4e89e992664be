/*
 * Turns a PDV ticket DTO into a JSON help-desk ticket and posts it to the API route
 * HelpDesk/AbrirChamado. The ticket carries the description, a fixed origin tag, a labelled
 * version string and the attachments. AbreChamado reads a serialized payload, fills in a missing
 * version, then calls AbrirChamado, which returns the API response or null. AbrirChamadoAPI builds
 * the same ticket but returns nothing. When it cannot send, or an online send fails, it stores the
 * ticket as a SincronizacaoDadosPendentes record through SincronizaDadosAppService.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Domain.Entities;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class HelpDeskAppService
    {

        /// <summary>
        /// Synchronous send with no fallback: returns the response body re-serialized as JSON on
        /// HTTP 200, or null for any other status, and never queues anything.
        /// </summary>
        public string AbrirChamado(AberturaChamadoPdvDTO dados)
        {

            var anexos = new List<dynamic>();
            // dados.anexos must not be null, since the loop reads it with no check.
            foreach (var item in dados.anexos)
            {
                dynamic anexo = new JObject();
                anexo.base64 = item.base64;
                anexo.nome = item.nome;
                anexo.nomeArquivo = item.nomeArquivo;
                anexo.tipoArquivo = item.tipoArquivo;

                anexos.Add(anexo);
            }

            dynamic chamado = new JObject();
            chamado.descricao = dados.descricao;
            chamado.origem_ticket = "SolroVik";

            // The field carries the label text, so a version "1.2" is sent as "Versão do PDV:
            // 1.2".
            chamado.versaoPdv = "Versão do PDV: " + dados.versaoPdv;
            chamado.anexos = new JArray();
            chamado.anexos.Add(anexos);

            var jsonSerializado = new StringContent(chamado.ToString(), Encoding.UTF8, "application/json");
            var resultado = new Http()
                .Post(Program.ApiMelbeTro + "HelpDesk/AbrirChamado", jsonSerializado, true);

            // Item1 is the status code and Item2 the body; JObject.Parse throws if a 200 body is
            // not a JSON object.
            if (resultado.Item1 == HttpStatusCode.OK)
                return JsonConvert.SerializeObject(JObject.Parse(resultado.Item2));
            else
                return null;
        }


        /// <summary>
        /// Fire-and-forget variant whose results are side effects only: an HTTP post, an error log,
        /// or a queued pending record.
        /// </summary>
        public void AbrirChamadoAPI(AberturaChamadoPdvDTO dados)
        {

            var anexos = new List<dynamic>();
            foreach (var item in dados.anexos)
            {
                dynamic anexo = new JObject();
                anexo.base64 = item.base64;
                anexo.nome = item.nome;
                anexo.nomeArquivo = item.nomeArquivo;
                anexo.tipoArquivo = item.tipoArquivo;

                anexos.Add(anexo);
            }

            dynamic chamado = new JObject();
            chamado.descricao = dados.descricao;
            chamado.origem_ticket = "SolroVik";
            chamado.versaoPdv = "Versão do PDV: " + dados.versaoPdv;
            chamado.anexos = new JArray();
            chamado.anexos.Add(anexos);

            // A post is tried only when the machine is online and Program.connectionApi is true;
            // if either check fails, the ticket goes to the pending queue.
            if (Internet.Conectado() && Program.connectionApi)
            {
                var jsonSerializado = new StringContent(chamado.ToString(), Encoding.UTF8, "application/json");
                var resultado = new Http()
                .Post(Program.ApiMelbeTro + "HelpDesk/AbrirChamado", jsonSerializado, true);

                if (resultado.Item1 != HttpStatusCode.OK)
                {
                    string erroGravarHelpDesk = "ERRO AO ABRIR CHAMADO NA API : ERRO 1 => Item1 :" + resultado.Item1.ToString() + "ERRO 2 => Item2 :" + resultado.Item2.ToString();
                    ErroGravacaoDadosAppService erroGravacaoService = new ErroGravacaoDadosAppService();
                    // The same text is passed twice to IncluirDadosErro, with the current time.
                    erroGravacaoService.IncluirDadosErro(erroGravarHelpDesk, erroGravarHelpDesk, DateTime.Now, false);
                    // A failed send is logged and queued for a later sync.
                    var servicoPendente = new SincronizaDadosAppService();
                    var registroPendente = new SincronizacaoDadosPendentes("HelpDesk/AbrirChamado", "POST", JsonConvert.SerializeObject(chamado), "HelpDesk", 0, "", null, true, false, 0, 0);
                    servicoPendente.Incluir(registroPendente);
                    return;
                }
            }
            else
            {
                //CASO NÃO ESTEJA CONECTADO A INTERNET, SALVAR OS DADOS PARA SER SINCRONIZADA LATER
                var servico = new SincronizaDadosAppService();
                // The serialized ticket is stored so a later sync can replay it as a POST to the
                // same route.
                string serializado = JsonConvert.SerializeObject(chamado);

                var registro = new SincronizacaoDadosPendentes("HelpDesk/AbrirChamado", "POST", serializado, "HelpDesk", 0, "", null, true, false, 0, 0);
                servico.Incluir(registro);
                // Enviar is called right after Incluir, using the Id of the record just stored.
                servico.Enviar(registro.Id);
            }
        }

        public string AbreChamado(dynamic dados)
        {
            var serializer = new JavaScriptSerializer();

            // Deserialize<T> takes a string, so dados must hold the JSON text at runtime.
            AberturaChamadoPdvDTO obj = serializer.Deserialize<AberturaChamadoPdvDTO>(dados);

            //garantir que recebe a versão do PDV
            if (string.IsNullOrEmpty(obj.versaoPdv))
            {
                AplicacaoService aplicacaoService = new AplicacaoService();
                // Fills in the version from AplicacaoService only when the caller sent it null or
                // empty.
                obj.versaoPdv = aplicacaoService.RetornaVersao();
            }
            return AbrirChamado(obj);
        }
    }
}
