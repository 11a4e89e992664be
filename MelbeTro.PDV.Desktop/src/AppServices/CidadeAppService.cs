/*
 * Looks up city data for a Brazilian postal code (CEP) and returns it either as JSON text or as a
 * CidadePdvDTO. Each lookup first checks addresses already saved in the local database. If none
 * match, it asks the MelbeTro API, but only when Internet.Conectado() reports a connection. A
 * third method skips the local database and returns the raw reply of an external public CEP
 * service. No state is shared between calls: each method builds its own repository and Http
 * client.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Linq;
using System.Net;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class CidadeAppService
    {
        // Traer cidade por CEP
        public string Buscar(String cep)
        {
            RepositorioBase<ClienteEndereco> repositorioClienteEndereco = new RepositorioBase<ClienteEndereco>(new BancoDados());

            // ToList loads every stored address with this CEP, and only the first one the query
            // returns is used.
            ClienteEndereco enderecoBancoDados = repositorioClienteEndereco.Consultar(e => e.pee_cep == cep)
                .ToList()
                .FirstOrDefault();

            if (enderecoBancoDados != null)
            {
                // A local match fills only the city name, state abbreviation and IBGE code. The
                // other DTO fields keep their default values, so the result is thinner than an API
                // hit.
                return JsonConvert.SerializeObject(new CidadePdvDTO
                {
                    cid_descricao = enderecoBancoDados.pee_cidade,
                    est_sigla = enderecoBancoDados.pee_uf,
                    cid_ibge = enderecoBancoDados.cid_ibge
                });
            }

            if (Internet.Conectado())
            {
                Http http = new Http();
                // The CEP is appended unchanged to the query string, so it must already be in the
                // form the API accepts.
                Tuple<HttpStatusCode, string> response = http.Get(Program.ApiMelbeTro + "Cidade/ListarCidadeCep?cep=" + cep);

                if (response.Item1 == HttpStatusCode.OK)
                {
                    CidadePdvDTO cidadeDTO = new CidadePdvDTO();

                    dynamic jsonCidadeRetorno = JsonConvert.DeserializeObject(response.Item2);

                    // The reply is read as a JSON array and only element zero is used. An empty
                    // array skips this block, so the method still returns a serialized DTO with
                    // default values rather than null.
                    if (jsonCidadeRetorno.Count > 0)
                    {
                        cidadeDTO.cid_descricao = (string)jsonCidadeRetorno[0].cid_descricao;
                        cidadeDTO.est_sigla = (string)jsonCidadeRetorno[0].est_sigla;
                        cidadeDTO.cid_ibge = (int?)jsonCidadeRetorno[0].cid_ibge;
                        cidadeDTO.cep_id = (int)jsonCidadeRetorno[0].cep_id;
                        cidadeDTO.cid_id = (int)jsonCidadeRetorno[0].cid_id;
                        cidadeDTO.est_descricao = (string)jsonCidadeRetorno[0].est_descricao;
                        cidadeDTO.log_id = (long?)jsonCidadeRetorno[0].log_id;
                        cidadeDTO.log_logradouro = (string)jsonCidadeRetorno[0].log_logradouro;
                        cidadeDTO.bai_id = (long?)jsonCidadeRetorno[0].bai_id;
                        cidadeDTO.bai_nome = (string)jsonCidadeRetorno[0].bai_nome;
                    }

                    return JsonConvert.SerializeObject(cidadeDTO);
                }
            }

            // Null means there was no local match and the machine was either offline or got a
            // status other than OK from the API.
            return null;
        }

        /// <summary>
        /// Follows the same steps as Buscar but returns the DTO object instead of its JSON text, so
        /// callers can read its fields directly.
        /// </summary>
        public CidadePdvDTO BuscarDadoCidade(String cep)
        {
            RepositorioBase<ClienteEndereco> repositorioClienteEndereco = new RepositorioBase<ClienteEndereco>(new BancoDados());

            ClienteEndereco enderecoBancoDados = repositorioClienteEndereco.Consultar(e => e.pee_cep == cep)
                .ToList()
                .FirstOrDefault();

            if(enderecoBancoDados != null)
            {
                return new CidadePdvDTO
                {
                    cid_descricao = enderecoBancoDados.pee_cidade,
                    est_sigla = enderecoBancoDados.pee_uf,
                    cid_ibge = enderecoBancoDados.cid_ibge
                };
            }

            if (Internet.Conectado())
            {
                Http http = new Http();
                Tuple<HttpStatusCode, string> response = http.Get(Program.ApiMelbeTro + "Cidade/ListarCidadeCep?cep=" + cep);

                if (response.Item1 == HttpStatusCode.OK)
                {
                    CidadePdvDTO cidadeDTO = new CidadePdvDTO();

                    dynamic jsonCidadeRetorno = JsonConvert.DeserializeObject(response.Item2);

                    if (jsonCidadeRetorno.Count > 0)
                    {
                        cidadeDTO.cid_descricao = (string)jsonCidadeRetorno[0].cid_descricao;
                        cidadeDTO.est_sigla = (string)jsonCidadeRetorno[0].est_sigla;
                        cidadeDTO.cid_ibge = (int?)jsonCidadeRetorno[0].cid_ibge;
                        cidadeDTO.cep_id = (int)jsonCidadeRetorno[0].cep_id;
                        cidadeDTO.cid_id = (int)jsonCidadeRetorno[0].cid_id;
                        cidadeDTO.est_descricao = (string)jsonCidadeRetorno[0].est_descricao;
                        cidadeDTO.log_id = (long?)jsonCidadeRetorno[0].log_id;
                        cidadeDTO.log_logradouro = (string)jsonCidadeRetorno[0].log_logradouro;
                        cidadeDTO.bai_id = (long?)jsonCidadeRetorno[0].bai_id;
                        cidadeDTO.bai_nome = (string)jsonCidadeRetorno[0].bai_nome;
                    }

                    // When the API sends an empty array, this returns a DTO with default values
                    // rather than null, so callers must check its fields as well as check for
                    // null.
                    return cidadeDTO;
                }
            }

            return null;
        }

        /// <summary>
        /// Queries the external CEP service directly, without checking the local database, and
        /// returns the response body text unparsed. It returns null when offline or when the status
        /// is not OK.
        /// </summary>
        public string BuscarPostmon(String cep)
        {
            if (Internet.Conectado())
            {
                Http http = new Http();
                Tuple<HttpStatusCode, string> response = http.Get("https://api.postmon.com.br/v1/cep/" + cep);

                if (response.Item1 == HttpStatusCode.OK)
                {
                    return response.Item2;
                }
            }

            return null;
        }

    }
}
