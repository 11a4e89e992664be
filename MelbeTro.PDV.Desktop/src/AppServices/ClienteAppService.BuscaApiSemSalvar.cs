/*
 * Fetches one client by CPF/CNPJ from the remote API and maps the JSON reply into a ClientePdvDTO
 * with its address and phone lists, without writing anything to the local database. The method
 * builds the URL from Program.ApiMelbeTro, calls Http.Get, and parses the body only when the
 * status is 200. It then copies fields key by key through dynamic JSON access. Any other status,
 * and any exception along the way, returns null, so callers cannot tell "not found" from "request
 * or mapping failed".
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        /// <summary>
        /// The cpfCnpj value is appended to the query string exactly as passed, so whatever
        /// formatting the caller uses (digits only or punctuated) is what the API receives.
        /// </summary>
        public ClientePdvDTO BuscarClienteApiSemSalvarNoBancoLocal(string cpfCnpj)
        {
            try
            {
                var http = new Http();

                var url = Program.ApiMelbeTro + "Cliente/ListaCliente?cpfCnpj=" + cpfCnpj;

                // The result is a tuple: Item1 holds the HTTP status and Item2 the response body
                // as text.
                var response = http.Get(url, true);

                if (response.Item1 == System.Net.HttpStatusCode.OK)
                {
                    // Without a target type, Json.NET returns a JObject, so each string index
                    // below yields a JToken or null for a missing key. Conversion to the DTO
                    // property types happens at runtime. A null or incompatible value assigned to
                    // a non-nullable property throws, and the catch below turns that into a null
                    // result.
                    dynamic retornoApi = JsonConvert.DeserializeObject(response.Item2);

                    var cliente = new ClientePdvDTO()
                    {
                        camposAdicionais = null,
                        cli_id = retornoApi["cli_id"],
                        cli_dataalteracao = retornoApi["cli_dataalteracao"],
                        cli_naoprotestar = retornoApi["cli_naoprotestar"],
                        cli_observacao = retornoApi["cli_observacao"],
                        cli_regimetributariofiscal = retornoApi["cli_regimetributariofiscal"],
                        cli_validadelimitecred = retornoApi["cli_validadelimitecred"],
                        cli_valorlimitecredito = retornoApi["cli_valorlimitecredito"],
                        cli_vendasomenteavista = retornoApi["cli_vendasomenteavista"],
                        ecv_id = retornoApi["ecv_id"],
                        emp_id = retornoApi["emp_id"],
                    };

                    var enderecos = new List<ClienteEnderecoDTO>();

                    // An empty array gives an empty list. If the "enderecos" key is absent, the
                    // foreach runs over null and throws, so the whole lookup returns null.
                    foreach (dynamic enderecoJson in retornoApi["enderecos"])
                    {
                        var endereco = new ClienteEnderecoDTO();

                        // The API's address keys differ from the DTO's names. For example,
                        // bai_nome fills pee_bairro, log_logradouro fills pee_endereco and
                        // est_sigla fills pee_uf, so renaming either side means updating this
                        // mapping.
                        endereco.pee_bairro = enderecoJson["bai_nome"];
                        endereco.pee_cep = enderecoJson["cep_cep"];
                        endereco.pee_cidade = enderecoJson["cid_nome"];
                        endereco.pee_complemento = enderecoJson["pee_complemento"];
                        endereco.pee_endereco = enderecoJson["log_logradouro"];
                        endereco.pee_enderecoprincipal = enderecoJson["pee_enderecoprincipal"];
                        endereco.pee_numero = enderecoJson["pee_numero"];
                        endereco.pee_referencia = enderecoJson["pee_localreferencia"];
                        endereco.pee_uf = enderecoJson["est_sigla"];
                        endereco.pse_id = enderecoJson["pse_id"];
                        endereco.tpe_id = enderecoJson["tpe_id"];

                        enderecos.Add(endereco);
                    }

                    cliente.endereco = enderecos;

                    cliente.pef_apelido = retornoApi["pef_apelido"];
                    cliente.pef_cpf = retornoApi["pef_cpf"];
                    cliente.pef_datanascimento = retornoApi["pef_datanascimento"];
                    cliente.pef_nomemae = retornoApi["pef_nomemae"];
                    cliente.pef_nomepai = retornoApi["pef_nomepai"];
                    cliente.pef_produtorrural = retornoApi["pef_produtorrural"];
                    cliente.pef_renda = retornoApi["pef_renda"];
                    cliente.pef_rg = retornoApi["pef_rg"];
                    cliente.pef_rgdataexpedicao = retornoApi["pef_rgdataexpedicao"];
                    cliente.pef_rgorgaoexpedidor = retornoApi["pef_rgorgaoexpedidor"];
                    cliente.pef_rguf = retornoApi["pef_rguf"];
                    cliente.pef_sexo = retornoApi["pef_sexo"];

                    cliente.pej_cnpj = retornoApi["pej_cnpj"];
                    cliente.pej_datafundacao = retornoApi["pej_datafundacao"];
                    cliente.pej_emailpessoacontato = retornoApi["pej_emailpessoacontato"];
                    cliente.pej_inscricaoestadual = retornoApi["pej_inscricaoestadual"];
                    cliente.pej_inscricaomunicipal = retornoApi["pej_inscricaomunicipal"];
                    cliente.pej_nomefantasia = retornoApi["pej_nomefantasia"];
                    cliente.pej_pessoacontato = retornoApi["pej_pessoacontato"];

                    cliente.pes_fisicajuridica = retornoApi["pes_fisicajuridica"];
                    // A pes_id of 0 from the API is stored as null. Any other value is copied
                    // unchanged.
                    cliente.pes_id = retornoApi["pes_id"] == 0 ? null : retornoApi["pes_id"];
                    cliente.pes_idestrangeiro = retornoApi["pes_idestrangeiro"];
                    cliente.pes_nome = retornoApi["pes_nome"];
                    // The top-level phone number and principal flag are copied onto the client
                    // itself, separately from the telefones list built below.
                    cliente.psc_numero = retornoApi["psc_numero"];
                    cliente.psc_principal = retornoApi["psc_principal"];

                    var telefones = new List<ClienteTelefoneDTO>();

                    // The same rules as for addresses apply here: an empty array gives an empty
                    // list, while a missing "telefones" key throws and ends in a null result.
                    foreach (dynamic telefoneJson in retornoApi["telefones"])
                    {
                        var telefone = new ClienteTelefoneDTO();

                        telefone.psc_numero = telefoneJson["psc_numero"];
                        telefone.psc_observacao = telefoneJson["psc_observacao"];
                        telefone.psc_principal = telefoneJson["psc_principal"];
                        telefone.psc_ramal = telefoneJson["psc_ramal"];
                        telefone.tpt_id = telefoneJson["tpt_id"];

                        telefones.Add(telefone);
                    }

                    cliente.telefone = telefones;

                    return cliente;
                }

                // Reached for any status other than 200, including not-found and server errors.
                return null;
            }
            catch (Exception)
            {
                // Every exception is swallowed here, whether it comes from the network, JSON
                // parsing or a field conversion.
                return null;
            }
        }
    }
}
