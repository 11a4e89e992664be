/*
 * Sends every local client that has no server id (cli_id 0 or null) to the MelbeTro API, one POST
 * per client. For each client, its addresses and phones are read from the local tables and built
 * into JSON objects alongside the client's personal and company fields. The company code comes
 * from the first registered PDV. When the API answers OK, the parsed response body is passed to
 * VincularCli_id together with the local Id.
 */
#region bibliotecas
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.PDV.Desktop.Util;

#endregion

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        public bool EnviarClientesMelbetro()
        {
            // First() throws when no PDV is stored, so at least one PDV must exist before sending;
            // only that PDV's emp_id is used for every client.
            var pdv = _repositorioPdv.ListarTodos().First();

            // Clients whose cli_id is 0 or null are the pending ones; any client that fails to
            // send keeps that value here, so a later call selects it again.
            var listaClientes = _repositorioCliente.ListarTodos().Where(c => c.cli_id == 0 || c.cli_id == null);

            foreach (var cliente in listaClientes)
            {
                var listaEnderecos = new List<dynamic>();
                // Addresses are looked up by the local client Id. Each row becomes an object whose
                // country and address type are nested objects carrying only their ids.
                foreach (var endereco in
                    _repositorioClienteEndereco.ComandoSql(
                        "select * from ClienteEndereco where ClienteId = " + cliente.Id))
                {
                    dynamic clienteEndereco = new JObject();
                    clienteEndereco.pais = new JObject();
                    clienteEndereco.pais.pse_id = endereco.pse_id;
                    clienteEndereco.cep = endereco.pee_cep;
                    clienteEndereco.bairro = endereco.pee_bairro;
                    clienteEndereco.logradouro = endereco.pee_endereco;
                    clienteEndereco.tipoEndereco = new JObject();
                    clienteEndereco.tipoEndereco.tpe_id = endereco.tpe_id;
                    clienteEndereco.pee_complemento = endereco.pee_complemento;
                    clienteEndereco.pee_localreferencia = endereco.pee_referencia;
                    // Every address is sent as active, with empty latitude, longitude and state
                    // registration, whatever the local row holds.
                    clienteEndereco.pee_ativo = 1;
                    clienteEndereco.pee_numero = endereco.pee_numero;
                    clienteEndereco.pee_latitude = "";
                    clienteEndereco.pee_longitude = "";
                    clienteEndereco.pie_inscricaoestadual = "";
                    clienteEndereco.uf = endereco.pee_uf;
                    listaEnderecos.Add(clienteEndereco);
                }
                
                var listaTelefones = new List<dynamic>();
                foreach (var telefone in
                    _repositorioClienteTelefone.ComandoSql(
                        "select * from ClienteTelefone where ClienteId = " + cliente.Id))
                {
                    // The phone type is nested under tpt by id only, and every phone is marked
                    // active.
                    dynamic clienteTelefone = new JObject();
                    clienteTelefone.tpt = new JObject();
                    clienteTelefone.tpt.tpt_id = telefone.tpt_id;
                    clienteTelefone.psc_numero = telefone.psc_numero;
                    clienteTelefone.psc_ramal = telefone.psc_ramal;
                    clienteTelefone.psc_principal = telefone.psc_principal;
                    clienteTelefone.psc_observacao = telefone.psc_observacao;
                    clienteTelefone.psc_ativo = true;
                    listaTelefones.Add(clienteTelefone);
                }

                dynamic jsonCliente = new JObject();

                jsonCliente.pes_fisicajuridica = cliente.pes_fisicajuridica;
                jsonCliente.pes_nome = cliente.pes_nome;
                jsonCliente.pes_idestrangeiro = cliente.pes_idestrangeiro;
                jsonCliente.cli_ativo = true;
                // Only one document field is set: CPF when pes_idestrangeiro is "1", otherwise
                // CNPJ.
                if (cliente.pes_idestrangeiro == "1")
                {
                    jsonCliente.pef_cpf = cliente.pef_cpf;
                }
                else
                {
                    jsonCliente.pej_cnpj = cliente.pej_cnpj;
                }

                // Marital status id and birth city code are always sent as 1, not taken from the
                // client.
                jsonCliente.ecv_id = 1;

                jsonCliente.pef_datanascimento = cliente.pef_datanascimento;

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
                jsonCliente.pej_nomefantasia = cliente.pej_nomefantasia;
                jsonCliente.pej_pessoacontato = cliente.pej_pessoacontato;
                // The collected address and phone lists are attached under listaEnderecos and
                // listaTelefones.
                jsonCliente.listaEnderecos = new JArray();
                jsonCliente.listaEnderecos.Add(listaEnderecos);
                jsonCliente.listaTelefones = new JArray();
                jsonCliente.listaTelefones.Add(listaTelefones);
                var stringContent = new StringContent(jsonCliente.ToString(), Encoding.UTF8, "application/json");


                // The URL is the API base plus cliente/Incluir with the PDV's emp_id as
                // codigoEmpresa; the result is a pair of status code and response body.
                var response = new Http().Post(
                    Program.ApiMelbeTro + "cliente/Incluir" +
                    "?codigoEmpresa=" + pdv.emp_id,
                    stringContent, true);
                // Any status other than OK links nothing for this client, and the loop moves on to
                // the next one.
                if (response.Item1 == System.Net.HttpStatusCode.OK)
                {
                    VincularCli_id(cliente.Id.Value, JObject.Parse(response.Item2));
                }
            }

            // Returns true regardless of how many clients were accepted.
            return true;
        }
    }
}
