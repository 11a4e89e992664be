/*
 * Creates and updates local customer records for the point of sale, and also stores the customer's
 * additional-field values. Both IncluirCliente and Editar read the company parameters for
 * Program.CodigoEmpresa to settle the cash-only flag before writing. They write the customer row
 * first, because each dependent save (addresses, phones, credit analysis, authorized persons)
 * needs the Id that row receives. Sending the customer on through EnviarClienteMelbetro comes last
 * and can be switched off by a parameter. SalvarDadosCamposAdicionaisCliente upserts one
 * ClienteCampoAdicional row per recognised key of a JSON object, matched by the local id or the
 * central id.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        private Cliente IncluirCliente(ClientePdvDTO _cliente, bool salvarApenasLocal = false)
        {
            var _repoParamEmp = new RepositorioBase<ParametrosEmpresa>(new BancoDados());
            var QueryParamEmp = string.Format(@"SELECT * FROM ParametrosEmpresa WHERE emp_id = {0}", Program.CodigoEmpresa);
            // When the query returns no row, parametroEmpresa is null and the DTO's cash-only
            // value is kept unchanged.
            var parametroEmpresa = _repoParamEmp.ComandoSql(QueryParamEmp).DefaultIfEmpty(null).FirstOrDefault();

            bool? _cli_vendaOmenteAVista = _cliente.cli_vendasomenteavista;
            string pef_rg = null;
            // An empty or null RG from the DTO is stored as null, so an empty string never reaches
            // the entity on inclusion.
            if (!string.IsNullOrEmpty(_cliente.pef_rg))
            {
                pef_rg = _cliente.pef_rg;
            }
            if (parametroEmpresa != null)
            {
                // The flag is forced to true only when the company uses credit limits and the
                // customer has no limit. For example, a null limit with par_usalimitecredito on
                // gives true, while a limit of 500 keeps whatever the DTO sent, including null or
                // false.
                if (parametroEmpresa.par_usalimitecredito)
                {
                    if (_cliente.cli_valorlimitecredito != null)
                    {
                        _cli_vendaOmenteAVista = _cliente.cli_vendasomenteavista;
                    }
                    else
                    {
                        _cli_vendaOmenteAVista = true;
                    }
                }
                else
                {
                    _cli_vendaOmenteAVista = _cliente.cli_vendasomenteavista;
                }
            }

            // The constructor takes positional arguments, so their order must match its parameter
            // list exactly. The literal 0 and the three nulls are passed as they stand. The
            // returned entity's Id is used by every later step.
            Cliente retorno = _repositorioCliente.Incluir(new Cliente(
                 _cliente.cli_id
                , TextoHelper.RemoveEspacoInicioFinal(_cliente.pes_nome)
                , _cliente.pes_fisicajuridica
                , _cliente.pes_idestrangeiro
                , _cliente.pef_cpf
                , _cliente.pej_cnpj
                , _cliente.ecv_id
                , _cliente.pef_datanascimento
                , _cliente.pef_sexo
                , pef_rg
                , _cliente.pef_rgorgaoexpedidor
                , _cliente.pef_rgdataexpedicao
                , _cliente.pef_rguf
                , _cliente.pef_apelido
                , _cliente.pef_nomepai
                , _cliente.pef_nomemae
                , _cliente.pef_renda
                , _cliente.pef_produtorrural
                , 0
                , _cliente.pej_inscricaoestadual
                , _cliente.pej_nomefantasia
                , _cliente.pej_pessoacontato
                , _cliente.pej_emailpessoacontato
                , _cliente.cli_naoprotestar
                , _cliente.cli_valorlimitecredito
                , _cliente.cli_validadelimitecred
                , _cliente.cli_observacao
                , _cliente.cli_regimetributariofiscal
                , _cli_vendaOmenteAVista
                , _cliente.pes_id
                , null
                , null
                , null
                , _cliente.cli_naogerardadosfiscais));

            // Addresses and phones are written only when their lists have items, each with the new
            // customer's Id as the owner key.
            if (_cliente.endereco.Count() > 0)
            {
                var _clienteEnderecoAppService = new ClienteEnderecoAppService();
                _clienteEnderecoAppService.Incluir(retorno.Id.Value, _cliente.endereco);
            }
            if (_cliente.telefone.Count() > 0)
            {
                var _clienteTelefoneAppService = new ClienteTelefoneAppService();
                _clienteTelefoneAppService.Incluir(retorno.Id.Value, _cliente.telefone);
            }

            // A credit-analysis record is added on every inclusion with the limit as saved, even
            // when that limit is null.
            var _analiseCreditoAppService = new AnaliseCreditoAppService();
            _analiseCreditoAppService.Incluir(retorno.Id.Value, retorno.cli_valorlimitecredito);

            if (_cliente.pessoaAutorizada != null)
            {
                var _clientePessoaAutorizadaAppService = new ClientePessoaAutorizadaAppService();
                // Existing authorized persons for this Id are deleted before the new set is added,
                // so the set is replaced rather than appended to. Nothing is touched when the DTO
                // has none.
                _clientePessoaAutorizadaAppService.Excluir(retorno.Id.Value);
                _clientePessoaAutorizadaAppService.Incluir(retorno.Id.Value, _cliente.pessoaAutorizada);
            }

            // With salvarApenasLocal true the customer stays only in the local database. Otherwise
            // the DTO, the local Id and the additional-field data are handed to
            // EnviarClienteMelbetro.
            if (!salvarApenasLocal)
            {
                EnviarClienteMelbetro(_cliente, retorno.Id.Value, _cliente.camposAdicionais);
            }

            return retorno;
        }

        /// <summary>
        /// dadosCliente is a JSON object whose keys are additional-field model names. idClientePDV
        /// is the local customer id and idCliente the optional central id. Both ids are written on
        /// new rows.
        /// </summary>
        private void SalvarDadosCamposAdicionaisCliente(int idClientePDV, long? idCliente, string dadosCliente)
        {            
            // Any exception from deserializing, date parsing or saving is caught and discarded.
            // Fields handled before the failure stay saved, later ones are skipped, and the caller
            // gets no signal.
            try
            {
                if(dadosCliente != null)
                {
                    RepositorioBase<ClienteCampoAdicional> _repoClienteCampoAdicional = new RepositorioBase<ClienteCampoAdicional>(new BancoDados());
                    RepositorioBase<CampoAdicional> _repoCampoAdicional = new RepositorioBase<CampoAdicional>(new BancoDados());            

                    var dadosCamposAdicionais = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(dadosCliente);
                    foreach (var campo in dadosCamposAdicionais)
                    {
                        // Keys are matched to cac_model without regard to case, so "Campo" and
                        // "campo" hit the same field. Keys with no matching CampoAdicional are
                        // ignored.
                        var campoAd = _repoCampoAdicional.Buscar(c => c.cac_model.ToLower() == campo.Key.ToLower());
                        if (campoAd != null)
                        {
                            string valor = null;
                            // A JSON null leaves valor null, which clears the stored value on an
                            // existing row.
                            if(campo.Value != null)
                            {
                                if (campoAd.cac_tipocampo == MelbeTro.Helpers.TipoCampoEnum.Data)
                                {
                                    // Date fields are parsed with DateTime.Parse, which uses the
                                    // current culture, and then formatted by
                                    // DataHelpers.RetornaData. A value that does not parse throws
                                    // and ends the loop through the catch below.
                                    valor = MelbeTro.Helpers.DataHelpers.RetornaData(DateTime.Parse(campo.Value.ToString()));
                                }
                                else
                                {
                                    valor = campo.Value.ToString();
                                }
                            }                                
                            // Existing rows are looked up by the central customer id (idCliente),
                            // not by the local id. When idCliente is null, the row is looked up
                            // by the local id instead.
                            var clienteCampoAd = idCliente == null ? _repoClienteCampoAdicional.Buscar(cc => cc.ClienteId == idClientePDV && cc.cac_id == campoAd.cac_id) : _repoClienteCampoAdicional.Buscar(cc => cc.cli_id == idCliente && cc.cac_id == campoAd.cac_id);
                            // An existing row only has its value replaced. A new row is created
                            // with a null id of its own.
                            if (clienteCampoAd != null)
                            {
                                clienteCampoAd.cca_valor = valor;
                                _repoClienteCampoAdicional.Editar(clienteCampoAd);
                            }
                            else
                            {                               
                                clienteCampoAd = new ClienteCampoAdicional(null, idClientePDV, idCliente, campoAd.cac_id, valor);
                                _repoClienteCampoAdicional.Incluir(clienteCampoAd);
                            }
                        }
                    }
                }                                              
            }
            catch
            {               
            }            
        }

        /// <summary>
        /// dados must hold a JSON string shaped like ClientePdvDTO. The record to change is found
        /// by the DTO's Id, and every listed field is overwritten from the DTO, including with
        /// nulls.
        /// </summary>
        public Cliente Editar(dynamic dados, bool enviarParaMelbeTro = true)
        {
            ClientePdvDTO _cliente = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<ClientePdvDTO>(dados);
            var _clienteEditar = _repositorioCliente.BuscarPorId(_cliente.Id);

            var _repoParamEmp = new RepositorioBase<ParametrosEmpresa>(new BancoDados());
            var QueryParamEmp = string.Format(@"SELECT * FROM ParametrosEmpresa WHERE emp_id = {0}", Program.CodigoEmpresa);
            var parametroEmpresa = _repoParamEmp.ComandoSql(QueryParamEmp).DefaultIfEmpty(null).FirstOrDefault();
            // This applies the same cash-only rule as inclusion: it is forced to true only when
            // credit limits are in use and the limit is null.
            bool? _cli_vendaOmenteAVista = _cliente.cli_vendasomenteavista;
            if (parametroEmpresa != null)
            {
                if (parametroEmpresa.par_usalimitecredito)
                {
                    if (_cliente.cli_valorlimitecredito != null)
                    {
                        _cli_vendaOmenteAVista = _cliente.cli_vendasomenteavista;
                    }
                    else
                    {
                        _cli_vendaOmenteAVista = true;
                    }
                }
                else
                {
                    _cli_vendaOmenteAVista = _cliente.cli_vendasomenteavista;
                }
            }

            _clienteEditar.pes_nome = TextoHelper.RemoveEspacoInicioFinal(_cliente.pes_nome);
            _clienteEditar.pes_fisicajuridica = _cliente.pes_fisicajuridica;
            _clienteEditar.pes_idestrangeiro = _cliente.pes_idestrangeiro;
            _clienteEditar.pef_cpf = _cliente.pef_cpf;
            _clienteEditar.pej_cnpj = _cliente.pej_cnpj;
            _clienteEditar.ecv_id = _cliente.ecv_id;
            _clienteEditar.pef_datanascimento = _cliente.pef_datanascimento;
            _clienteEditar.pef_sexo = _cliente.pef_sexo;
            // Here the RG is copied as given, without the empty-to-null step used on inclusion.
            _clienteEditar.pef_rg = _cliente.pef_rg;
            _clienteEditar.pef_rgorgaoexpedidor = _cliente.pef_rgorgaoexpedidor;
            _clienteEditar.pef_rgdataexpedicao = _cliente.pef_rgdataexpedicao;
            _clienteEditar.pef_rguf = _cliente.pef_rguf;
            _clienteEditar.pef_apelido = _cliente.pef_apelido;
            _clienteEditar.pef_nomepai = _cliente.pef_nomepai;
            _clienteEditar.pef_nomemae = _cliente.pef_nomemae;
            _clienteEditar.pef_renda = _cliente.pef_renda;
            _clienteEditar.pef_produtorrural = _cliente.pef_produtorrural;
            _clienteEditar.pej_inscricaoestadual = _cliente.pej_inscricaoestadual;
            _clienteEditar.pej_nomefantasia = _cliente.pej_nomefantasia;
            _clienteEditar.pej_pessoacontato = _cliente.pej_pessoacontato;
            _clienteEditar.pej_emailpessoacontato = _cliente.pej_emailpessoacontato;
            _clienteEditar.cli_naoprotestar = _cliente.cli_naoprotestar;
            _clienteEditar.cli_vendasomenteavista = _cli_vendaOmenteAVista;
            _clienteEditar.cli_valorlimitecredito = _cliente.cli_valorlimitecredito;
            _clienteEditar.cli_observacao = _cliente.cli_observacao;
            _clienteEditar.cli_regimetributariofiscal = _cliente.cli_regimetributariofiscal;
            // The change time is stamped with the local clock on every edit.
            _clienteEditar.cli_dataalteracao = DateTime.Now;
            _clienteEditar.cli_naogerardadosfiscais = _cliente.cli_naogerardadosfiscais;

            // The customer row is saved before the dependent records, which reuse its Id.
            _repositorioCliente.Editar(_clienteEditar);

            var _clienteEnderecoAppService = new ClienteEnderecoAppService();
            // Addresses and phones are passed on even when the lists are empty. What an empty list
            // does to stored rows depends on EditarEndereco and EditarTelefone.
            _clienteEnderecoAppService.EditarEndereco(_clienteEditar.Id.Value, _cliente.endereco);

            var _clienteTelefoneAppService = new ClienteTelefoneAppService();
            _clienteTelefoneAppService.EditarTelefone(_clienteEditar.Id.Value, _cliente.telefone);

            var _analiseCreditoAppService = new AnaliseCreditoAppService();
            // The customer's existing credit-analysis records are removed, then one is added with
            // the limit just saved. Each edit therefore rewrites this data from the current limit.
            _analiseCreditoAppService.Excluir(_clienteEditar.Id.Value);
            _analiseCreditoAppService.Incluir(_clienteEditar.Id.Value, _clienteEditar.cli_valorlimitecredito);

            // A null pessoaAutorizada leaves the stored authorized persons as they are.
            if (_cliente.pessoaAutorizada != null)
            {
                var _clientePessoaAutorizadaAppService = new ClientePessoaAutorizadaAppService();
                _clientePessoaAutorizadaAppService.Editar(_clienteEditar.Id.Value, _cliente.pessoaAutorizada);
            }           

            // Sending defaults to on. Callers pass false to keep the change local, for example
            // when applying data that came from outside.
            if (enviarParaMelbeTro)
            {
                EnviarClienteMelbetro(_cliente, _clienteEditar.Id.Value, _cliente.camposAdicionais);
            }

            return _clienteEditar;

        }
    }
}
