/*
 * Manages card acquirers: it looks them up in the local database by CNPJ or name, inserts new
 * ones, and turns SiTef network codes into AdquirenteCartaoEnum values. Incluir saves the new
 * acquirer locally first and then passes it to EnviarApi. EnviarApi records the insert as a
 * pending sync entry and then asks SincronizaDadosAppService to send it.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.DTO;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class AdquirenteCartaoAppService
    {
        /// <summary>
        /// Each service instance builds its own repository over a new BancoDados.
        /// </summary>
        private RepositorioBase<AdquirenteCartao> repositorioAdquirente = new RepositorioBase<AdquirenteCartao>(new BancoDados());

        /// <summary>
        /// Returns a single acquirer from the repository's Buscar, matching by substring rather
        /// than exact value.
        /// </summary>
        public AdquirenteCartao Buscar(string nome, string cnpj)
        {
            // The CNPJ takes priority: the name is used only when cnpj is null or empty, so
            // callers that look up by name pass "" as cnpj.
            if (!string.IsNullOrEmpty(cnpj))
            {
                return repositorioAdquirente.Buscar(a => a.adq_cnpj.Contains(cnpj));
            }
            else 
            {
                return repositorioAdquirente.Buscar(a => a.adq_nome.Contains(nome));
            }
                
        }
        
        /// <summary>
        /// Returns null and saves nothing when nome is null or empty; cnpj is not checked and may
        /// be empty.
        /// </summary>
        public AdquirenteCartao Incluir(string nome, string cnpj)
        {
            if (!string.IsNullOrEmpty(nome))
            {
                //adq_id, adq_nome , adq_cnpj , adq_disponivel 
                var adqNew = new AdquirenteCartao(null, nome, cnpj, true);
                // The local insert comes before EnviarApi, so the entity already carries the Id
                // that the sync record is keyed on.
                repositorioAdquirente.Incluir(adqNew);
                //Enviar Api
                EnviarApi(adqNew);
                return adqNew;
            }
            return null;
        }

        /// <summary>
        /// Maps a SiTef network code string to an acquirer through a fixed table. Codes must match
        /// exactly, with no trimming or zero padding, so "2" does not match "02".
        /// </summary>
        public static AdquirenteCartaoEnum RetornaAdquirinteSiTef(string codAdq)
        {
            switch(codAdq)
            {
                case "02":
                    return AdquirenteCartaoEnum.itau;
                case "03":
                    return AdquirenteCartaoEnum.bradesco;
                case "05":
                    return AdquirenteCartaoEnum.rede;
                case "04":
                    return AdquirenteCartaoEnum.visa;
                case "47":
                    return AdquirenteCartaoEnum.sorocred;
                case "51":
                    return AdquirenteCartaoEnum.hipercard;
                case "54":
                    return AdquirenteCartaoEnum.policard;
                case "61":
                    return AdquirenteCartaoEnum.brasilcard;
                case "78":
                    return AdquirenteCartaoEnum.portalcard;
                case "80":
                    return AdquirenteCartaoEnum.softnex;
                case "82":
                    return AdquirenteCartaoEnum.getnet;
                case "87":
                    return AdquirenteCartaoEnum.maxicred;
                case "94":
                    return AdquirenteCartaoEnum.cabal;
                case "109":
                    return AdquirenteCartaoEnum.usecred;
                case "172":
                    return AdquirenteCartaoEnum.somacard;
                case "141":
                    return AdquirenteCartaoEnum.sqcf;
                case "187":
                    return AdquirenteCartaoEnum.sicredi;
                case "206":
                    return AdquirenteCartaoEnum.bin;
                case "265":
                    return AdquirenteCartaoEnum.stone;
                case "277":
                    return AdquirenteCartaoEnum.wayup;
                case "296":
                    return AdquirenteCartaoEnum.safra;
                case "303":
                    return AdquirenteCartaoEnum.sipag; 
                // Unlisted, null or empty codes fall back to rede, the same result as "05", so an
                // unknown code cannot be told apart from a real rede one.
                default:
                    return AdquirenteCartaoEnum.rede;
            }
        }
        /// <summary>
        /// Serializes the whole entity to JSON and queues it as a POST to AdquirenteCartao/Incluir,
        /// tagged with table AdquirenteCartao, key column adq_id and the entity's Id cast to long.
        /// </summary>
        public void EnviarApi(AdquirenteCartao dados)
        {
            SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();

            string jsonObj = JsonConvert.SerializeObject(dados);

            SincronizacaoDadosPendentes sincronizacaoDadosPendentes = new SincronizacaoDadosPendentes("AdquirenteCartao/Incluir", "POST",
                                                                            jsonObj, "AdquirenteCartao", (long)dados.Id, "adq_id");
            // The pending entry is stored before sending, so Enviar can look it up by the Id it
            // gets once stored.
            sincronizaDadosAppService.Incluir(sincronizacaoDadosPendentes);
            sincronizaDadosAppService.Enviar(sincronizacaoDadosPendentes.Id);
        }
    }
}
