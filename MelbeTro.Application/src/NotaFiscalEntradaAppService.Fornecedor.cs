 /*
  * Turns the issuer data of an incoming invoice, read from the dynamic `dadosNota`, into a
  * supplier DTO and saves it through `FornecedorAppService`. It adds a phone only when one is
  * given and builds one main address. The address city comes from the stored CEP record; when the
  * CEP is unknown, it is looked up through Postmon and saved together with a city, which is
  * created first if needed. The CNPJ/CPF length chooses between the individual and legal-entity
  * paths. A person found in the given company chooses between editing an existing supplier and
  * including one, and the saved `Fornecedor` is returned.
  */
 using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class NotaFiscalEntradaAppService : INotaFiscalEntradaAppService
    {
        private Fornecedor SalvarPessoa(int codigoEmpresa, long codigoLocal, dynamic dadosNota)
        {
            // Stays null until the edit or include call at the end assigns the saved supplier.
            Fornecedor _pessoa = null;

            Domain.DTO.API.Fornecedor objDTOPessoa = new Domain.DTO.API.Fornecedor();

            // Each repository here gets its own new `MelbeTroContext`, so entities tracked by one
            // are not seen as pending by another; the CEP insert below is committed through its
            // own context only.
            var _local = new LocalRepository(new Data.Context.MelbeTroContext());
            var _localEmpresa = _local.BuscarPorId(codigoLocal);

            FornecedorAppService _fornecedorAppService = new FornecedorAppService(null);

            List<Domain.DTO.API.PessoaTelefone> _listaTelefones = new List<Domain.DTO.API.PessoaTelefone>();

            // The dynamic member is cast to string, so a missing phone gives null and skips the
            // block, leaving the phone list empty rather than null.
            if (!string.IsNullOrEmpty((string)dadosNota.dadosFornecedor.endereco.ntf_telefoneemitente))
            {
                Domain.DTO.API.PessoaTelefone _telefone = new Domain.DTO.API.PessoaTelefone
                {
                    pes_id = 1,
                    psc_numero = (string)dadosNota.dadosFornecedor.endereco.ntf_telefoneemitente,
                    psc_ramal = "",
                    psc_principal = false,
                    psc_observacao = "",
                    psc_ativo = true,
                    tpt = new Domain.DTO.API.TipoTelefone { tpt_id = 1 }
                };
                _listaTelefones.Add(_telefone);
            }

            objDTOPessoa.listaTelefones = _listaTelefones;

            // Only one address is ever built: it is marked active and main, and its type id is 1
            // both on the address and on its nested type object.
            List<Domain.DTO.API.PessoaEndereco> _listaEnderecos = new List<Domain.DTO.API.PessoaEndereco>();
            Domain.DTO.API.PessoaEndereco _endereco = new Domain.DTO.API.PessoaEndereco();
            Domain.DTO.API.TipoEndereco _tipoEndereco = new Domain.DTO.API.TipoEndereco();
            _tipoEndereco.tpe_id = 1;
            _endereco.tpe_id = 1;

            CepRepository _cepRepository = new CepRepository(new Data.Context.MelbeTroContext());

            _endereco.bai_id = null;
            _endereco.pes_id = null;
            _endereco.lcd_id = null;
            _endereco.pee_complemento = "";
            _endereco.pee_localreferencia = "";
            _endereco.pee_ativo = true;
            _endereco.pee_enderecoprincipal = true;
            _endereco.pee_numero = (string)dadosNota.dadosFornecedor.endereco.ntf_numeroenderecoemitente;
            _endereco.pee_latitude = "";
            _endereco.pee_longitude = "";
            _endereco.tipoEndereco = _tipoEndereco;
            // The raw CEP string from the note is kept on the DTO, while the `CEP` value object
            // built from it is what the lookup compares.
            _endereco.cep = (string)dadosNota.dadosFornecedor.endereco.ntf_cepemitente;
            var cep = new Domain.ValueObjects.CEP(_endereco.cep);

            // Matches the stored record by the `CodigoCep` of its CEP against the `CodigoCep` of
            // the CEP built from the note.
            var _cep = _cepRepository.Buscar(cp => cp.cep_cep.CodigoCep == cep.CodigoCep);

            // Cria localidade no sistema caso o CEP não exista.
            if (_cep == null)
            {
                // Faz a consulta do CEP nas APIs pesquisadas.
                var _dadosCep = Postmon.PostmonClient.ConsultarCEP(_endereco.cep);
                // The `Cidade` from the Postmon result supplies the IBGE code, name and state
                // abbreviation used for the city lookup and creation.
                CidadeAppService _cidadeAppService = new CidadeAppService(null);
                // `DefaultIfEmpty(null).FirstOrDefault()` yields null when no city has that IBGE
                // code, which sends control into the creation branch.
                var _cidade = _cidadeAppService.buscaCidade(_dadosCep.Cidade.CodigoIBGE).DefaultIfEmpty(null).FirstOrDefault();            
                if (_cidade == null)
                {
                    // The state is found by the abbreviation Postmon returned, and its id is
                    // passed to the city include together with name, IBGE code and CEP.
                    var _estado = new Data.Repositories.EstadoRepository(new Data.Context.MelbeTroContext()).Buscar(e => e.est_sigla == _dadosCep.Cidade.Estado.Sigla);
                    _cidade = _cidadeAppService.Incluir(_estado.est_id, _dadosCep.Cidade.Nome, _dadosCep.Cidade.CodigoIBGE, _dadosCep.CEP);
                }
                CepAppService _cepAppService = new CepAppService(null);
                // Links the note's CEP to the found or new city id and commits at once, so the
                // `_cep.cid_id` read next is set whichever branch ran.
                _cep = new Domain.Entities.Cep(cep, _cidade.cid_id);
                _cepRepository.Inserir(_cep);
                _cepRepository.Commit();
            }

            // The address city always comes from the CEP record, not from any city text in the
            // note; neighbourhood and street stay as the note's free text.
            _endereco.cid_id = _cep.cid_id;
            _endereco.bairro = (string)dadosNota.dadosFornecedor.endereco.ntf_bairroemitente;
            _endereco.logradouro = (string)dadosNota.dadosFornecedor.endereco.ntf_logradouroemitente;
            _endereco.pais = null;

            _listaEnderecos.Add(_endereco);

            objDTOPessoa.listaEnderecos = _listaEnderecos;

            // Email and other-contact lists are sent empty but not null.
            List<Domain.DTO.API.PessoaEmail> _listaEmails = new List<Domain.DTO.API.PessoaEmail>();
            List<Domain.DTO.API.PessoaOutroContato> _listaOutrosContatos = new List<Domain.DTO.API.PessoaOutroContato>();

            objDTOPessoa.listaEmails = _listaEmails;
            objDTOPessoa.listaOutrosContatos = _listaOutrosContatos;
            // The cast unboxes the dynamic value, so the note must carry a boolean under
            // `excluirRegistros`.
            objDTOPessoa.excluirRegistros = (bool)dadosNota.excluirRegistros;

            objDTOPessoa.pef_produtorrural = false;
            objDTOPessoa.regimeTributario = null;
            objDTOPessoa.regimeFiscal = null;
            objDTOPessoa.cbo_id = null;
            objDTOPessoa.for_codigo = 0;
            objDTOPessoa.for_valorminimocompra = null;
            objDTOPessoa.for_observacao = "";
            objDTOPessoa.for_valorfretegratis = null;
            objDTOPessoa.for_prazomedioentrega = null;
            objDTOPessoa.for_codigobancoagencia = "";
            objDTOPessoa.for_numerocontacorrente = "";
            objDTOPessoa.for_ativo = true;
            // The inclusion date is today's date with no time part.
            objDTOPessoa.for_datainclusao = DateTime.Today;

            var cnpjcpf = (string)dadosNota.dadosFornecedor.ntf_cnpjcpfemit;

            // obter codigo da empresa
            objDTOPessoa.emp_id = 0;

            Domain.ValueObjects.InscricaoEstadual _inscEstadual;
            if ((string)dadosNota.dadosFornecedor.ntf_ieemitente != null)
            {
                var inscEstadual = (string)dadosNota.dadosFornecedor.ntf_ieemitente;
                var ufEstadual = (string)dadosNota.dadosFornecedor.ntf_ufemitente;
                _inscEstadual = new Domain.ValueObjects.InscricaoEstadual(inscEstadual, ufEstadual);
            }
            else
            {
                _inscEstadual = new Domain.ValueObjects.InscricaoEstadual("", "");
            }

            objDTOPessoa.pes_idestrangeiro = "";


            // atualizar se já existir
            objDTOPessoa.pes_id = null;
            objDTOPessoa.pej_id = null;
            objDTOPessoa.pef_id = null;

            // Starts as true and becomes false only when a person in this company that is already
            // a supplier is found, which is the case that leads to an edit.
            bool _novaPessoa = true;

            var _repPessoa = new PessoaRepository(new Data.Context.MelbeTroContext());

            // The test uses the raw string length: an 11-character value takes the individual path
            // with `pes_fisicajuridica` 1, and every other length, such as a 14-character CNPJ,
            // takes the legal-entity path with 2.
            if (cnpjcpf.Length == 11)
            {
                // CPF
                string _cpf = (string)dadosNota.dadosFornecedor.ntf_cnpjcpfemit;
                var _repPessoaFisica = new PessoaFisicaRepository(new Data.Context.MelbeTroContext());
                objDTOPessoa.pef_cpf = _cpf;
                objDTOPessoa.pes_fisicajuridica = 1;
                // Gets every individual with this CPF, across all companies; the loop then keeps
                // the first one whose person belongs to `codigoEmpresa`.
                var pesFisicaL = _repPessoaFisica.Consultar(pf => pf.pef_cpf.Numero == _cpf).ToList();
                if (pesFisicaL != null)
                {
                    Pessoa _pessoaCheck = null;
                    foreach (var item in pesFisicaL)
                    {
                        // `_pessoaCheck` is reassigned on every pass, so after the loop it is
                        // non-null only if a pass found a match and broke out; for example, with
                        // two CPF rows in other companies it ends as null.
                        _pessoaCheck = _repPessoa.Buscar(pe => pe.emp_id == codigoEmpresa && pe.pes_id == item.pes_id);
                        if (_pessoaCheck != null)
                        {
                            objDTOPessoa.pef_id = (int)item.pef_id;
                            objDTOPessoa.pes_id = (int)item.pes_id;
                            break;
                        }
                    }
                    if (_pessoaCheck != null)
                    {
                        objDTOPessoa.pes_id = (int)_pessoaCheck.pes_id;

                        // A match that is not yet a supplier leaves `_novaPessoa` true but keeps
                        // its `pes_id`, which is the case the include call handles.
                        if (_pessoaCheck.pes_fornecedor)
                        {
                            _novaPessoa = false;
                        }
                    }
                }
                else
                {
                    objDTOPessoa.pes_id = null;
                }
                // The individual's name comes from the same `nomeEmpresa` field as the legal
                // entity's, and the personal fields the note lacks are set to empty or null.
                objDTOPessoa.pes_nome = dadosNota.dadosFornecedor.nomeEmpresa;
                objDTOPessoa.ecv_id = null;
                objDTOPessoa.pef_datanascimento = null;
                objDTOPessoa.pef_codigocidadenascimento = null;
                objDTOPessoa.pef_sexo = "";
                objDTOPessoa.pef_rg = "";
                objDTOPessoa.pef_rgorgaoexpedidor = "";
                objDTOPessoa.pef_rgdataexpedicao = null;
                objDTOPessoa.pef_rguf = "";
                objDTOPessoa.pef_apelido = "";
                objDTOPessoa.pef_nomepai = "";
                objDTOPessoa.pef_nomemae = "";
                objDTOPessoa.pef_renda = null;
            }
            else
            {
                string _cnpj = (string)dadosNota.dadosFornecedor.ntf_cnpjcpfemit;
                var _repPessoaJuridica = new PessoaJuridicaRepository(new Data.Context.MelbeTroContext());
                objDTOPessoa.pej_cnpj = _cnpj;
                objDTOPessoa.pes_fisicajuridica = 2;
                // Same search as the CPF path, here against legal entities by CNPJ number, again
                // limited afterward to the given company.
                List<PessoaJuridica> pesJuridicaL = _repPessoaJuridica.Consultar(pj => pj.pej_cnpj.Numero == _cnpj).ToList();
                if (pesJuridicaL != null)
                {
                    Pessoa _pessoaCheck = null;
                    foreach (var item in pesJuridicaL)
                    {
                        // As in the CPF loop, a non-null value after the loop means a person in
                        // `codigoEmpresa` was found and its `pej_id` and `pes_id` were copied.
                        _pessoaCheck = _repPessoa.Buscar(pe => pe.emp_id == codigoEmpresa && pe.pes_id == item.pes_id);
                        if (_pessoaCheck != null)
                        {
                            objDTOPessoa.pej_id = item.pej_id;
                            objDTOPessoa.pes_id = (int)item.pes_id;
                            break;
                        }
                    }
                    if (_pessoaCheck != null)
                    {
                        objDTOPessoa.pes_id = (int)_pessoaCheck.pes_id;

                        if (_pessoaCheck.pes_fornecedor)
                        {
                            _novaPessoa = false;
                        }
                    }
                }
                else
                {
                    objDTOPessoa.pes_id = null;
                }
                objDTOPessoa.pej_datafundacao = null;
                objDTOPessoa.pes_nome = dadosNota.dadosFornecedor.nomeEmpresa;
                // Trade name, municipal registration, state and state registration are assigned
                // straight from the dynamic note fields.
                objDTOPessoa.pej_nomefantasia = dadosNota.dadosFornecedor.ntf_nomefantasiaemitente;
                objDTOPessoa.pej_inscricaomunicipal = dadosNota.dadosFornecedor.ntf_inscmunicipalemitente;
                objDTOPessoa.pej_pessoacontato = "";
                objDTOPessoa.pej_emailpessoacontato = "";
                objDTOPessoa.pej_baixadoreceita = false;
                objDTOPessoa.pej_databaixasefaz = null;
                objDTOPessoa.pej_inscuf = dadosNota.dadosFornecedor.ntf_ufemitente;
                objDTOPessoa.pej_inscricaoestadual = dadosNota.dadosFornecedor.ntf_ieemitente;
            }

            // Insert ou Update
            if (!_novaPessoa)
            {
                // Reached only for an existing supplier in this company, so the DTO already
                // carries that person's `pes_id` and individual or legal-entity id.
                _pessoa = _fornecedorAppService.Editar(codigoEmpresa, objDTOPessoa);
            }
            else
            {
                // A non-supplier match found in this company keeps its pes_id, so the insert makes
                // that person a supplier instead of creating a second one.
                _pessoa = _fornecedorAppService.Incluir(codigoEmpresa, objDTOPessoa);
            }
            
            // Returns whatever the edit or include call produced.
            return _pessoa;
        }
    }
}
