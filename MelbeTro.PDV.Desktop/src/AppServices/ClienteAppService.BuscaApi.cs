/*
 * Fetches a customer by CPF or CNPJ from the remote API, maps the dynamic JSON reply into a
 * ClientePdvDTO with its address and phone lists, hands the serialized DTO to Incluir, and returns
 * it. The request is made only when Internet.Conectado() and Program.connectionApi are both true.
 * Being offline, a non-OK status, and any exception all return null, so callers cannot tell these
 * cases apart.
 */
using MelbeTro.Data.Local;
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        /// <summary>
        /// cpfCnpj is appended to the query string exactly as given. The result is either a fully
        /// mapped DTO that has already been passed to Incluir, or null.
        /// </summary>
        public ClientePdvDTO BuscarClienteApi(string cpfCnpj)
        {
            // The && short-circuits, so Program.connectionApi is read only after the connectivity
            // check succeeds.
            if (Internet.Conectado() && Program.connectionApi)
            {
                // The catch covers the HTTP call, the JSON mapping and Incluir, so any failure in
                // those steps also returns null.
                try
                {
                    var request = new Http();
                    var url = Program.ApiMelbeTro + "Cliente/ListaCliente?cpfCnpj=" + cpfCnpj;
                    // Item1 carries the HTTP status and Item2 the response body.
                    Tuple<HttpStatusCode, string> resposta = request.Get(url, true);
                    if (resposta.Item1 == HttpStatusCode.OK)
                    {
                        // Because the result is dynamic, each retornoApi["..."] value is converted
                        // to the DTO property's type at run time. A value that cannot convert
                        // throws, and the catch below turns that into null.
                        dynamic retornoApi = JsonConvert.DeserializeObject<dynamic>(resposta.Item2);
                        // camposAdicionais is set to null here because the API reply is not read
                        // for it.
                        ClientePdvDTO clienteRetorno = new ClientePdvDTO()
                        {
                            camposAdicionais = null,
                            cli_id = retornoApi["cli_id"],
                            cli_codigo = retornoApi["cli_codigo"],
                            cli_dataalteracao = retornoApi["cli_dataalteracao"],
                            cli_naoprotestar = retornoApi["cli_naoprotestar"],
                            cli_observacao = retornoApi["cli_observacao"],
                            cli_regimetributariofiscal = retornoApi["cli_regimetributariofiscal"],
                            cli_validadelimitecred = retornoApi["cli_validadelimitecred"],
                            cli_valorlimitecredito = retornoApi["cli_valorlimitecredito"],
                            cli_vendasomenteavista = retornoApi["cli_vendasomenteavista"],
                            ecv_id = retornoApi["ecv_id"]
                        };
                        List<ClienteEnderecoDTO> enderecos = new List<ClienteEnderecoDTO>();
                        // This loop requires an "enderecos" array in the reply. Several API names
                        // differ from the DTO names, for example bai_nome becomes pee_bairro,
                        // log_logradouro becomes pee_endereco and est_sigla becomes pee_uf.
                        foreach (var item in retornoApi["enderecos"])
                        {
                            ClienteEnderecoDTO endNovo = new ClienteEnderecoDTO()
                            {
                                pee_bairro = item["bai_nome"],
                                pee_cep = item["cep_cep"],
                                pee_cidade = item["cid_nome"],
                                pee_complemento = item["pee_complemento"],
                                pee_endereco = item["log_logradouro"],
                                pee_enderecoprincipal = item["pee_enderecoprincipal"],
                                pee_id = item["pee_id"],
                                pee_numero = item["pee_numero"],
                                pee_referencia = item["pee_localreferencia"],
                                pee_uf = item["est_sigla"],
                                pse_id = item["pse_id"],
                                tpe_id = item["tpe_id"]
                            };
                            enderecos.Add(endNovo);
                        }
                        clienteRetorno.endereco = enderecos;

                        clienteRetorno.pef_apelido = retornoApi["pef_apelido"];
                        clienteRetorno.pef_cpf = retornoApi["pef_cpf"];
                        clienteRetorno.pef_datanascimento = retornoApi["pef_datanascimento"];
                        clienteRetorno.pef_nomemae = retornoApi["pef_nomemae"];
                        clienteRetorno.pef_nomepai = retornoApi["pef_nomepai"];
                        clienteRetorno.pef_produtorrural = retornoApi["pef_produtorrural"];
                        clienteRetorno.pef_renda = retornoApi["pef_renda"];
                        clienteRetorno.pef_rg = retornoApi["pef_rg"];
                        clienteRetorno.pef_rgdataexpedicao = retornoApi["pef_rgdataexpedicao"];
                        clienteRetorno.pef_rgorgaoexpedidor = retornoApi["pef_rgorgaoexpedidor"];
                        clienteRetorno.pef_rguf = retornoApi["pef_rguf"];
                        clienteRetorno.pef_sexo = retornoApi["pef_sexo"];

                        clienteRetorno.pej_cnpj = retornoApi["pej_cnpj"];
                        clienteRetorno.pej_datafundacao = retornoApi["pej_datafundacao"];
                        clienteRetorno.pej_emailpessoacontato = retornoApi["pej_emailpessoacontato"];
                        clienteRetorno.pej_inscricaoestadual = retornoApi["pej_inscricaoestadual"];
                        clienteRetorno.pej_inscricaomunicipal = retornoApi["pej_inscricaomunicipal"];
                        clienteRetorno.pej_nomefantasia = retornoApi["pej_nomefantasia"];
                        clienteRetorno.pej_pessoacontato = retornoApi["pej_pessoacontato"];

                        clienteRetorno.pes_fisicajuridica = retornoApi["pes_fisicajuridica"];
                        // A pes_id of 0 from the API is stored as null. For example, 0 gives null
                        // and later a false flag for Incluir, while 15 is kept and gives true.
                        clienteRetorno.pes_id = retornoApi["pes_id"] == 0 ? null : retornoApi["pes_id"];
                        clienteRetorno.pes_idestrangeiro = retornoApi["pes_idestrangeiro"];
                        clienteRetorno.pes_nome = retornoApi["pes_nome"];

                        // The top-level psc_numero and psc_principal are copied in addition to the
                        // per-phone entries built below from "telefones".
                        clienteRetorno.psc_numero = retornoApi["psc_numero"];
                        clienteRetorno.psc_principal = retornoApi["psc_principal"];
                        List<ClienteTelefoneDTO> telefone = new List<ClienteTelefoneDTO>();
                        foreach (var item in retornoApi["telefones"])
                        {
                            ClienteTelefoneDTO telNovo = new ClienteTelefoneDTO()
                            {
                                psc_id = item["psc_id"],
                                psc_numero = item["psc_numero"],
                                psc_observacao = item["psc_observacao"],
                                psc_principal = item["psc_principal"],
                                psc_ramal = item["psc_ramal"],
                                tpt_id = item["tpt_id"]
                            };
                            telefone.Add(telNovo);
                        }
                        clienteRetorno.telefone = telefone;

                        // Incluir takes the customer as a JSON string, so the finished DTO,
                        // including both lists, is serialized here.
                        var clienteJson = JsonConvert.SerializeObject(clienteRetorno);
                        // The flag depends only on pes_id after the 0-to-null mapping above. A
                        // null pes_id passes false, and any other value passes true.
                        bool salvarApenasLocal = clienteRetorno.pes_id == null ? false : true;
                        this.Incluir(clienteJson, salvarApenasLocal);

                        return clienteRetorno;
                    }
                    else
                    {
                        // When the status is not OK, nothing is mapped or passed to Incluir.
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                // This branch returns null without any request when there is no connection or the
                // API is disabled.
                return null;
            }
        }
    }
}
