/*
 * Turns a local client record into a loosely typed payload for the server and queues it for
 * synchronization. The method copies the DTO's personal, company, credit, phone, address and
 * authorized-person data into nested ExpandoObjects, renaming some fields on the way. It stores
 * the additional fields locally through SalvarDadosCamposAdicionaisCliente. It then serializes the
 * payload with Json.NET and hands it to SincronizaDadosAppService as a pending instruction, which
 * is registered and then sent. The cli_id decides whether that instruction is an inclusion or an
 * edit.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        /// <summary>
        /// idCliente is the local key that the pending instruction is tied to, while
        /// _cliente.cli_id is the server id. camposAdicionais is both embedded in the payload and
        /// saved locally.
        /// </summary>
        private void EnviarClienteMelbetro(ClientePdvDTO _cliente, int idCliente, string camposAdicionais = null)
        {
            dynamic objCliente = new System.Dynamic.ExpandoObject();
            // pes_id stays null here and is only filled in the edit branch, so an inclusion always
            // sends a null pes_id.
            objCliente.pes_id = null;
            objCliente.pes_fisicajuridica = _cliente.pes_fisicajuridica;
            objCliente.pef_cpf = _cliente.pef_cpf;
            objCliente.pej_cnpj = _cliente.pej_cnpj;
            objCliente.pes_nome = _cliente.pes_nome;
            objCliente.pes_idestrangeiro = _cliente.pes_idestrangeiro;
            objCliente.pes_orgaopublico = false;

            #region Complemento
            // The civil status id is sent wrapped in an object, so the ecv_id key holds a nested
            // object with its own ecv_id field rather than the raw value.
            dynamic complemento = new System.Dynamic.ExpandoObject();
            complemento.ecv_id = _cliente.ecv_id;
            objCliente.ecv_id = complemento;
            objCliente.pef_datanascimento = _cliente.pef_datanascimento;
            objCliente.pef_codigocidadenascimento = null;
            objCliente.pef_sexo = _cliente.pef_sexo;
            objCliente.pef_rg = _cliente.pef_rg;
            objCliente.pef_rgorgaoexpedidor = _cliente.pef_rgorgaoexpedidor;
            objCliente.pef_rgdataexpedicao = _cliente.pef_rgdataexpedicao;
            objCliente.pef_rguf = _cliente.pef_rguf;
            objCliente.pef_apelido = _cliente.pef_apelido;
            objCliente.pef_nomepai = _cliente.pef_nomepai;
            objCliente.pef_nomemae = _cliente.pef_nomemae;
            objCliente.pef_renda = _cliente.pef_renda;
            objCliente.pef_produtorrural = _cliente.pef_produtorrural;
            #endregion


            // The tax regime is also wrapped, and its value goes under the key named key.
            dynamic regimeTributario = new System.Dynamic.ExpandoObject();
            regimeTributario.key = _cliente.cli_regimetributariofiscal;
            objCliente.regimeTributario = regimeTributario;
            objCliente.cli_valorlimitecredito = _cliente.cli_valorlimitecredito;
            objCliente.cli_datafinallimitecred = _cliente.cli_validadelimitecred;
            objCliente.cli_naoprotestar = _cliente.cli_naoprotestar;
            // Active is forced to true, and the inclusion date is the local clock at send time, on
            // edits as well as inclusions.
            objCliente.cli_ativo = true;
            objCliente.cli_datainclusao = DateTime.Now;
            objCliente.cli_vendasomenteavista = _cliente.cli_vendasomenteavista;
            objCliente.cli_naogerardadosfiscais = _cliente.cli_naogerardadosfiscais;
            objCliente.cli_observacao = _cliente.cli_observacao;
            objCliente.pej_datafundacao = _cliente.pej_datafundacao;
            objCliente.pej_inscricaoestadual = _cliente.pej_inscricaoestadual;
            // Starts empty and is replaced after the address loop by the first address's UF when
            // there is at least one address.
            objCliente.pej_inscuf = "";
            objCliente.pej_nomefantasia = _cliente.pej_nomefantasia;
            objCliente.pej_inscricaomunicipal = _cliente.pej_inscricaomunicipal;
            objCliente.pej_pessoacontato = _cliente.pej_pessoacontato;
            objCliente.pej_emailpessoacontato = _cliente.pej_emailpessoacontato;
            objCliente.pej_baixadoreceita = false;
            objCliente.pej_databaixasefaz = null;
            objCliente.pej_pessoacontato = _cliente.pej_pessoacontato;
            objCliente.listaOrgaoPublico = new List<dynamic>();
            
            // A new ExpandoObject is created on every pass, so each list entry is a separate
            // object even though the variable is declared outside the loop.
            dynamic objTelefone = null;
            dynamic listaTelefones = new List<dynamic>();

            // There is no null check here, so _cliente.telefone must not be null or the foreach
            // throws.
            foreach(var telefone in _cliente.telefone)
            {
                dynamic tpt = new System.Dynamic.ExpandoObject();
                tpt.tpt_id = telefone.tpt_id;

                objTelefone = new System.Dynamic.ExpandoObject();
                objTelefone.psc_id = telefone.psc_id;
                objTelefone.tpt = tpt;
                objTelefone.psc_ativo = true;
                objTelefone.psc_numero = telefone.psc_numero;
                objTelefone.psc_ramal = telefone.psc_ramal;
                objTelefone.psc_principal = telefone.psc_principal;
                objTelefone.psc_whatsapp = telefone.psc_whatsapp;
                objTelefone.psc_observacao = telefone.psc_observacao;
                
                listaTelefones.Add(objTelefone);
            }

            objCliente.listaTelefones = listaTelefones;

            dynamic objEndereco = null;
            dynamic listaEnderecos = new List<dynamic>();
            // Same precondition for _cliente.endereco. Several fields are renamed: pee_cep goes to
            // both cep_cep and cep, pee_endereco goes to logradouro, and pee_referencia goes to
            // pee_localreferencia.
            foreach (ClienteEnderecoDTO endereco in _cliente.endereco)
            {
                dynamic pais = new System.Dynamic.ExpandoObject();
                pais.pse_id = endereco.pse_id;

                objEndereco = new System.Dynamic.ExpandoObject();
                objEndereco.pais = pais;

                dynamic tipoEndereco = new System.Dynamic.ExpandoObject();
                tipoEndereco.tpe_id = endereco.tpe_id;

                objEndereco.pee_id = endereco.pee_id;
                objEndereco.tipoEndereco = tipoEndereco;
                objEndereco.cep_cep = endereco.pee_cep;
                objEndereco.bairro = endereco.pee_bairro;
                objEndereco.logradouro = endereco.pee_endereco;
                objEndereco.pee_complemento = endereco.pee_complemento;
                objEndereco.pee_localreferencia = endereco.pee_referencia;
                objEndereco.pee_ativo = true;
                // This false is overwritten below by the DTO's pee_enderecoprincipal, so the DTO
                // value is what gets sent.
                objEndereco.pee_enderecoprincipal = false;
                objEndereco.pee_numero = endereco.pee_numero;
                // Coordinates are always sent as empty strings.
                objEndereco.pee_latitude = "";
                objEndereco.pee_longitude = "";
                objEndereco.pee_uf = endereco.pee_uf;
                objEndereco.uf = endereco.pee_uf;
                objEndereco.cid_descricao = endereco.pee_cidade;
                objEndereco.cep = endereco.pee_cep;
                objEndereco.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                objEndereco.pie_inscricaoestadual = endereco.pie_inscricaoestadual;
                listaEnderecos.Add(objEndereco);
            }

            // Example: addresses with UF "SP" and then "RJ" give pej_inscuf "SP". With no
            // addresses it remains "".
            if (listaEnderecos.Count > 0)
            {
                objCliente.pej_inscuf = listaEnderecos[0].pee_uf;
            }

            objCliente.listaEnderecos = listaEnderecos;

            objCliente.camposAdicionais = camposAdicionais;
            // The local save runs before the JSON is built, on both the inclusion and the edit
            // path, and receives both the local and the server id.
            SalvarDadosCamposAdicionaisCliente(idCliente, _cliente.cli_id, camposAdicionais);

            List<dynamic> listaPessoasAutorizadas = new List<dynamic>();

            // A null collection yields an empty list in the payload. Each entry's grauParentesco
            // is read without a check, so it must be set.
            if(_cliente.pessoaAutorizada != null)
            {
                foreach(var pessoa in _cliente.pessoaAutorizada)
                {
                    dynamic objPessoaAutorizadaTemp = new System.Dynamic.ExpandoObject();

                    dynamic objGrauParentesco = new System.Dynamic.ExpandoObject();
                    objGrauParentesco.grp_id = pessoa.grauParentesco.grp_id;
                    objGrauParentesco.grp_descricao = pessoa.grauParentesco.grp_descricao;

                    objPessoaAutorizadaTemp.grauParentesco = objGrauParentesco;
                    objPessoaAutorizadaTemp.pea_id = pessoa.pea_id;
                    // The CPF and name move from the pef_/pes_ names to pea_ names. cli_id is
                    // copied from the client and is null or 0 for a client not yet on the server.
                    objPessoaAutorizadaTemp.pea_cpf = pessoa.pef_cpf;
                    objPessoaAutorizadaTemp.pea_nome = pessoa.pes_nome;
                    objPessoaAutorizadaTemp.pea_ativo = pessoa.pea_ativo;
                    objPessoaAutorizadaTemp.pea_codigodigital = pessoa.pea_codigodigital;
                    objPessoaAutorizadaTemp.cli_id = _cliente.cli_id;

                    listaPessoasAutorizadas.Add(objPessoaAutorizadaTemp);
                }
            }

            objCliente.listaPessoasAutorizadas = listaPessoasAutorizadas;

            // A null or 0 cli_id means the server has not assigned an id yet, so the payload goes
            // to Cliente/Incluir. Any other value, for example 57, takes the edit route.
            if (_cliente.cli_id == null || _cliente.cli_id == 0)
            {
                SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();
                // Serialization happens only after every member has been added. The ExpandoObject
                // becomes a JSON object whose properties are exactly the members set above.
                string json = JsonConvert.SerializeObject(objCliente);
                var instruction = new SincronizacaoDadosPendentes("Cliente/Incluir", "POST", json, "cliente", idCliente, "cli_id");
                // Enviar receives only the instruction's Id, so it depends on the instruction
                // having been registered by Incluir first.
                sincronizaDadosAppService.Incluir(instruction);
                sincronizaDadosAppService.Enviar(instruction.Id);
            }
            else
            {
                // These ids are added only on this path. The edit payload carries the server's
                // pes_id and cli_id, while an inclusion payload has no cli_id property at all.
                objCliente.pes_id = _cliente.pes_id;
                objCliente.cli_id = _cliente.cli_id;
                SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();
                string json = JsonConvert.SerializeObject(objCliente);
                // The same flow as the inclusion: same verb, table name and local key, with only
                // the route changed.
                var instruction = new SincronizacaoDadosPendentes("Cliente/Editar", "POST", json, "cliente", idCliente, "cli_id");
                sincronizaDadosAppService.Incluir(instruction);
                sincronizaDadosAppService.Enviar(instruction.Id);
            }
        }
    }
}
