/*
 * Sends one locally stored client to the MelbeTro API so the remote system can register it. It
 * loads the client and its address and phone rows from the local repositories and builds each row
 * into a JObject. It nests these under a client JObject and POSTs the result as UTF-8 JSON to the
 * cliente/Incluir endpoint. Only a 200 OK response leads to VincularCli_id, which receives the
 * parsed response body together with the local client id, and then true is returned.
 */
using System.Collections.Generic;
using System;
using MelbeTro.Helpers;
using System.Linq;
using MelbeTro.PDV.Desktop.Util;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        public Boolean EnviarClienteMelbetro(Int32 codigoCliente)
        {
            // First() takes the first PDV record only to supply emp_id for the codigoEmpresa query
            // value; it throws InvalidOperationException when the PDV table is empty.
            var pdv = _repositorioPdv.ListarTodos().First();
            var cliente = _repositorioCliente.BuscarPorId(codigoCliente);

            var enderecos = new List<Object>();
            // Each address row becomes one JObject, with country and address type wrapped as
            // one-element arrays holding only the id; for example, pse_id 1 becomes
            // "pais":[{"pse_id":1}].
            foreach (var itemEnd in _repositorioClienteEndereco.ComandoSql("select * from ClienteEndereco where ClienteId = " + cliente.Id.ToString()))
            {
                dynamic jsonEnd = new JObject();
                dynamic jsonPsd = new JObject();
                jsonPsd.pse_id = itemEnd.pse_id;
                jsonEnd.pais = new JArray();
                jsonEnd.pais.Add(jsonPsd);

                jsonEnd.cep = itemEnd.pee_cep;
                jsonEnd.bairro = itemEnd.pee_bairro;
                jsonEnd.logradouro = itemEnd.pee_endereco;

                dynamic jsonTpe = new JObject();
                jsonTpe.tpe_id = itemEnd.tpe_id;
                jsonEnd.tipoEndereco = new JArray();
                jsonEnd.tipoEndereco.Add(jsonTpe);


                jsonEnd.pee_complemento = itemEnd.pee_complemento;
                jsonEnd.pee_localreferencia = itemEnd.pee_referencia;
                // Every address is sent as active and as the principal address whatever the row
                // holds, while latitude, longitude, state registration and uf go as empty strings.
                jsonEnd.pee_ativo = 1;
                jsonEnd.pee_enderecoprincipal = true;
                jsonEnd.pee_numero = itemEnd.pee_numero;   
                jsonEnd.pee_latitude = "";
                jsonEnd.pee_longitude = "";
                jsonEnd.pie_inscricaoestadual = "";
                jsonEnd.uf = "";
                enderecos.Add(jsonEnd);
            }

            var telefones = new List<Object>();
            // Phones follow the same pattern: tpt is a one-item array of the type id, and each
            // phone is sent as active.
            foreach (var itemTel in _repositorioClienteTelefone.ComandoSql("select * from ClienteTelefone where ClienteId = " + cliente.Id.ToString()))
            {
                dynamic jsonTel = new JObject();
                dynamic jsonTpt = new JObject();
                jsonTpt.tpt_id = itemTel.tpt_id;
                jsonTel.tpt = new JArray();
                jsonTel.tpt.Add(jsonTpt);

                jsonTel.psc_numero = itemTel.psc_numero;
                jsonTel.psc_ramal = itemTel.psc_ramal;
                jsonTel.psc_principal = itemTel.psc_principal;
                jsonTel.psc_observacao = itemTel.psc_observacao;
                jsonTel.psc_ativo = true;
                telefones.Add(jsonTel);
            }

            dynamic jsonCliente = new JObject();
            jsonCliente.pes_id = null;
            jsonCliente.pes_fisicajuridica = cliente.pes_fisicajuridica;
            jsonCliente.pes_nome = cliente.pes_nome;
            jsonCliente.pes_idestrangeiro = cliente.pes_idestrangeiro;
            jsonCliente.cli_ativo = true;

            // Only one document key is written, pef_cpf when pes_idestrangeiro equals the string
            // "1" and pej_cnpj otherwise, so the other key is absent from the JSON.
            if (cliente.pes_idestrangeiro == "1")
                jsonCliente.pef_cpf = cliente.pef_cpf;
            else
                jsonCliente.pej_cnpj = cliente.pej_cnpj;

            dynamic jsonEcv = new JObject();
            jsonEcv.ecv_id = cliente.ecv_id;
            // ecv_id ends up as a one-element array wrapping an object that carries the client's
            // ecv_id.
            jsonCliente.ecv_id = new JArray();
            jsonCliente.ecv_id.Add(jsonEcv);

            jsonCliente.pef_dataalteracao = cliente.cli_dataalteracao;
            jsonCliente.pef_datanascimento = cliente.pef_datanascimento;
            // The birth-city code is always sent as the constant 1 rather than read from the
            // client.
            jsonCliente.pef_codigocidadenascimento = 1;
            jsonCliente.pef_sexo = cliente.pef_sexo;
            jsonCliente.pef_rg = cliente.pef_rg;
            jsonCliente.pef_rgorgaoexpedidor = cliente.pef_rgorgaoexpedidor;
            jsonCliente.pef_rgdataexpedicao = cliente.pef_rgdataexpedicao;
            jsonCliente.pef_rguf = cliente.pef_rguf;
            jsonCliente.pef_apelido = cliente.pef_apelido;
            jsonCliente.pef_nomepai = cliente.pef_nomepai;
            jsonCliente.pef_nomemae = cliente.pef_nomemae;
            jsonCliente.pef_renda = cliente.pef_renda;
            jsonCliente.pef_produtorrural = cliente.pef_produtorrural;
            jsonCliente.pej_inscricaoestadual = cliente.pej_inscricaoestadual;
            jsonCliente.pej_emailpessoacontato = cliente.pej_emailpessoacontato;
            jsonCliente.pej_baixadoreceita = null;
            jsonCliente.pej_nomefantasia = cliente.pej_nomefantasia;
            jsonCliente.pej_pessoacontato = cliente.pej_pessoacontato;
            jsonCliente.cli_observacao = cliente.cli_observacao;
            jsonCliente.listaEnderecos = new JArray();
            jsonCliente.listaTelefones = new JArray();
            // Adding a List<object> to a JArray goes through JContainer.Add, which enumerates it,
            // so each address and phone becomes its own array element; a client with no rows sends
            // empty arrays.
            jsonCliente.listaEnderecos.Add(enderecos);
            jsonCliente.listaTelefones.Add(telefones);

            var content = new StringContent(jsonCliente.ToString(), Encoding.UTF8, "application/json");
            // Item1 of the returned tuple holds the HTTP status and Item2 holds the response body.
            var resultado = new Http().Post(Program.ApiMelbeTro + "cliente/Incluir?codigoEmpresa=" + pdv.emp_id.ToString(), content, true);
            // Only exactly 200 OK counts as success, so any other status, including other 2xx
            // codes, returns false without linking.
            if (resultado.Item1 == HttpStatusCode.OK)
            {
                // The body must parse as a JSON object, because JObject.Parse throws on anything
                // else.
                VincularCli_id(cliente.Id.Value, JObject.Parse(resultado.Item2));
                return true;
            }
            return false;
        }
    }
}
