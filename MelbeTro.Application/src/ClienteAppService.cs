/*
 * Creates, edits, deactivates, deletes, looks up and lists the customers of a company. Each
 * Cliente row hangs off a Pessoa that is either a natural person (PessoaFisica, with a CPF) or a
 * legal entity (PessoaJuridica, with a CNPJ). The write methods first settle the Pessoa and its
 * detail record, then phones, e-mails, other contacts and addresses through other app services,
 * and only then the Cliente row, whose cli_id the later steps need. Every repository opens its own
 * new MelbeTroContext and commits by itself, so one save is a chain of separate commits rather
 * than one transaction. Reads either build SQL text for ComandoSql or walk repositories record by
 * record to fill DTOs.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.ClienteCRM;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net.Http;
using MelbeTro.Domain.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using AnaliseCredito = MelbeTro.Domain.Entities.AnaliseCredito;
using PessoaEnderecoDTO = MelbeTro.Domain.DTO.PessoaEnderecoDTO;

namespace MelbeTro.Application
{
    /// <summary>
    /// Holds no fields. Each method creates its own repositories and app services, so calls share
    /// nothing but the database. DownloadDados overrides the base class's sync download, and the
    /// other members are called directly.
    /// </summary>
    public class ClienteAppService : EntidadeDownloadAppService, IClienteAppService
    {

        /// <summary>
        /// Reads the client by primary key only, with no company filter. The caller must therefore
        /// already know that the cli_id belongs to its company. Several methods below make this
        /// check through the linked Pessoa instead.
        /// </summary>
        public Domain.Entities.Cliente Buscar(long codigoPessoaCliente)
        {
            var clienteRepository = new ClienteRepository(new MelbeTroContext());
            return clienteRepository.BuscarPorId(codigoPessoaCliente);
        }

        /// <summary>
        /// Saves the person behind a customer by creating or updating the Pessoa and its
        /// PessoaFisica or PessoaJuridica. It then always inserts a new Cliente row with a freshly
        /// generated cli_codigo. Contacts, addresses, authorised persons, the credit analysis and
        /// the additional fields follow, each committed on its own. The returned DTO carries the
        /// new cli_id, pes_id and cli_codigo, the person's name and type, and the stored CPF, or
        /// the CNPJ and state registration.
        /// </summary>
        public Domain.DTO.ClientePessoaDTO Incluir(int codigoEmpresa, Domain.DTO.API.Cliente cliente)
        {
            ClienteRepository clienteRepository = new ClienteRepository(new MelbeTroContext());
            // Stays 0 for a legal entity. It is passed to the address save near the end, which
            // gets a real pef_id only for natural persons.
            long codigoPessoaFisica = 0;
            long codigoPessoaJuridica;
            string cpfCnpj = "";
            // For a legal entity this empty registration is kept unless both the registration
            // number and its state are filled in. Its NumeroInscricaoEstadual is copied to the
            // returned DTO.
            InscricaoEstadual inscestadual = new InscricaoEstadual("", "");

            PessoaFisicaRepository pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
            PessoaFisicaAppService pessoaFisicaService = new PessoaFisicaAppService();
            PessoaFisica pessoaFisica = null;

            PessoaJuridicaRepository pessoaJuridicaRepository = new PessoaJuridicaRepository(new MelbeTroContext());
            PessoaJuridicaAppService pessoaJuridicaAppService = new PessoaJuridicaAppService();
            PessoaJuridica pessoaJuridica = null;

            Domain.DTO.ClientePessoaDTO dadosCliente = new ClientePessoaDTO();
            // Null when the company has no parameters row. The credit-limit rule further down then
            // falls back to the request's cli_vendasomenteavista.
            var parametrosEmpresa = new ParametrosEmpresaRepository(new MelbeTroContext())
                                                                             .Buscar(p => p.emp_id == codigoEmpresa);

            // A null or 0 pes_id makes the switch below search by document (CPF or CNPJ) instead
            // of by id.
            long codigoPessoa = (cliente.pes_id ?? 0);

            // pes_fisicajuridica must be set, because .Value throws on null. 1 selects a natural
            // person and 2 a legal entity. Any other value skips both lookups, so codigoPessoa
            // stays the request's pes_id.
            switch (cliente.pes_fisicajuridica.Value)
            {
                // PESSOA FISICA
                case 1:
                    // Both lookups are limited to codigoEmpresa, so an id or CPF that belongs to
                    // another company finds nothing here.
                    if (codigoPessoa > 0)
                    {
                        pessoaFisica = pessoaFisicaRepository
                                           .Buscar(pf => pf.Pessoa.emp_id == codigoEmpresa && pf.pes_id == codigoPessoa);
                    }
                    else
                    {
                        // Compares the request's pef_cpf text exactly with the stored CPF Numero.
                        // No digit extraction is done at this point, so an existing person is
                        // found only when the request carries the CPF in the same form as it is
                        // stored.
                        string cpfFiltro = cliente.pef_cpf;
                        pessoaFisica = pessoaFisicaRepository
                            .Buscar(pf => pf.Pessoa.emp_id == codigoEmpresa && pf.pef_cpf.Numero == cpfFiltro);

                    }

                    // When a detail record is found, its pes_id replaces codigoPessoa. When
                    // nothing is found, codigoPessoa keeps the request's pes_id (or 0), and the
                    // Pessoa lookup below decides whether a person is edited or created.
                    if (pessoaFisica != null)
                    {
                        codigoPessoa = pessoaFisica.pes_id;
                    }
                    break;

                //PESSOA JURIDICA
                case 2:

                    if (codigoPessoa > 0)
                    {
                        pessoaJuridica = pessoaJuridicaRepository.Buscar(pj => pj.Pessoa.emp_id == codigoEmpresa && pj.pes_id == codigoPessoa);
                    }
                    else
                    {
                        // Same search as in the natural-person branch: the exact CNPJ text against
                        // the stored Numero, limited to the company.
                        string cnpjFiltro = cliente.pej_cnpj;
                        pessoaJuridica = pessoaJuridicaRepository.Buscar(pj => pj.Pessoa.emp_id == codigoEmpresa && pj.pej_cnpj.Numero == cnpjFiltro);
                    }

                    if (pessoaJuridica != null)
                    {
                        codigoPessoa = pessoaJuridica.pes_id;
                    }
                    break;
            }

            PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());

            // Limited to the company. A pes_id of another company, or 0, returns null, and a new
            // Pessoa with a new pes_id is created below.
            var pessoa = pessoaRepository.Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            PessoaAppService pessoaAppService = new PessoaAppService();
            if (pessoa != null)
            {
                // Name, type, foreign id and public-body flag come from the request. The stored
                // supplier, seller, carrier, employee and driver flags are passed back unchanged,
                // so saving a person as a client does not clear its other roles.
                pessoa = pessoaAppService.Editar(pessoa.pes_id, codigoEmpresa, cliente.pes_nome, (FisicaJuridica)cliente.pes_fisicajuridica.Value, true, DateTime.Now, true, pessoa.pes_fornecedor, pessoa.pes_vendedor, pessoa.pes_transportador, pessoa.pes_funcionario, pessoa.pes_motorista, cliente.pes_idestrangeiro, cliente.pes_orgaopublico);
                codigoPessoa = pessoa.pes_id;
            }
            else
            {
                // A new person gets false in the same five positions where the edit call passes
                // the stored role flags. From here on, codigoPessoa is the id assigned by this
                // insert.
                pessoa = pessoaAppService.Incluir(codigoEmpresa, cliente.pes_nome, (FisicaJuridica)cliente.pes_fisicajuridica.Value, DateTime.Today, true, DateTime.Now, true, false, false, false, false, false, cliente.pes_idestrangeiro, cliente.pes_orgaopublico);
                codigoPessoa = pessoa.pes_id;
            }

            //Inclusão pessoa Física
            if (cliente.pes_fisicajuridica == 1)
            {

                // ecv_id stays null when either the nested object or its ecv_id is missing, so
                // both levels are optional in the request.
                int? ecv_id = null;
                if (cliente.ecv_id != null)
                {
                    if (cliente.ecv_id.ecv_id != null)
                    {
                        ecv_id = cliente.ecv_id.ecv_id;
                    }
                }

                // Built from the request text. The CPF value object's Numero, as returned by the
                // save, is what this branch copies to the returned DTO.
                var cpf = new CPF(cliente.pef_cpf);
                
                // PESSOA FISICA EXISTENTE
                if (pessoaFisica != null)
                {
                    // Editar and Incluir take the same data in different orders. Editar receives
                    // the RG right after the CPF, while Incluir receives it as its last argument,
                    // so any new field has to be placed separately in each call.
                    pessoaFisica = pessoaFisicaService.Editar(pessoaFisica.pef_id, codigoPessoa, ecv_id, cliente.pef_datanascimento, cliente.pef_codigocidadenascimento, DateTime.Today, cliente.pef_sexo, cpf, cliente.pef_rg,
                                              cliente.pef_rgorgaoexpedidor, cliente.pef_rgdataexpedicao, cliente.pef_rguf, cliente.pef_apelido, cliente.pef_nomepai, cliente.pef_nomemae, cliente.pef_renda, cliente.pef_produtorrural);
                }
                else
                {
                    // PESSOA FISICA NOVA
                    pessoaFisica = pessoaFisicaService.Incluir(codigoPessoa, ecv_id, cliente.pef_datanascimento, cliente.pef_codigocidadenascimento, DateTime.Today, cliente.pef_sexo, cpf, cliente.pef_rgorgaoexpedidor,
                                                                       cliente.pef_rgdataexpedicao, cliente.pef_rguf, cliente.pef_apelido, cliente.pef_nomepai, cliente.pef_nomemae, cliente.pef_renda,
                                                                       cliente.pef_produtorrural, cliente.pef_rg);

                }

                // codigoPessoaFisica is the pef_id, not the pes_id. Occupations, nationalities and
                // the address save are keyed by it.
                codigoPessoaFisica = pessoaFisica.pef_id;
                cpfCnpj = pessoaFisica.pef_cpf.Numero;
                dadosCliente.pef_cpf = cpfCnpj;

                // incluir ocupacao pessoa fisica
                if (cliente.listaOcupacao != null)
                {
                    // Only a null list is skipped here. An empty list is still passed on, unlike
                    // the phone, e-mail and contact lists below, which also need Count > 0.
                    PessoaOcupacaoAppService pessoaOcupacaoAppService = new PessoaOcupacaoAppService();
                    pessoaOcupacaoAppService.IncluirOcupacao(codigoPessoaFisica, cliente.listaOcupacao);
                }

                // incluir nacionalidade pessoa fisica
                if (cliente.listaNacionalidade != null)
                {
                    PessoaNacionalidadeAppService pessoaNacionalidadeAppService = new PessoaNacionalidadeAppService();
                    pessoaNacionalidadeAppService.IncluirNacionalidade(codigoPessoaFisica, cliente.listaNacionalidade);
                }
            }

            // INCLUI PESSOA JURIDICA
            if (cliente.pes_fisicajuridica == 2)
            {
                var cnpj = new CNPJ(cliente.pej_cnpj);
            
                // A registration is built only when both the number and the state are present.
                // Otherwise the empty registration created at the start of the method is sent to
                // the save.
                if (!string.IsNullOrWhiteSpace(cliente.pej_inscricaoestadual) && !string.IsNullOrWhiteSpace(cliente.pej_inscuf))
                {
                    inscestadual = new InscricaoEstadual(cliente.pej_inscricaoestadual, cliente.pej_inscuf);
                }

                // The contact e-mail is wrapped in the Email value object before it reaches either
                // the Editar or the Incluir call.
                var emailcontato = new Email(cliente.pej_emailpessoacontato);

                //EXISTE PESSOA JURIDICA
                if (pessoaJuridica != null)
                {
                    // An existing legal entity is edited under its own pej_id and the resolved
                    // codigoPessoa. The pej_id and CNPJ Numero of the returned record feed the
                    // public-body save and the DTO.
                    var pessoaJuridicaEditada = pessoaJuridicaAppService.Editar(pessoaJuridica.pej_id, codigoPessoa, cliente.pej_datafundacao,
                                                                                    cnpj, inscestadual, cliente.pej_nomefantasia, cliente.pej_inscricaomunicipal,
                                                                                    cliente.pej_pessoacontato, emailcontato,
                                                                                    cliente.pej_baixadoreceita, cliente.pej_databaixasefaz, false);

                    codigoPessoaJuridica = pessoaJuridicaEditada.pej_id;
                    cpfCnpj = pessoaJuridicaEditada.pej_cnpj.Numero;
                }
                else
                {
                    var pessoaJuridicaInclusao = pessoaJuridicaAppService.Incluir(codigoPessoa, cliente.pej_datafundacao, cnpj, inscestadual, cliente.pej_nomefantasia,
                                                                                      cliente.pej_inscricaomunicipal, cliente.pej_pessoacontato, emailcontato,
                                                                                      cliente.pej_baixadoreceita, cliente.pej_databaixasefaz, false);

                    codigoPessoaJuridica = pessoaJuridicaInclusao.pej_id;
                    cpfCnpj = pessoaJuridicaInclusao.pej_cnpj.Numero;
                }

                dadosCliente.pej_cnpj = cpfCnpj;
                dadosCliente.pej_inscricaoestadual = inscestadual.NumeroInscricaoEstadual;

                // INCLUSAO DO ORGAO PUBLICO
                if (cliente.listaOrgaoPublico != null)
                {
                    // Public-body records are keyed by the pej_id just saved. Only a non-null,
                    // non-empty list reaches the service.
                    if (cliente.listaOrgaoPublico.Count > 0)
                    {
                        PessoaOrgaoPublicoAppService pessoaOrgaoPublicoAppService = new PessoaOrgaoPublicoAppService();
                        pessoaOrgaoPublicoAppService.Incluir(codigoPessoaJuridica, cliente.listaOrgaoPublico);
                    }
                }
            }

            // TELEFONE CLIENTE
            if (cliente.listaTelefones != null)
            {
                // Phones, e-mails and other contacts are keyed by pes_id, so they attach to the
                // shared Pessoa rather than to the Cliente row. Each list is saved only when it is
                // non-null and non-empty.
                if (cliente.listaTelefones.Count > 0)
                {
                    PessoaTelefoneAppService pessoaTelefoneAppService = new PessoaTelefoneAppService();
                    pessoaTelefoneAppService.IncluirTelefone(codigoPessoa, cliente.listaTelefones);
                }
            }

            // EMAIL CLIENTE
            if (cliente.listaEmails != null)
            {
                if (cliente.listaEmails.Count > 0)
                {
                    PessoaEmailAppService pessoaEmailAppService = new PessoaEmailAppService();
                    pessoaEmailAppService.IncluirEmail(codigoPessoa, cliente.listaEmails);
                }
            }

            // OUTROS CONTATOS
            if (cliente.listaOutrosContatos != null)
            {
                if (cliente.listaOutrosContatos.Count > 0)
                {
                    PessoaOutroContatoAppService pessoaOutroContatoAppService = new PessoaOutroContatoAppService();
                    pessoaOutroContatoAppService.IncluirOutroContato(codigoPessoa, cliente.listaOutrosContatos);
                }
            }

            // ENDERECOS CLIENTE
            if (cliente.listaEnderecos != null)
            {
                if (cliente.listaEnderecos.Count > 0)
                {
                    // BUSCAR INSCRICAO ESTADUAL QUANDO PRODUTOR RURAL É SALVO
                    if (cliente.pef_produtorrural && !String.IsNullOrWhiteSpace(cliente.pej_inscricaoestadual) && !String.IsNullOrWhiteSpace(cliente.pej_inscuf))
                    {
                        String inscricaoEstadual = cliente.pej_inscricaoestadual;

                        foreach (var endereco in cliente.listaEnderecos)
                        {
                            endereco.pie_ativa = true;
                            endereco.pie_inscricaoestadual = inscricaoEstadual;
                        }
                    }

                    PessoaEnderecoAppService pessoaEnderecoAppService = new PessoaEnderecoAppService();

                    // Receives codigoPessoaFisica, which is 0 for a legal entity, and the
                    // rural-producer flag along with the addresses.
                    pessoaEnderecoAppService.Incluir(codigoPessoa, cliente.listaEnderecos, cliente.pef_produtorrural, codigoPessoaFisica);

                }
            }

            // Takes regimeTributario.key, or null when the object is missing. The value is
            // converted to the RegimeTributarioFiscal enum only when present.
            int? regimeTributarioFiscal = cliente.regimeTributario?.key ?? null;

            // Generated right before the insert, as the company's highest cli_codigo plus one.
            long codigoCliente = GerarCodigoClienteEmpresa(codigoEmpresa);

            bool naoProtestar = cliente.cli_naoprotestar;
            bool vendasomenteavista = cliente.cli_vendasomenteavista;

            // Credit rule: when the company parameters exist and par_usalimitecredito is true, a
            // client with no cli_valorlimitecredito gets vendasomenteavista forced to true. Every
            // other case keeps the request's value. Example: with the parameter on, a null limit
            // gives true even if the request sent false, while a limit of 500 keeps the request's
            // false.
            if (parametrosEmpresa != null)
            {
                if (parametrosEmpresa.par_usalimitecredito == true)
                {
                    if (cliente.cli_valorlimitecredito == null)
                        vendasomenteavista = true;
                    else
                        vendasomenteavista = cliente.cli_vendasomenteavista;
                }
                else
                    vendasomenteavista = cliente.cli_vendasomenteavista;
            }
            else
                vendasomenteavista = cliente.cli_vendasomenteavista;
            
            // The client is created active, with inclusion and alteration dates set to today. The
            // literal false and the two nulls after the ICMS flag are the same for every new
            // client created here.
            Domain.Entities.Cliente clienteInclusao = new Domain.Entities.Cliente(codigoPessoa, cliente.cbo_id, codigoCliente, naoProtestar, cliente.cli_valorlimitecredito,
                                                                                          cliente.cli_datainiciallimitecred, cliente.cli_datafinallimitecred, cliente.cli_observacao,
                                                                                          regimeTributarioFiscal == null ? null : (RegimeTributarioFiscal?)regimeTributarioFiscal, true,
                                                                                          DateTime.Today, DateTime.Today, vendasomenteavista, cliente.cli_clientecontribuinteicms, 
                                                                                          false, null, null, cliente.cli_calcularetencao, cliente.cli_naogerardadosfiscais);

            // Committed before the steps below because the retention, the authorised persons, the
            // credit analysis and the additional fields all need the cli_id assigned by this
            // insert.
            clienteRepository.Inserir(clienteInclusao);
            clienteRepository.Commit();

            RetencaoClienteFornecedorAppService retencaoClienteFornecedorAppService = new RetencaoClienteFornecedorAppService();
            // Receives the new cli_id and the request's retention data as given, with no null or
            // empty check in this method.
            retencaoClienteFornecedorAppService.Incluir(clienteInclusao.cli_id, cliente.retencaoClienteFornecedor);

            // Pessoa Autorizada
            if (cliente.listaPessoasAutorizadas != null && cliente.listaPessoasAutorizadas.Count > 0)
            {
                PessoaAutorizadaRepository pessoaAutorizadaRepository = new PessoaAutorizadaRepository(new MelbeTroContext());
                foreach (var item in cliente.listaPessoasAutorizadas)
                {
                    var cpf = new CPF(item.pea_cpf);
                    var tempPessoaFisica = pessoaFisicaRepository.Buscar(pf => pf.Pessoa.emp_id == codigoEmpresa && pf.pef_cpf.Numero == cpf.Numero);
                    Pessoa pessoaTemp;
                    if (tempPessoaFisica == null)
                    {
                        pessoaTemp = new Pessoa(codigoEmpresa, item.pea_nome, FisicaJuridica.Fisica, DateTime.Today,
                                DateTime.Today, true, false,
                                false, false, false, false, false, null, false, false, false);

                        pessoaRepository.Inserir(pessoaTemp);
                        pessoaRepository.Commit();

                        // The new PessoaFisica carries the new pes_id, today's date, the CPF and
                        // false for the last argument. Every other detail is left null.
                        tempPessoaFisica = new PessoaFisica(pessoaTemp.pes_id, null, null, null, DateTime.Today, null, cpf, null, null, null, null, null, null, null, null, false);
                        pessoaFisicaRepository.Inserir(tempPessoaFisica);
                        pessoaFisicaRepository.Commit();
                    }

                    // With a pea_id, the link is updated when that record exists and inserted
                    // otherwise. Without one, a new link is always inserted. item.grauParentesco
                    // must not be null, because its grp_id is read in every branch.
                    if (item.pea_id != null)
                    {
                        var codigoPessoaAutorizada = (long)item.pea_id;
                        var pessoaAutorizada = pessoaAutorizadaRepository.Buscar(p => p.pea_id == codigoPessoaAutorizada);
                        if (pessoaAutorizada == null)
                        {
                            // Only the insert paths pass pea_codigodigital. The update path below
                            // sets the client, the active flag, the pef_id and the kinship, and
                            // leaves the stored code as it was.
                            pessoaAutorizada = new Domain.Entities.PessoaAutorizada(clienteInclusao.cli_id, tempPessoaFisica.pef_id, item.pea_ativo, item.grauParentesco.grp_id != null ? (long)item.grauParentesco.grp_id : (long?)null, item.pea_codigodigital);

                            pessoaAutorizadaRepository.Inserir(pessoaAutorizada);
                            pessoaAutorizadaRepository.Commit();
                        }
                        else
                        {
                            // Updating an existing link also moves it to this newly inserted
                            // client, because SetCli_id receives clienteInclusao.cli_id.
                            pessoaAutorizada.SetCli_id(clienteInclusao.cli_id);
                            pessoaAutorizada.SetPea_Ativo(item.pea_ativo);
                            pessoaAutorizada.SetPef_id(tempPessoaFisica.pef_id);
                            pessoaAutorizada.SetGrp_Id(item.grauParentesco.grp_id != null ? (long)item.grauParentesco.grp_id : (long?)null);
                            pessoaAutorizadaRepository.Editar(pessoaAutorizada);
                            pessoaAutorizadaRepository.Commit();
                        }

                    }
                    else
                    {
                        var pessoaAutorizada = new Domain.Entities.PessoaAutorizada(clienteInclusao.cli_id, tempPessoaFisica.pef_id, item.pea_ativo, item.grauParentesco.grp_id != null ? (long)item.grauParentesco.grp_id : (long?)null, item.pea_codigodigital);

                        pessoaAutorizadaRepository.Inserir(pessoaAutorizada);
                        pessoaAutorizadaRepository.Commit();
                    }
                }
            }

            // A credit analysis row is always created for the new client, dated now and holding
            // the requested limit, which may be null.
            AnaliseCreditoAppService analiseCreditoAppService = new AnaliseCreditoAppService();
            var analise = new AnaliseCredito(clienteInclusao.cli_id, DateTime.Now, cliente.cli_valorlimitecredito);
            analiseCreditoAppService.Incluir(analise);

            //Salvar dados de campos adicionais
            this.SalvarDadosCamposAdicionaisCliente(codigoEmpresa, clienteInclusao.cli_id, cliente);

            // The DTO mixes the new entity's ids and code with the Pessoa returned by the Editar
            // or Incluir call above, so the name, type and foreign id are the stored values.
            dadosCliente.cli_id = clienteInclusao.cli_id;
            dadosCliente.pes_id = clienteInclusao.pes_id;
            dadosCliente.cli_codigo = clienteInclusao.cli_codigo;
            dadosCliente.pes_nome = pessoa.pes_nome;
            dadosCliente.pes_fisicajuridica = pessoa.pes_fisicajuridica;
            dadosCliente.pes_idestrangeiro = pessoa.pes_idestrangeiro;
            return dadosCliente;

        }

        /// <summary>
        /// Updates a customer found by the request's cli_id: the Pessoa and its detail record,
        /// contacts and addresses, then the Cliente row for that person, its authorised persons,
        /// retentions, credit analysis and additional fields. When the person has no Cliente row, a
        /// new one is inserted with the request's cli_codigo instead.
        /// </summary>
        public Domain.Entities.Cliente Editar(int codigoEmpresa, Domain.DTO.API.Cliente cliente)
        {
            long codigoCliente;
            ClienteRepository clienteRepository = new ClienteRepository(new MelbeTroContext());
            PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());
            // cli_id must be set (.Value) and must exist, because clienteEditar.pes_id is read
            // right after. The lookup is by id only, with no company filter.
            var clienteEditar = clienteRepository.BuscarPorId(cliente.cli_id.Value);
            var parametrosEmpresa = new ParametrosEmpresaRepository(new MelbeTroContext())
                                                                             .Buscar(p => p.emp_id == codigoEmpresa);

            int pes_fisicajuridica = cliente.pes_fisicajuridica.Value;
            // The person edited is always the one already linked to the client. The request's
            // pes_id plays no part in choosing it.
            long codigoPessoa = clienteEditar.pes_id;

            int? ecv_id = null;

            if (cliente.ecv_id != null)
            {
                if (cliente.ecv_id.ecv_id != null)
                {
                    ecv_id = cliente.ecv_id.ecv_id;
                }
            }

            // A client marked as closed by the tax authority and given a closing date is saved as
            // inactive. ativo feeds the Pessoa's active flags, and cli_ativo on the request is
            // forced to false, so SetCli_Ativo below also deactivates the Cliente. Example:
            // pej_baixadoreceita true with pej_databaixasefaz null keeps everything active.
            bool ativo = true;
            if (cliente.pej_baixadoreceita == true)
            {
                if (cliente.pej_databaixasefaz != null)
                {
                    ativo = false;
                    cliente.cli_ativo = false;
                }
            }
            // Limited to the company. If the client's person belongs to another company, a new
            // Pessoa is created and codigoPessoa switches to it.
            var pessoa = pessoaRepository.Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            PessoaAppService pessoaAppService = new PessoaAppService();
            if (pessoa != null)
            {
                pessoaAppService.Editar(pessoa.pes_id, codigoEmpresa, cliente.pes_nome, (FisicaJuridica)pes_fisicajuridica, ativo, DateTime.Today, ativo, pessoa.pes_fornecedor, pessoa.pes_vendedor, pessoa.pes_transportador, pessoa.pes_funcionario, pessoa.pes_motorista, cliente.pes_idestrangeiro, cliente.pes_orgaopublico);
                codigoPessoa = pessoa.pes_id;
            }
            else
            {
                pessoa = pessoaAppService.Incluir(codigoEmpresa, cliente.pes_nome, (FisicaJuridica)pes_fisicajuridica, DateTime.Today, ativo, DateTime.Today, ativo, false, false, false, false, false, cliente.pes_idestrangeiro, cliente.pes_orgaopublico);
                codigoPessoa = pessoa.pes_id;
            }

            long codigoPessoaJuridica;
            if (cliente.pes_fisicajuridica == 1)
            {
                var cpf = new CPF(cliente.pef_cpf);
                PessoaFisicaRepository repositoryPessoaFisica = new PessoaFisicaRepository(new MelbeTroContext());
                PessoaFisicaAppService pessoaFisicaService = new PessoaFisicaAppService();
                // The natural-person detail is found by pes_id alone, not by CPF. Editing
                // therefore stays on the person's own record and writes the request's CPF into it.
                var pessoaFisica = repositoryPessoaFisica.Buscar(pf => pf.pes_id == codigoPessoa);

                if (pessoaFisica != null)
                {
                    pessoaFisica = pessoaFisicaService.Editar(pessoaFisica.pef_id, codigoPessoa, ecv_id, cliente.pef_datanascimento, cliente.pef_codigocidadenascimento, DateTime.Now, cliente.pef_sexo, cpf, cliente.pef_rg,
                                            cliente.pef_rgorgaoexpedidor, cliente.pef_rgdataexpedicao, cliente.pef_rguf, cliente.pef_apelido, cliente.pef_nomepai, cliente.pef_nomemae, cliente.pef_renda, cliente.pef_produtorrural);
                    // In this branch codigoPessoaJuridica holds the pef_id, which keys the
                    // occupation and nationality saves below.
                    codigoPessoaJuridica = pessoaFisica.pef_id;
                }
                else
                {
                    // A newly created detail gets the request's pef_dataalteracao as its date,
                    // while the edit path above passes DateTime.Now.
                    pessoaFisica = pessoaFisicaService.Incluir(codigoPessoa, ecv_id, cliente.pef_datanascimento, cliente.pef_codigocidadenascimento, cliente.pef_dataalteracao, cliente.pef_sexo, cpf, cliente.pef_rgorgaoexpedidor,
                                                                    cliente.pef_rgdataexpedicao, cliente.pef_rguf, cliente.pef_apelido, cliente.pef_nomepai, cliente.pef_nomemae, cliente.pef_renda,
                                                                    cliente.pef_produtorrural, cliente.pef_rg);
                    codigoPessoaJuridica = pessoaFisica.pef_id;
                }

                // incluir ocupacao pessoa fisica
                if (cliente.listaOcupacao != null)
                {
                    PessoaOcupacaoAppService pessoaOcupacaoAppService = new PessoaOcupacaoAppService();
                    pessoaOcupacaoAppService.IncluirOcupacao(codigoPessoaJuridica, cliente.listaOcupacao);
                }

                // incluir nacionalidade pessoa fisica
                if (cliente.listaNacionalidade != null)
                {
                    PessoaNacionalidadeAppService pessoaNacionalidadeAppService = new PessoaNacionalidadeAppService();
                    pessoaNacionalidadeAppService.IncluirNacionalidade(codigoPessoaJuridica, cliente.listaNacionalidade);
                }

            }

            if (cliente.pes_fisicajuridica == 2)
            {
                var cnpj = new CNPJ(cliente.pej_cnpj);
                var inscestadual = new InscricaoEstadual("", "");
                if (!string.IsNullOrWhiteSpace(cliente.pej_inscricaoestadual) && !string.IsNullOrWhiteSpace(cliente.pej_inscuf))
                {
                    inscestadual = new InscricaoEstadual(cliente.pej_inscricaoestadual, cliente.pej_inscuf);
                }

                var emailcontato = new Email(cliente.pej_emailpessoacontato);
                PessoaJuridicaRepository repositoryPessoaJuridica = new PessoaJuridicaRepository(new MelbeTroContext());
                PessoaJuridicaAppService pessoaJuridicaAppService = new PessoaJuridicaAppService();
                var pessoaJuridica = repositoryPessoaJuridica.Buscar(pj => pj.pes_id == codigoPessoa);
                // pejbaixadoreceita is true only when the request flag is true. Both null and
                // false give false.
                var pejbaixadoreceita = false;

                if (cliente.pej_baixadoreceita == true && cliente.pej_baixadoreceita == true)
                {
                    pejbaixadoreceita = true;
                }

                // Found by pes_id, like the natural-person branch. For legal entities, public-body
                // records go to the service's Editar, where Incluir uses Incluir.
                if (pessoaJuridica != null)
                {
                    codigoPessoaJuridica = pessoaJuridicaAppService.Editar(pessoaJuridica.pej_id, codigoPessoa, cliente.pej_datafundacao, cnpj, inscestadual, cliente.pej_nomefantasia, cliente.pej_inscricaomunicipal,
                                                                        cliente.pej_pessoacontato, emailcontato, pejbaixadoreceita, cliente.pej_databaixasefaz, false)
                                                                                  .pej_id;
                }
                else
                {
                    codigoPessoaJuridica = pessoaJuridicaAppService.Incluir(codigoPessoa, cliente.pej_datafundacao, cnpj, inscestadual, cliente.pej_nomefantasia, cliente.pej_inscricaomunicipal,
                                                                        cliente.pej_pessoacontato, emailcontato, pejbaixadoreceita, cliente.pej_databaixasefaz, false).pej_id;
                }

                if (cliente.listaOrgaoPublico != null)
                {
                    if (cliente.listaOrgaoPublico.Count > 0)
                    {
                        PessoaOrgaoPublicoAppService pessoaOrgaoPublicoAppService = new PessoaOrgaoPublicoAppService();
                        pessoaOrgaoPublicoAppService.Editar(codigoPessoaJuridica, cliente.listaOrgaoPublico);
                    }
                }

            }

            // TELEFONE CLIENTE
            if (cliente.listaTelefones != null)
            {
                if (cliente.listaTelefones.Count > 0)
                {
                    PessoaTelefoneAppService pessoaTelefoneAppService = new PessoaTelefoneAppService();
                    pessoaTelefoneAppService.IncluirTelefone(codigoPessoa, cliente.listaTelefones);
                }
            }

            // EMAIL CLIENTE
            if (cliente.listaEmails != null)
            {
                if (cliente.listaEmails.Count > 0)
                {
                    PessoaEmailAppService pessoaEmailAppService = new PessoaEmailAppService();
                    pessoaEmailAppService.IncluirEmail(codigoPessoa, cliente.listaEmails);
                }
            }

            // OUTROS CONTATOS
            if (cliente.listaOutrosContatos != null)
            {
                if (cliente.listaOutrosContatos.Count > 0)
                {
                    PessoaOutroContatoAppService pessoaOutroContatoAppService = new PessoaOutroContatoAppService();
                    pessoaOutroContatoAppService.IncluirOutroContato(codigoPessoa, cliente.listaOutrosContatos);
                }
            }

            // ENDERECOS CLIENTE
            if (cliente.listaEnderecos != null)
            {
                if (cliente.listaEnderecos.Count > 0)
                {
                    PessoaEnderecoAppService pessoaEnderecoAppService = new PessoaEnderecoAppService();
                    // Uses IncluirEndereco with the request's pef_id. The rural-producer
                    // registration is not copied into each address here, as it is in Incluir.
                    pessoaEnderecoAppService.IncluirEndereco(codigoPessoa, cliente.listaEnderecos, cliente.pef_produtorrural, cliente.pef_id);
                }
            }

            // Editar Cliente
            var clientes = clienteRepository.Buscar(cl => cl.pes_id == codigoPessoa);

            var regimeTributario = cliente.regimeTributario?.key ?? null;

            // clientes comes from a lookup by pes_id. When the person has no Cliente row, this
            // block is skipped and a new client is inserted after it.
            if (clientes != null)
            {
                clientes.SetPes_Id(codigoPessoa);
                clientes.SetCbo_Id(cliente.cbo_id);
                clientes.SetCli_NaoProtestar(cliente.cli_naoprotestar);
                clientes.SetCli_DataInicialLimiteCred(cliente.cli_datainiciallimitecred);
                clientes.SetCli_DataFinalLimiteCred(cliente.cli_datafinallimitecred);
                clientes.SetCli_Observacao(cliente.cli_observacao);
                clientes.SetCli_RegimeTributarioFiscal(regimeTributario);
                // Takes the request's cli_ativo, which the tax-authority check at the top may have
                // forced to false.
                clientes.SetCli_Ativo(cliente.cli_ativo);
                clientes.SetCli_CalculaRetencao(cliente.cli_calcularetencao);
                clientes.SetCli_DataAlteracao(DateTime.Today);
                clientes.SetCli_CalculaRetencao(cliente.cli_calcularetencao);
                
                // Same credit rule as in Incluir: with par_usalimitecredito on and no limit,
                // vendasomenteavista becomes true. Otherwise the request's value is kept.
                bool vendasomenteavista = cliente.cli_vendasomenteavista;

                if (parametrosEmpresa != null)
                {
                    if (parametrosEmpresa.par_usalimitecredito == true)
                    {
                        if (cliente.cli_valorlimitecredito == null)
                            vendasomenteavista = true;
                        else
                            vendasomenteavista = cliente.cli_vendasomenteavista;
                    }
                    else
                        vendasomenteavista = cliente.cli_vendasomenteavista;
                }
                else
                    vendasomenteavista = cliente.cli_vendasomenteavista;

                clientes.SetCli_VendasSomenteAVista(vendasomenteavista);

                clientes.SetCli_ValorLimiteCredito(cliente.cli_valorlimitecredito);
                clientes.SetCli_ContribuinteIcms(cliente.cli_clientecontribuinteicms);

                clientes.SetCli_NaoGerarDadosFiscais(cliente.cli_naogerardadosfiscais);

                // Committed before the authorised persons and the credit analysis, which use
                // clientes.cli_id and codigoCliente.
                clienteRepository.Editar(clientes);
                clienteRepository.Commit();
                codigoCliente = clientes.cli_id;

                // As in Incluir, each authorised person is found or created by CPF within the
                // company. Unlike Incluir, an item without a pea_id but with a cli_id is matched
                // by pef_id and this client, and updated if found, so resending a known person
                // does not add a second link.
                if (cliente.listaPessoasAutorizadas != null && cliente.listaPessoasAutorizadas.Count > 0)
                {
                    var pessoaAutorizadaRepository = new PessoaAutorizadaRepository(new MelbeTroContext());

                    foreach (var item in cliente.listaPessoasAutorizadas)
                    {
                        var cpf = new CPF(item.pea_cpf);
                        // A new repository is created for each item, so the commits for a missing
                        // person's PessoaFisica run on a fresh context.
                        var pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
                        var tempPessoaFisica = pessoaFisicaRepository.Buscar(pf => pf.Pessoa.emp_id == codigoEmpresa && pf.pef_cpf.Numero == cpf.Numero);
                        Pessoa pessoaTemp;

                        if (tempPessoaFisica == null)
                        {
                            pessoaTemp = new Pessoa(codigoEmpresa, item.pea_nome, FisicaJuridica.Fisica, DateTime.Today,
                                    DateTime.Today, true, false,
                                    false, false, false, false, false, null, false, false, false);

                            pessoaRepository.Inserir(pessoaTemp);
                            pessoaRepository.Commit();

                            tempPessoaFisica = new PessoaFisica(pessoaTemp.pes_id, null, null, null, DateTime.Today, null, cpf, null, null, null, null, null, null, null, null, false);
                            pessoaFisicaRepository.Inserir(tempPessoaFisica);
                            pessoaFisicaRepository.Commit();
                        }

                        if (item.pea_id != null)
                        {
                            var codigoPessoaAutorizada = (long)item.pea_id;
                            var pessoaAutorizada = pessoaAutorizadaRepository.Buscar(p => p.pea_id == codigoPessoaAutorizada);
                            if (pessoaAutorizada == null)
                            {
                                pessoaAutorizada = new Domain.Entities.PessoaAutorizada(clientes.cli_id, tempPessoaFisica.pef_id, item.pea_ativo, item.grauParentesco.grp_id != null ? (long)item.grauParentesco.grp_id : (long?)null, item.pea_codigodigital);
                                    
                                pessoaAutorizadaRepository.Inserir(pessoaAutorizada);
                                pessoaAutorizadaRepository.Commit();
                            }
                            else
                            {
                                pessoaAutorizada.SetCli_id(clientes.cli_id);
                                pessoaAutorizada.SetPea_Ativo(item.pea_ativo);
                                pessoaAutorizada.SetPef_id(tempPessoaFisica.pef_id);
                                pessoaAutorizada.SetGrp_Id(item.grauParentesco.grp_id != null ? (long)item.grauParentesco.grp_id : (long?)null);
                                pessoaAutorizadaRepository.Editar(pessoaAutorizada);
                                pessoaAutorizadaRepository.Commit();
                            }

                        }
                        else
                        {
                            // No pea_id and no cli_id on the item means a link that is new to this
                            // client. It is inserted without searching for an existing one.
                            if (item.cli_id == null)
                            {
                                var pessoaAutorizada = new Domain.Entities.PessoaAutorizada(clientes.cli_id, tempPessoaFisica.pef_id, item.pea_ativo, item.grauParentesco.grp_id != null ? (long)item.grauParentesco.grp_id : (long?)null, item.pea_codigodigital);
                                
                                pessoaAutorizadaRepository.Inserir(pessoaAutorizada);
                                pessoaAutorizadaRepository.Commit();
                            }
                            else
                            {
                                // Matches the link by this client and the authorised person's
                                // pef_id. A found link is updated; otherwise a new one is inserted
                                // with the digital code.
                                var pessoaAutorizada = pessoaAutorizadaRepository.Buscar(p => p.pef_id == tempPessoaFisica.pef_id && p.cli_id == clientes.cli_id);
                                if (pessoaAutorizada != null)
                                {
                                    pessoaAutorizada.SetCli_id(clientes.cli_id);
                                    pessoaAutorizada.SetPea_Ativo(item.pea_ativo);
                                    pessoaAutorizada.SetPef_id(tempPessoaFisica.pef_id);
                                    pessoaAutorizada.SetGrp_Id(item.grauParentesco.grp_id != null ? (long)item.grauParentesco.grp_id : (long?)null);
                                    pessoaAutorizadaRepository.Editar(pessoaAutorizada);
                                    pessoaAutorizadaRepository.Commit();
                                }
                                else
                                {
                                    pessoaAutorizada = new Domain.Entities.PessoaAutorizada(clientes.cli_id, tempPessoaFisica.pef_id, item.pea_ativo, item.grauParentesco.grp_id != null ? (long)item.grauParentesco.grp_id : (long?)null, item.pea_codigodigital);
                                    
                                    pessoaAutorizadaRepository.Inserir(pessoaAutorizada);
                                    pessoaAutorizadaRepository.Commit();
                                }
                            }
                        }

                    } 
                }

                // Uses the request's cli_id, which on this path is the id that located
                // clienteEditar at the start.
                RetencaoClienteFornecedorAppService retencaoClienteFornecedorAppService = new RetencaoClienteFornecedorAppService();
                retencaoClienteFornecedorAppService.Incluir(cliente.cli_id, cliente.retencaoClienteFornecedor);

                AnaliseCreditoAppService analiseCreditoAppService = new AnaliseCreditoAppService();

                // The analysis object carries only the new limit. For an existing analysis,
                // AnaliseCreditoAppService.Editar receives the client id and this object. For a
                // missing one, the inclusion date and cli_id are set before it is inserted.
                AnaliseCredito analise = new AnaliseCredito();
                analise.SetAnc_valorlimitecredito(cliente.cli_valorlimitecredito);

                var repositoryAnaliseCredito = new RepositoryBase<AnaliseCredito>(new MelbeTroContext());
                var anaCre = repositoryAnaliseCredito.Buscar(a => a.cli_id == codigoCliente);

                if (anaCre == null)
                { 
                    analise.SetData_inclusao(DateTime.Now);
                    analise.SetCli_id(codigoCliente);
                    analiseCreditoAppService.Incluir(analise);
                }
                else
                {
                    analiseCreditoAppService.Editar(codigoCliente, analise);
                }

                //Salvar dados de campos adicionais
                this.SalvarDadosCamposAdicionaisCliente(codigoEmpresa, clientes.cli_id, cliente);

                return clientes;
            }

            // Reached only when the person had no Cliente row. cli_codigo must be present because
            // it is cast to long, and it is used as given rather than generated. The last argument
            // is null here, whereas Incluir passes cli_naogerardadosfiscais.
            Domain.Entities.Cliente clienteInclusao = new Domain.Entities.Cliente(codigoPessoa, cliente.cbo_id, (long)cliente.cli_codigo, cliente.cli_naoprotestar, cliente.cli_valorlimitecredito,
                                                                                          cliente.cli_datainiciallimitecred, cliente.cli_datafinallimitecred, cliente.cli_observacao,
                                                                                          regimeTributario == null ? null : (RegimeTributarioFiscal?)regimeTributario, cliente.cli_ativo,
                                                                                          DateTime.Today, DateTime.Today, cliente.cli_vendasomenteavista, cliente.cli_clientecontribuinteicms, 
                                                                                          false, null, null, cliente.cli_calcularetencao, null);

            clienteRepository.Inserir(clienteInclusao);
            clienteRepository.Commit();

            codigoCliente = clienteInclusao.cli_id;

            // A new analysis, dated now, holds the requested limit for the inserted client.
            AnaliseCredito analiseInclusao = new AnaliseCredito(codigoCliente, DateTime.Now, cliente.cli_valorlimitecredito);
            analiseInclusao.SetAnc_valorlimitecredito(cliente.cli_valorlimitecredito);
            AnaliseCreditoAppService analiseCreditoAppService2 = new AnaliseCreditoAppService();
            analiseCreditoAppService2.Incluir(analiseInclusao);

            //Salvar dados de campos adicionais
            this.SalvarDadosCamposAdicionaisCliente(codigoEmpresa, clienteInclusao.cli_id, cliente);

            return clienteInclusao;

        }

        /// <summary>
        /// Saves both kinds of extra client data: the clienteCampoPersonalizado list through its
        /// service, and the camposAdicionais JSON object field by field. The whole body sits in a
        /// catch-all, so any failure here is swallowed, and the caller's already committed client
        /// save stands with no error raised.
        /// </summary>
        private void SalvarDadosCamposAdicionaisCliente(int codigoEmpresa, long idCliente, Domain.DTO.API.Cliente dadosCliente)
        {
            try
            {
                // Count() > 0 guards the call, so a null or empty list saves nothing.
                if (dadosCliente.clienteCampoPersonalizado != null && dadosCliente.clienteCampoPersonalizado.Count() > 0)
                {
                    ClienteCampoPersonalizadoAppService clienteCampoPersonalizadoAppService = new ClienteCampoPersonalizadoAppService();
                    clienteCampoPersonalizadoAppService.Salvar(dadosCliente.clienteCampoPersonalizado);
                }

                if (!String.IsNullOrEmpty(dadosCliente.camposAdicionais))
                {
                    var clienteCampoAdicionalRepository = new ClienteCampoAdicionalRepository(new MelbeTroContext());
                    var campoAdicionalRepository = new CampoAdicionalRepository(new MelbeTroContext());

                    // camposAdicionais is a JSON object whose keys name fields and whose values
                    // are the values to store. Example: {"cor": "azul"} looks for the field whose
                    // cac_model is cor, ignoring case, and stores azul.
                    var campos = JsonConvert.DeserializeObject<Dictionary<string, object>>(dadosCliente.camposAdicionais);

                    foreach (var campo in campos)
                    {
                        // The field must belong to the company, match the key ignoring case, and
                        // have a CampoAdicionalCliente row for its cac_id. Keys with no such field
                        // are skipped without notice.
                        var campoAdicional = campoAdicionalRepository.Buscar(c => c.emp_id == codigoEmpresa
                                                                               && c.cac_model.ToLower() == campo.Key.ToLower()
                                                                               && c.CampoAdicionalCliente.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);

                        if (campoAdicional != null)
                        {
                            string valor = null;

                            // A null JSON value stores null. For a date field, the text is parsed
                            // with DateTime.Parse under the current culture and reformatted by
                            // DataHelpers.RetornaData. Other types store the value's ToString.
                            if (campo.Value != null)
                            {
                                if (campoAdicional.cac_tipocampo == (int)TipoCampoAdicional.Data)
                                {
                                    valor = DataHelpers.RetornaData(DateTime.Parse(campo.Value.ToString()));
                                }
                                else
                                {
                                    valor = campo.Value.ToString();
                                }
                            }

                            // Upsert by client and field: the stored value is replaced when a row
                            // exists, and a new row is inserted otherwise. Each field is committed
                            // on its own.
                            var clienteCampoAdicional = clienteCampoAdicionalRepository.Buscar(cc => cc.cli_id == idCliente && cc.cac_id == campoAdicional.cac_id);

                            if (clienteCampoAdicional != null)
                            {
                                clienteCampoAdicional.SetCca_valor(valor);
                                clienteCampoAdicionalRepository.Editar(clienteCampoAdicional);
                            }
                            else
                            {
                                clienteCampoAdicional = new ClienteCampoAdicional(idCliente, campoAdicional.cac_id, valor);
                                clienteCampoAdicionalRepository.Inserir(clienteCampoAdicional);
                            }

                            clienteCampoAdicionalRepository.Commit();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the available credit that the database function F_ValorLimiteCredito computes
        /// for the person. A pes_id that does not belong to codigoEmpresa yields a DTO with a null
        /// ValorTotal rather than an error.
        /// </summary>
        public ValorTotalDTO LimiteCreditoDisponivel(int codigoEmpresa, long pes_id)
        {

            var repositoryPessoa = new PessoaRepository(new MelbeTroContext());
            var pessoa = repositoryPessoa.Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == pes_id);

            if (pessoa == null)
            {
                return new ValorTotalDTO { ValorTotal = null };
            }

            var repository = new RepositoryBase<ValorTotalDTO>(new MelbeTroContext());

            // The pes_id is formatted into the SQL text. DefaultIfEmpty(null).FirstOrDefault gives
            // null when the query returns no row.
            return repository.ComandoSql(String.Format("select F_ValorLimiteCredito({0}) as ValorTotal", pessoa.pes_id)).DefaultIfEmpty(null).FirstOrDefault();

        }

        /// <summary>
        /// Marks a client inactive after checking, through its Pessoa, that it belongs to
        /// codigoEmpresa.
        /// </summary>
        public Domain.Entities.Cliente inativarCliente(int codigoEmpresa, long clienteId)
        {
            ClienteRepository clienteRepository = new ClienteRepository(new MelbeTroContext());
            // Loaded by id with no company filter. The ownership check comes right after, before
            // anything is changed.
            Domain.Entities.Cliente c = clienteRepository.BuscarPorId(clienteId);

            var pessoaCliente = new PessoaRepository(new MelbeTroContext()).BuscarPorId(c.pes_id);
            // The test is made on the client's Pessoa. A missing person and a person of another
            // company raise the same exception.
            if (pessoaCliente == null || pessoaCliente.emp_id != codigoEmpresa)
            {
                throw new Exception("Você não pode acessar os dados de outras empresas.");
            }

            // No Editar call is made: the flag is saved by committing the same repository that
            // loaded the entity. The method returns null, not the updated client.
            c.SetCli_Ativo(false);
            clienteRepository.Commit();
            return null;
        }

        /// <summary>
        /// Lists a company's clients with their main active address, main active phone and main
        /// e-mail. The list can be filtered by text, by extra-field conditions and by active state,
        /// then sorted and paged.
        /// </summary>
        public IQueryable<ListaClienteDTO> Listar(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, string filtroAdicional = null, int? clienteAtivo = null, bool gestorWeb = false)
        {
            RepositoryBase<ListaClienteDTO> repository = new RepositoryBase<ListaClienteDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            // Left joins keep clients that have no address, phone or e-mail, with nulls in those
            // columns. distinct removes only fully identical rows, so a person with two principal
            // active phones still appears twice.
            string sql = @"select distinct cliente.cli_id, cliente.cli_codigo, cliente.pes_id, pessoa.pes_nome,pessoa.pes_orgaopublico, pessoa.pes_fisicajuridica, pessoafisica.pef_id, pessoafisica.pef_cpf, 
                           pessoafisica.pef_datanascimento, pessoafisica.pef_rg, pessoajuridica.pej_id, pessoajuridica.pej_cnpj, pessoajuridica.pej_datafundacao, 
                           pessoajuridica.pej_nomefantasia, pessoajuridica.pej_inscricaoestadual, PessoaTelefone.psc_numero, PessoaEmail.pem_email, pessoa.pes_idestrangeiro, cliente.cli_ativo, cliente.cli_calcularetencao, Cliente.cli_vendasomenteavista, Cliente.cli_clientecontribuinteicms,
                           cep.cep_cep, logradouro.log_logradouro,pessoaendereco.pee_numero,cidade.cid_descricao, estado.est_sigla
                           from cliente
                           inner join pessoa on(pessoa.pes_id = cliente.pes_id)
                           left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id)
                           left join pessoajuridica on(pessoajuridica.pes_id = cliente.pes_id)
                           left join pessoaendereco on(pessoaendereco.pes_id = cliente.pes_id and pessoaendereco.pee_enderecoprincipal = true and pessoaendereco.pee_ativo = true)
                           left join logradourocidade on (pessoaendereco.lcd_id = logradourocidade.lcd_id)
                           left join cep on (logradourocidade.cep_id = cep.cep_id)
                           left join logradouro on (logradourocidade.log_id = logradouro.log_id)
                           left join cidade on (logradourocidade.cid_id = cidade.cid_id)
                           left join estado on (estado.est_id = cidade.est_id)
                           left join PessoaTelefone on(PessoaTelefone.pes_id = cliente.pes_id and PessoaTelefone.psc_principal = true and PessoaTelefone.psc_ativo = true)
                           left join PessoaEmail on(PessoaEmail.pes_id = cliente.pes_id and PessoaEmail.pem_emailprincipal = true)
                           Where pessoa.emp_id = {0}";

            if (!string.IsNullOrEmpty(filtro))
            {
                // Parameter {1} is the filter's digits plus '%', used for document prefixes, and
                // {2} is a substring match used for names. Example: the filter "Ana 12" gives {1}
                // "12%" and {2} "%Ana 12%".
                parametros.Add(!string.IsNullOrEmpty(filtro.RetornaNumeros()) ? filtro.RetornaNumeros() + "%" : "");
                parametros.Add("%" + filtro + "%");
                // Also compares cli_codigo with the filter's digits read as a number, spliced into
                // the SQL text. "Ana 12" adds cli_codigo = 12, so a name search can also return
                // the client whose code is 12.
                sql += @" and (pessoa.pes_nome ilike {2} or pessoafisica.pef_apelido ilike {2} or pessoajuridica.pej_nomefantasia ilike {2} or cliente.cli_codigo = " + Convert.ToInt64(filtro.RetornaNumeros()).ToString();
                // CPF, CNPJ, state registration and RG are searched only when the filter has more
                // than six digits. "123456" searches names and code only, while "1234567" adds the
                // prefix match on all four document columns.
                if (!string.IsNullOrEmpty(filtro.RetornaNumeros()) && filtro.RetornaNumeros().Length > 6)
                {
                    sql += " or pessoafisica.pef_cpf ilike {1} or pessoajuridica.pej_cnpj ilike {1} or pessoajuridica.pej_inscricaoestadual ilike {1} or pessoafisica.pef_rg ilike {1} ";
                }
                sql += ")";
            }

            // The extra-field conditions come as SQL text from FuncoesFiltrosAdicionaisAppService
            // and are appended as they are.
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService funcoesFiltrosAdicionaisAppService = new FuncoesFiltrosAdicionaisAppService();
                sql += funcoesFiltrosAdicionaisAppService.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            if (clienteAtivo != null && clienteAtivo != (int)ApenasAtivos.Todos)
            {
                var clienteAtivoFiltro = false;
                if (clienteAtivo == (int)ApenasAtivos.Ativo)
                    clienteAtivoFiltro = true;

                sql += " and cliente.cli_ativo = " + clienteAtivoFiltro.ToString();
            }

            // The first character gives the direction and the rest the sort columns, which may
            // contain only letters, digits, underscore, dot and comma. '-' gives DESC and any
            // other first character gives ASC. Example: "-pes_nome" gives ORDER BY pes_nome DESC.
            // "+cli_codigo,pes_nome" gives ORDER BY cli_codigo,pes_nome ASC, and SQL applies that
            // direction word only to the last column.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem, @"^.[A-Za-z0-9_\.,]+$"))
            {
                sql += @" ORDER BY " + ordem.Substring(1, ordem.Length - 1) + @" " + (ordem[0] == '-' ? "DESC" : "ASC");

                // Paging is applied only together with an accepted ordering. Pages are 1-based:
                // pagina 2 with nroRegistros 25 gives OFFSET 25 ROWS FETCH NEXT 25 ROWS ONLY.
                if (pagina != null && nroRegistros != null)
                {
                    sql += @" OFFSET " + ((pagina - 1) * nroRegistros).ToString() + @" ROWS FETCH NEXT " + nroRegistros + @" ROWS ONLY";
                }
            }


            return repository.ComandoSql(sql, parametros);

        }

        /// <summary>
        /// Turns a JSON filter description into SQL conditions on a client's additional fields.
        /// With gestorWeb, the work goes to RetornaSql.RetornaSQLCampoPersonalizado on the
        /// custom-field table. Otherwise each entry adds one subquery condition, and all of them
        /// are joined with and.
        /// </summary>
        public string retornaSQLCampoAdicionalCliente(string filtroAdicional, bool gestorWeb = false)
        {
            if (gestorWeb)
                return Domain.Services.RetornaSql.RetornaSQLCampoPersonalizado(filtroAdicional, "clientecampopersonalizado.ccp_valor", "cliente.cli_id");

            // The first child of each element is read as the filter object, with keys
            // cac_tipocampo, filtro, condicao and cac_id. For a JSON object, this is the value of
            // each property.
            dynamic listaFiltrosAdicionais = JsonConvert.DeserializeObject(filtroAdicional);

            string filtroAdicionalRetorno = String.Empty;

            foreach (dynamic value in listaFiltrosAdicionais)
            {
                dynamic item = value.First;
                String valor = String.Empty;

                // The field type decides how the filter text becomes a SQL literal in valor.
                switch ((TipoCampoAdicional)item["cac_tipocampo"])
                {
                    case TipoCampoAdicional.Texto:
                    case TipoCampoAdicional.Data:
                    case TipoCampoAdicional.Link:
                        // Text, date and link filters become quoted literals with inner single
                        // quotes doubled: O'Neil gives 'O''Neil'. An empty filter leaves valor
                        // empty.
                        valor = String.IsNullOrEmpty((string)item["filtro"]) ? String.Empty : "'" + ((string)item["filtro"]).Replace("'", "''") + "'";
                        break;
                    case TipoCampoAdicional.Numero:
                    case TipoCampoAdicional.ValorMonetario:
                        // A number must be an optional minus, digits, and an optional fraction
                        // after a dot or comma. "-12,5" passes as written, while "1e3" or "12 kg"
                        // leaves valor null.
                        valor = String.IsNullOrEmpty((string)item["filtro"]) ? null : (string)item["filtro"];
                        if (valor != null && !Regex.IsMatch(valor, @"^-?\d+([\.,]\d+)?$"))
                            valor = null;
                        break;
                    case TipoCampoAdicional.Marcador:
                        if (!String.IsNullOrEmpty((string)item["filtro"]))
                        {
                            // Only the letters are kept, after accents are removed, and they are
                            // upper-cased. "sim" or "Sím!" gives 'true', and any other non-empty
                            // filter gives 'false'. An empty filter leaves valor empty.
                            string btt = TextoHelper.RetornaLetras(((string)item["filtro"]).RemoverAcentos()).ToUpper();
                            if (btt == "SIM")
                                valor = "'true'";
                            else
                                valor = "'false'";
                        }
                        break;
                }

                string condicao = String.Empty;

                // The condition picks the operator. The three ilike cases rebuild valor from the
                // quoted literal, with every quote removed, and add % wildcards.
                switch ((CondicaoFiltroCampoAdicional)item["condicao"])
                {
                    case CondicaoFiltroCampoAdicional.Igual:
                        // Igual with an empty filter checks for a missing value with is null
                        // instead of comparing.
                        if (String.IsNullOrEmpty((string)item["filtro"]))
                        {
                            condicao = @"is null";
                        }
                        else
                        {
                            condicao = " = ";
                        }
                        break;
                    case CondicaoFiltroCampoAdicional.MaiorQue:
                        condicao = " > ";
                        break;
                    case CondicaoFiltroCampoAdicional.MenorQue:
                        condicao = " < ";
                        break;
                    case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                        condicao = " >= ";
                        break;
                    case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                        condicao = " <= ";
                        break;
                    case CondicaoFiltroCampoAdicional.DiferenteDe:
                        condicao = " <> ";
                        break;
                    // Example with the text filter abc: valor 'abc' loses its quotes and becomes
                    // 'abc%'. A text with an inner quote, such as O'Neil, ends up as 'ONeil%',
                    // because the doubled quotes are removed as well.
                    case CondicaoFiltroCampoAdicional.IniciaCom:
                        condicao = " ilike ";
                        valor = "'" + valor.Replace("'", "") + "%'";
                        break;
                    case CondicaoFiltroCampoAdicional.TerminaCom:
                        condicao = " ilike ";
                        valor = "'%" + valor.Replace("'", "") + "'";
                        break;
                    case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                        condicao = " ilike ";
                        valor = "'%" + valor.Replace("'", "") + "%'";
                        break;
                }

                // The default template compares the stored text value. Example: cac_id 5, Igual
                // and the text abc give and campoadicional.cac_id = 5 and
                // clientecampoadicional.cca_valor = 'abc'.
                String condicaoCampo = String.Format(@" and campoadicional.cac_id = {0}  and clientecampoadicional.cca_valor {1} {2} {3} ", (long)item["cac_id"],
                                                                 condicao,
                                                                 valor,
                                                                 condicao == "is null" ? "" : "");

                // Date fields use a template that casts both the stored value and the literal to
                // date and compares their YYYY-MM-DD forms, so the time of day plays no part.
                if ((TipoCampoAdicional)item["cac_tipocampo"] == TipoCampoAdicional.Data)
                {
                    String filtroAdicionalRetornoData = @" and campoadicional.cac_id = {0} and to_char(cast(clientecampoadicional.cca_valor as date), 'YYYY-MM-DD') {1} to_char(cast({2} as date), 'YYYY-MM-DD') ";

                    condicaoCampo = String.Format(filtroAdicionalRetornoData, (long)item["cac_id"], condicao, valor);
                }

                // Number and money fields cast the stored text to float and compare it with the
                // unquoted number.
                if ((TipoCampoAdicional)item["cac_tipocampo"] == TipoCampoAdicional.Numero || (TipoCampoAdicional)item["cac_tipocampo"] == TipoCampoAdicional.ValorMonetario)
                {
                    String filtroAdicionalRetornoNumerico = @" and campoadicional.cac_id = {0}  and cast(clientecampoadicional.cca_valor as float) {1} {2} ";

                    condicaoCampo = String.Format(filtroAdicionalRetornoNumerico, (long)item["cac_id"], condicao, valor);
                }

                // Each filter becomes cliente.cli_id = (select (subquery)), which holds only when
                // the client has a matching value for that field. The first condition has no
                // leading and, so the caller must put its own connector before the returned text.
                // Later conditions are joined with and, so every filter must hold.
                filtroAdicionalRetorno += String.Format(@" {0} cliente.cli_id = (select 
                                                             (select clientecampoadicional.cli_id
                                                                from campoadicional 
                                                                left join clientecampoadicional on (clientecampoadicional.cac_id = campoadicional.cac_id)
                                                                where clientecampoadicional.cli_id = cliente.cli_id 
                                                                {1}
                                                              )
                                                            )", String.IsNullOrEmpty(filtroAdicionalRetorno) ? "" : "and",
                                                                 condicaoCampo);
            }

            // An empty JSON list returns String.Empty.
            return filtroAdicionalRetorno;
        }

        /// <summary>
        /// Finds a person of the company by CPF or otherwise by CNPJ, and returns the person's data
        /// with any client data, contacts, addresses and retentions. Returns null when no person
        /// matches.
        /// </summary>
        public ClienteDTO ListaCliente(int codigoEmpresa, string cpfCnpj)
        {

            ClienteRepository repository = new ClienteRepository(new MelbeTroContext());
            ClienteDTO clienteDto = new ClienteDTO();
            long codigoPessoa = 0;
            long codigoPessoaJuridica = 0;
            bool ret = false;
            // Exactly 11 characters selects the CPF path. Every other length, formatted or not,
            // goes to the CNPJ path. Example: "123.456.789-01" has 14 characters, so it is
            // searched as a CNPJ.
            if (cpfCnpj.Length == 11)
            {
                var cpf = new CPF(cpfCnpj);
                var repositoryEstado = new EstadoRepository(new MelbeTroContext());

                RepositoryBase<PessoaFisicaDTO> repositoryPessoaFisica = new RepositoryBase<PessoaFisicaDTO>(new MelbeTroContext());

                // codigoEmpresa is concatenated into the text, and cpfCnpj goes in as parameter
                // {0}, compared exactly. Only active persons count. When several share the CPF,
                // the most recently changed one (pef_dataalteracao desc) is taken.
                var pessoaFisicaDTO = repositoryPessoaFisica.ComandoSql(@"select pessoafisica.*, pessoa.* from pessoafisica inner join pessoa on (pessoa.pes_id = pessoafisica.pes_id) where pessoa.emp_id = " + codigoEmpresa.ToString() + " and pessoafisica.pef_cpf = {0} and pessoa.pes_ativo = true order by pessoafisica.pef_dataalteracao desc", new List<object> { cpfCnpj });

                if (pessoaFisicaDTO.Count() > 0)
                {
                    var pessoaFisica = pessoaFisicaDTO.First();
                    clienteDto.pes_id = pessoaFisica.pes_id;
                    codigoPessoa = pessoaFisica.pes_id;
                    clienteDto.emp_id = pessoaFisica.emp_id;
                    clienteDto.pef_sexo = pessoaFisica.pef_sexo;
                    clienteDto.pef_rguf = pessoaFisica.pef_rguf;
                    clienteDto.pef_rgorgaoexpedidor = pessoaFisica.pef_rgorgaoexpedidor;
                    clienteDto.pef_rgdataexpedicao = pessoaFisica.pef_rgdataexpedicao;
                    clienteDto.pef_rg = pessoaFisica.pef_rg;
                    clienteDto.pef_nomepai =  pessoaFisica.pef_nomepai;
                    clienteDto.pef_nomemae = pessoaFisica.pef_nomemae;
                    clienteDto.pef_id = pessoaFisica.pef_id;
                    clienteDto.pef_dataalteracao = pessoaFisica.pef_dataalteracao;
                    clienteDto.pef_codigocidadenascimento = pessoaFisica.pef_codigocidadenascimento;
                    clienteDto.pef_apelido = pessoaFisica.pef_apelido;
                    clienteDto.pef_cpf = cpf.Numero;
                    clienteDto.pef_datanascimento = pessoaFisica.pef_datanascimento;
                    clienteDto.pef_renda = pessoaFisica.pef_renda;
                    clienteDto.pef_produtorrural = pessoaFisica.pef_produtorrural;
                    clienteDto.pes_idestrangeiro = pessoaFisica.pes_idestrangeiro;
                    clienteDto.ecv_id = pessoaFisica.ecv_id;

                    // The RG state abbreviation is matched to an Estado to fill est_id. An unknown
                    // abbreviation leaves est_id unset.
                    var estado = repositoryEstado.Buscar(es => es.est_sigla == pessoaFisica.pef_rguf);
                    if (estado != null)
                    {
                        clienteDto.est_id = estado.est_id;
                    }

                    // Client fields and the authorised persons are added only when the person has
                    // a Cliente row.
                    if (pessoaFisica.emp_id == codigoEmpresa)
                    {
                        var cliente = repository.Buscar(cl => cl.pes_id == pessoaFisica.pes_id);
                        if (cliente != null)
                        {
                            clienteDto.emp_id = pessoaFisica.emp_id;
                            clienteDto.cli_ativo = cliente.cli_ativo;
                            clienteDto.cli_calcularetencao = cliente.cli_calcularetencao;
                            clienteDto.cli_codigo = cliente.cli_codigo;
                            clienteDto.cli_dataalteracao = cliente.cli_dataalteracao;
                            clienteDto.cli_datafinallimitecred = cliente.cli_datafinallimitecred;
                            clienteDto.cli_datainclusao = cliente.cli_datainclusao;
                            clienteDto.cli_datainiciallimitecred = cliente.cli_datainiciallimitecred;
                            clienteDto.cli_id = cliente.cli_id;
                            clienteDto.cli_naoprotestar = cliente.cli_naoprotestar;
                            clienteDto.cli_observacao = cliente.cli_observacao;
                            clienteDto.cli_regimetributariofiscal = cliente.cli_regimetributariofiscal;
                            clienteDto.cli_valorlimitecredito = cliente.cli_valorlimitecredito;
                            clienteDto.cli_vendasomenteavista = cliente.cli_vendasomenteavista;
                            clienteDto.cli_calcularetencao = cliente.cli_calcularetencao;


                            RepositoryBase<PessoaAutorizadaDTO> repositoryPessoaAutorizada = new RepositoryBase<PessoaAutorizadaDTO>(new MelbeTroContext());

                            // Authorised persons are read by SQL with the cli_id formatted into
                            // the text, and only on the CPF path.
                            clienteDto.pessoaAutorizada = repositoryPessoaAutorizada.ComandoSql(@"select * from PessoaAutorizada where cli_id = " + cliente.cli_id.ToString()).ToList();
                        }
                    }

                    // Occupation and nationality descriptions are looked up one record at a time
                    // through CboRepository and PaisRepository.
                    PessoaOcupacaoRepository repositoryPessoaOcupacao = new PessoaOcupacaoRepository(new MelbeTroContext());
                    var listaOcupacoes = repositoryPessoaOcupacao.Consultar(o => o.pef_id == pessoaFisica.pef_id);

                    CboRepository repositoryCbo = new CboRepository(new MelbeTroContext());

                    foreach (var item in listaOcupacoes)
                    {
                        PessoaOcupacaoDTO pessoaOcupacaoDTO = new PessoaOcupacaoDTO();
                        pessoaOcupacaoDTO.pef_id = item.pef_id;
                        pessoaOcupacaoDTO.poc_id = item.poc_id;
                        pessoaOcupacaoDTO.poc_principal = item.poc_principal;
                        pessoaOcupacaoDTO.cbo_id = item.cbo_id;
                        var cbo = repositoryCbo.BuscarPorId(item.cbo_id);
                        pessoaOcupacaoDTO.cbo_descricao = cbo.cbo_descricao;

                        clienteDto.Ocupacoes.Add(pessoaOcupacaoDTO);
                    }

                    PessoaNacionalidadeRepository repositoryPessoaNacionalidade = new PessoaNacionalidadeRepository(new MelbeTroContext());
                    var listaNacionalidades = repositoryPessoaNacionalidade.Consultar(n => n.pef_id == pessoaFisica.pef_id);

                    PaisRepository repositoryPais = new PaisRepository(new MelbeTroContext());

                    foreach (var item in listaNacionalidades)
                    {
                        PessoaNacionalidadeDTO pessoaNacionalidadeDTO = new PessoaNacionalidadeDTO();
                        pessoaNacionalidadeDTO.pef_id = item.pef_id;
                        pessoaNacionalidadeDTO.pen_dataentradapais = item.pen_dataentradapais;
                        pessoaNacionalidadeDTO.pen_id = item.pen_id;
                        pessoaNacionalidadeDTO.pen_naturalizadobrasil = item.pen_naturalizadobrasil;
                        pessoaNacionalidadeDTO.pen_observacao = item.pen_observacao;
                        pessoaNacionalidadeDTO.pse_id = item.pse_id;
                        var pais = repositoryPais.BuscarPorId(item.pse_id);
                        pessoaNacionalidadeDTO.pse_nome = pais.pse_nome;

                        clienteDto.Nacionalidades.Add(pessoaNacionalidadeDTO);
                    }
                }
            }
            else
            {
                // The CNPJ value object only fills the returned pej_cnpj. The query itself
                // compares the raw cpfCnpj text.
                var cnpj = new CNPJ(cpfCnpj);
                RepositoryBase<PessoaJuridicaDTO> repositoryPessoaJuridica = new RepositoryBase<PessoaJuridicaDTO>(new MelbeTroContext());
                // The CNPJ query has no pes_ativo filter. When several entities share the CNPJ, it
                // takes the one with the highest pej_id.
                var pessoaFisicaDTO = repositoryPessoaJuridica.ComandoSql(@"select pessoajuridica.*, pessoa.* from pessoajuridica inner join pessoa on (pessoa.pes_id = pessoajuridica.pes_id) where pessoa.emp_id = " + codigoEmpresa.ToString() + " and pessoajuridica.pej_cnpj = {0} order by pessoajuridica.pej_id desc", new List<object> { cpfCnpj });
                if (pessoaFisicaDTO.Count() > 0)
                {
                    var pessoaJuridica = pessoaFisicaDTO.First();
                    codigoPessoaJuridica = pessoaJuridica.pej_id;
                    codigoPessoa = pessoaJuridica.pes_id;
                    clienteDto.emp_id = pessoaJuridica.emp_id;
                    clienteDto.pej_baixadoreceita = pessoaJuridica.pej_baixadoreceita;
                    clienteDto.pej_databaixasefaz = pessoaJuridica.pej_databaixasefaz;
                    clienteDto.pej_datafundacao = pessoaJuridica.pej_datafundacao;
                    clienteDto.pej_emailpessoacontato = pessoaJuridica.pej_emailpessoacontato;
                    clienteDto.pej_id = pessoaJuridica.pej_id;
                    clienteDto.pej_inscricaoestadual = pessoaJuridica.pej_inscricaoestadual;
                    clienteDto.pej_inscricaomunicipal = pessoaJuridica.pej_inscricaomunicipal;
                    clienteDto.pej_nomefantasia = pessoaJuridica.pej_nomefantasia;
                    clienteDto.pej_pessoacontato = pessoaJuridica.pej_pessoacontato;
                    clienteDto.pes_idestrangeiro = pessoaJuridica.pes_idestrangeiro;
                    clienteDto.pej_cnpj = cnpj.Numero;
                    if (pessoaJuridica.emp_id == codigoEmpresa)
                    {
                        var cliente = repository.Buscar(cl => cl.pes_id == codigoPessoa);
                        if (cliente != null)
                        {
                            clienteDto.emp_id = pessoaJuridica.emp_id;
                            clienteDto.cli_ativo = cliente.cli_ativo;
                            clienteDto.cli_calcularetencao = cliente.cli_calcularetencao;
                            clienteDto.cli_codigo = cliente.cli_codigo;
                            clienteDto.cli_dataalteracao = cliente.cli_dataalteracao;
                            clienteDto.cli_datafinallimitecred = cliente.cli_datafinallimitecred;
                            clienteDto.cli_datainclusao = cliente.cli_datainclusao;
                            clienteDto.cli_datainiciallimitecred = cliente.cli_datainiciallimitecred;
                            clienteDto.cli_id = cliente.cli_id;
                            clienteDto.cli_naoprotestar = cliente.cli_naoprotestar;
                            clienteDto.cli_observacao = cliente.cli_observacao;
                            clienteDto.cli_regimetributariofiscal = cliente.cli_regimetributariofiscal;
                            clienteDto.cli_valorlimitecredito = cliente.cli_valorlimitecredito;
                            clienteDto.cli_vendasomenteavista = cliente.cli_vendasomenteavista;
                            clienteDto.cli_clientecontribuinteicms = cliente.cli_clientecontribuinteicms;
                            clienteDto.cli_calcularetencao = cliente.cli_calcularetencao;
                        }
                    }
                }
            }
            // codigoPessoa is set only when the CPF or CNPJ query returned a row. Otherwise
            // everything below is skipped and the method returns null.
            if (codigoPessoa > 0)
            {

                ret = true;
                var repositoryPessoa = new PessoaRepository(new MelbeTroContext());
                var pessoa = repositoryPessoa.Buscar(pes => pes.pes_id == codigoPessoa);

                if (pessoa.emp_id == codigoEmpresa)
                {
                    clienteDto.pes_id = pessoa.pes_id;
                }

                clienteDto.pes_nome = pessoa.pes_nome;
                clienteDto.pes_ativa = pessoa.pes_ativo;
                clienteDto.pes_orgaopublico = pessoa.pes_orgaopublico;
                clienteDto.pes_dataalteracao = pessoa.pes_dataalteracao;
                clienteDto.pes_datainclusao = pessoa.pes_datainclusao;
                clienteDto.pes_fisicajuridica = pessoa.pes_fisicajuridica;


                PessoaOrgaoPublicoRepository repositoryPessoaOrgaoPublico = new PessoaOrgaoPublicoRepository(new MelbeTroContext());

                // Public-body records are read by codigoPessoaJuridica, which stays 0 on the CPF
                // path, so this query then asks for pej_id 0.
                var listaPessoaOrgaoPublico = repositoryPessoaOrgaoPublico.Consultar(op => op.pej_id == codigoPessoaJuridica);
                foreach (var op in listaPessoaOrgaoPublico)
                {
                    PessoaOrgaoPublicoDTO pessoaOrgaoPublicoDTO = new PessoaOrgaoPublicoDTO();

                    pessoaOrgaoPublicoDTO.pop_id = op.pop_id;
                    pessoaOrgaoPublicoDTO.pej_id = op.pej_id;
                    pessoaOrgaoPublicoDTO.pop_nome = op.pop_nome;
                    pessoaOrgaoPublicoDTO.pop_observacao = op.pop_observacao;
                    pessoaOrgaoPublicoDTO.pop_ativo = op.pop_ativo;
                    pessoaOrgaoPublicoDTO.pop_telefone = op.pop_telefone;
                    pessoaOrgaoPublicoDTO.pop_email = op.pop_email.Endereco;
                    pessoaOrgaoPublicoDTO.pop_cep = op.pop_cep.CodigoCep;
                    pessoaOrgaoPublicoDTO.pop_endereco = op.pop_endereco;
                    pessoaOrgaoPublicoDTO.pop_bairro = op.pop_bairro;
                    pessoaOrgaoPublicoDTO.pop_complemento = op.pop_complemento;
                    pessoaOrgaoPublicoDTO.pop_localreferencia = op.pop_localreferencia;
                    pessoaOrgaoPublicoDTO.pop_numero = op.pop_numero;
                    pessoaOrgaoPublicoDTO.pop_latitude = op.pop_latitude;
                    pessoaOrgaoPublicoDTO.pop_longitude = op.pop_longitude;

                    clienteDto.OrgaoPublico.Add(pessoaOrgaoPublicoDTO);
                }

                PessoaTelefoneRepository repositoryPessoaTelefone = new PessoaTelefoneRepository(new MelbeTroContext());
                var listaTelefones = repositoryPessoaTelefone.Consultar(t => t.pes_id == codigoPessoa);
                var repositoryTipoTelefone = new TipoTelefoneRepository(new MelbeTroContext());
                foreach (var item in listaTelefones)
                {
                    PessoaTelefoneDTO pessoaTelefoneDTO = new PessoaTelefoneDTO();
                    pessoaTelefoneDTO.psc_ativo = item.psc_ativo;
                    pessoaTelefoneDTO.psc_id = item.psc_id;
                    pessoaTelefoneDTO.psc_numero = item.psc_numero;
                    pessoaTelefoneDTO.psc_observacao = item.psc_observacao;
                    pessoaTelefoneDTO.psc_principal = item.psc_principal;
                    pessoaTelefoneDTO.psc_ramal = item.psc_ramal;
                    pessoaTelefoneDTO.tpt_id = item.tpt_id;
                    var tipoTelefone = repositoryTipoTelefone.BuscarPorId(item.tpt_id);
                    pessoaTelefoneDTO.tpt_descricao = tipoTelefone.tpt_descricao;
                    pessoaTelefoneDTO.tpt_icone = tipoTelefone.tpt_icone;
                    pessoaTelefoneDTO.tpt_iconecor = tipoTelefone.tpt_iconecor;
                    pessoaTelefoneDTO.psc_whatsapp = item.psc_whatsapp;

                    clienteDto.Telefones.Add(pessoaTelefoneDTO);
                }

                PessoaEmailRepository repositoryPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());
                var listaEmails = repositoryPessoaEmail.Consultar(e => e.pes_id == codigoPessoa);

                foreach (var item in listaEmails)
                {
                    PessoaEmailDTO pessoaEmailDTO = new PessoaEmailDTO();

                    pessoaEmailDTO.pem_ativo = item.pem_ativo;
                    pessoaEmailDTO.pem_email = item.pem_email.Endereco;
                    pessoaEmailDTO.pem_emailprincipal = item.pem_emailprincipal;
                    pessoaEmailDTO.pem_enviarboleto = item.pem_enviarboleto;
                    pessoaEmailDTO.pem_enviarcartacobranca = item.pem_enviarcobranca;
                    pessoaEmailDTO.pem_enviarnfe = item.pem_enviarnfe;
                    pessoaEmailDTO.pem_enviarpromocao = item.pem_enviarpromocao;
                    pessoaEmailDTO.pem_enviarvencparcela = item.pem_enviarvencparcela;
                    pessoaEmailDTO.pem_id = item.pem_id;
                    clienteDto.Emails.Add(pessoaEmailDTO);
                }

                var repositoryRetencaoClienteFornecedor = new RetencaoClienteFornecedorRepository(new MelbeTroContext());
                // Retentions are read by clienteDto.cli_id, which is filled only when the person
                // has a Cliente row.
                var retencoes = repositoryRetencaoClienteFornecedor.Consultar(r => r.cli_id == clienteDto.cli_id);
                var repositoryTabelaRetencao = new TabelaRetencaoRepository(new MelbeTroContext());
                foreach(var item in retencoes)
                {
                    Domain.DTO.API.RetencaoClienteFornecedor retencaoClienteFornecedor = new Domain.DTO.API.RetencaoClienteFornecedor();
                    retencaoClienteFornecedor.cli_id = item.cli_id;
                    retencaoClienteFornecedor.rcf_definicaomercadoria = item.rcf_definicaomercadoria;
                    retencaoClienteFornecedor.rcf_percentuaretencao = item.rcf_percentuaretencao;
                    retencaoClienteFornecedor.tar_id = item.tar_id;
                    var tabelaRetencao = repositoryTabelaRetencao.BuscarPorId(item.tar_id);
                    retencaoClienteFornecedor.tar_descricao = tabelaRetencao.tar_descricao;
                    retencaoClienteFornecedor.rcf_id = item.rcf_id;
                    clienteDto.retencaoClienteFornecedor.Add(retencaoClienteFornecedor);
                }

                PessoaEnderecoRepository repositoryPessoaEndereco = new PessoaEnderecoRepository(new MelbeTroContext());
                // Each address is resolved link by link: first its type, then its street through
                // LogradouroCidade and Logradouro, then its city, state and country. The
                // neighbourhood and the rural-producer registration are added when present.
                var listaEnderecos = repositoryPessoaEndereco.Consultar(e => e.pes_id == codigoPessoa);

                var repositoryTipoEndereco = new TipoEnderecoRepository(new MelbeTroContext());
                var repositoryLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
                var repositoryLogradouro = new LogradouroRepository(new MelbeTroContext());
                var repositoryCep = new CepRepository(new MelbeTroContext());
                var repositoryBairro = new BairroRepository(new MelbeTroContext());
                var repositoryCidade = new CidadeRepository(new MelbeTroContext());
                var repositoryEstado = new EstadoRepository(new MelbeTroContext());
                var repositoryPais = new PaisRepository(new MelbeTroContext());
                var pessoaFisicaInscEstadualRepository = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

                foreach (var endereco in listaEnderecos)
                {
                    PessoaEnderecoDTO pessoaEnderecoDTO = new PessoaEnderecoDTO();
                    pessoaEnderecoDTO.lcd_id = endereco.lcd_id;
                    pessoaEnderecoDTO.pee_ativo = endereco.pee_ativo;
                    pessoaEnderecoDTO.pee_complemento = endereco.pee_complemento;
                    pessoaEnderecoDTO.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                    pessoaEnderecoDTO.pee_id = endereco.pee_id;
                    pessoaEnderecoDTO.pee_latitude = endereco.pee_latitude;
                    pessoaEnderecoDTO.pee_localreferencia = endereco.pee_localreferencia;
                    pessoaEnderecoDTO.pee_longitude = endereco.pee_longitude;
                    pessoaEnderecoDTO.pee_numero = endereco.pee_numero;
                    pessoaEnderecoDTO.tpe_id = endereco.tpe_id;
                    var tipoEndereco = repositoryTipoEndereco.BuscarPorId(endereco.tpe_id);
                    pessoaEnderecoDTO.tpe_descricao = tipoEndereco.tpe_descricao;
                    pessoaEnderecoDTO.tpe_icone = tipoEndereco.tpe_icone;
                    pessoaEnderecoDTO.tpe_iconecor = tipoEndereco.tpe_iconecor;
                    var logradouroCidade = repositoryLogradouroCidade.BuscarPorId(endereco.lcd_id);
                    var logradouro = repositoryLogradouro.BuscarPorId(logradouroCidade.log_id);
                    pessoaEnderecoDTO.log_logradouro = logradouro.log_logradouro;

                    pessoaEnderecoDTO.bai_id = logradouroCidade.bai_id;

                    // With a CEP, the city comes from the CEP record. Without one, it comes from
                    // the city stored on the street record. With neither, city, state and country
                    // stay empty.
                    if (logradouroCidade.cep_id != null)
                    {
                        var cep = repositoryCep.BuscarPorId((long)logradouroCidade.cep_id);
                        pessoaEnderecoDTO.cep = cep.cep_cep.CodigoCep;
                        pessoaEnderecoDTO.cep_cep = cep.cep_cep.CodigoCep;
                        pessoaEnderecoDTO.cid_id = cep.cid_id;
                        var cidade = repositoryCidade.BuscarPorId(cep.cid_id);
                        pessoaEnderecoDTO.cid_nome = cidade.cid_descricao;
                        pessoaEnderecoDTO.cid_descricao = cidade.cid_descricao;
                        var estado = repositoryEstado.BuscarPorId(cidade.est_id);
                        pessoaEnderecoDTO.est_sigla = estado.est_sigla;
                        pessoaEnderecoDTO.est_nome = estado.est_descricao;
                        var pais = repositoryPais.BuscarPorId(estado.pse_id);
                        pessoaEnderecoDTO.pse_id = estado.pse_id;
                        pessoaEnderecoDTO.pse_nome = pais.pse_nome;
                        pessoaEnderecoDTO.pse_codigobacen = pais.pse_codigobacen;
                    }
                    else if (logradouroCidade.cid_id != null)
                    {
                        pessoaEnderecoDTO.cid_id = logradouroCidade.cid_id;
                        var cidade = repositoryCidade.BuscarPorId((int)pessoaEnderecoDTO.cid_id);
                        pessoaEnderecoDTO.cid_nome = cidade.cid_descricao;
                        pessoaEnderecoDTO.cid_descricao = cidade.cid_descricao;
                        var estado = repositoryEstado.BuscarPorId(cidade.est_id);
                        pessoaEnderecoDTO.est_sigla = estado.est_sigla;
                        pessoaEnderecoDTO.est_nome = estado.est_descricao;
                        var pais = repositoryPais.BuscarPorId(estado.pse_id);
                        pessoaEnderecoDTO.pse_id = estado.pse_id;
                        pessoaEnderecoDTO.pse_nome = pais.pse_nome;
                        pessoaEnderecoDTO.pse_codigobacen = pais.pse_codigobacen;
                    }

                    // Retornar campo de inscricaoestadual se existir quando for produtor rural
                    var inscEstRet = pessoaFisicaInscEstadualRepository.Buscar(ie => ie.pee_id == endereco.pee_id);
                    // A registration row tied to the address fills pie_inscricaoestadual and
                    // pie_ativa.
                    if (inscEstRet != null)
                    {
                        pessoaEnderecoDTO.pie_inscricaoestadual = inscEstRet.pie_inscricaoestadual.NumeroInscricaoEstadual;
                        pessoaEnderecoDTO.pie_ativa = inscEstRet.pie_ativo;
                    }

                    if (logradouroCidade.bai_id != null)
                    {
                        var bairro = repositoryBairro.BuscarPorId((int)logradouroCidade.bai_id);
                        pessoaEnderecoDTO.bai_nome = bairro.bai_nome;
                    }
                    clienteDto.Enderecos.Add(pessoaEnderecoDTO);
                }

                PessoaOutroContatoRepository repositoryPessoaOutroContato = new PessoaOutroContatoRepository(new MelbeTroContext());
                var listaOutrosContatos = repositoryPessoaOutroContato.Consultar(o => o.pes_id == codigoPessoa);

                var repositoryTipoOutroContato = new TipoOutroContatoRepository(new MelbeTroContext());


                foreach (var item in listaOutrosContatos)
                {
                    PessoaOutroContatoDTO pessoaOutroContatoDTO = new PessoaOutroContatoDTO();
                    pessoaOutroContatoDTO.out_ativo = item.out_ativo;
                    pessoaOutroContatoDTO.out_descricao = item.out_descricao;
                    pessoaOutroContatoDTO.out_id = item.out_id;
                    pessoaOutroContatoDTO.toc_id = item.toc_id;
                    var tipoOutroContato = repositoryTipoOutroContato.BuscarPorId(item.toc_id);
                    pessoaOutroContatoDTO.toc_descricao = tipoOutroContato.toc_descricao;
                    pessoaOutroContatoDTO.toc_icone = tipoOutroContato.toc_icone;
                    pessoaOutroContatoDTO.toc_iconecor = tipoOutroContato.toc_iconecor;

                    clienteDto.outrosContatos.Add(pessoaOutroContatoDTO);
                }
            }
            if (ret == false)
            {
                return null;
            }
            return clienteDto;
        }

        /// <summary>
        /// Loads a client by cli_id with its person, documents, contacts, addresses and retentions.
        /// The lookup is by id only. The company check on the Pessoa throws before the DTO is
        /// returned, so another company's data never leaves the method.
        /// </summary>
        public ClienteDTO ListaClienteCodigo(int codigoEmpresa, long codigoCliente)
        {

            var repositoryCliente = new ClienteRepository(new MelbeTroContext());
            ClienteDTO cpnj = new ClienteDTO();

            // The client must exist, because clientes.pes_id is read below to find the person.
            var clientes = repositoryCliente.Buscar(cl => cl.cli_id == codigoCliente);

            if (clientes != null)
            {
                cpnj.cli_ativo = clientes.cli_ativo;
                cpnj.cli_calcularetencao = clientes.cli_calcularetencao;
                cpnj.cli_codigo = clientes.cli_codigo;
                cpnj.cli_dataalteracao = clientes.cli_dataalteracao;
                cpnj.cli_datafinallimitecred = clientes.cli_datafinallimitecred;
                cpnj.cli_datainclusao = clientes.cli_datainclusao;
                cpnj.cli_datainiciallimitecred = clientes.cli_datainiciallimitecred;
                cpnj.cli_id = clientes.cli_id;
                cpnj.cli_naoprotestar = clientes.cli_naoprotestar;
                cpnj.cli_observacao = clientes.cli_observacao;
                cpnj.cli_regimetributariofiscal = clientes.cli_regimetributariofiscal;
                cpnj.cli_valorlimitecredito = clientes.cli_valorlimitecredito;
                cpnj.cli_vendasomenteavista = clientes.cli_vendasomenteavista;
                cpnj.cli_clientecontribuinteicms = clientes.cli_clientecontribuinteicms;
            }

            var repositoryPessoa = new PessoaRepository(new MelbeTroContext());
            var pessoa = repositoryPessoa.Buscar(pes => pes.pes_id == clientes.pes_id);

            if (pessoa.emp_id != codigoEmpresa)
            {
                throw new Exception("Você não pode acessar os dados de outras empresas.");
            }

            cpnj.pes_id = pessoa.pes_id;
            cpnj.pes_nome = pessoa.pes_nome;
            cpnj.pes_ativa = pessoa.pes_ativo;
            cpnj.pes_dataalteracao = pessoa.pes_dataalteracao;
            cpnj.pes_datainclusao = pessoa.pes_datainclusao;
            cpnj.pes_fisicajuridica = pessoa.pes_fisicajuridica;
            cpnj.pes_idestrangeiro = pessoa.pes_idestrangeiro;
            cpnj.pes_orgaopublico = pessoa.pes_orgaopublico;

            var repositoryPessoaJuridica = new PessoaJuridicaRepository(new MelbeTroContext());
            var pessoaJuridica = repositoryPessoaJuridica.Buscar(pju => pju.pes_id == clientes.pes_id);

            // Each detail is looked up by pes_id on its own, so pej_cnpj and the natural-person
            // fields are filled from whichever records exist.
            if (pessoaJuridica != null)
            {
                cpnj.pej_cnpj = pessoaJuridica.pej_cnpj.Numero;
            }

            var repositoryPessoaFisica = new PessoaFisicaRepository(new MelbeTroContext());
            var pessoaFisica = repositoryPessoaFisica.Buscar(pfi => pfi.pes_id == clientes.pes_id);

            if (pessoaFisica != null)
            {
                cpnj.pef_cpf = pessoaFisica.pef_cpf.Numero;
                cpnj.pef_nomemae = pessoaFisica.pef_nomemae;
                cpnj.pef_nomepai = pessoaFisica.pef_nomepai;
                cpnj.pef_sexo = pessoaFisica.pef_sexo;
                cpnj.pef_rgdataexpedicao = pessoaFisica.pef_rgdataexpedicao;
                cpnj.pef_rgorgaoexpedidor = pessoaFisica.pef_rgorgaoexpedidor;
                cpnj.pef_apelido = pessoaFisica.pef_apelido;
                cpnj.pef_codigocidadenascimento = pessoaFisica.pef_codigocidadenascimento;
                cpnj.pef_rguf = pessoaFisica.pef_rguf;
                cpnj.pef_rg = pessoaFisica.pef_rg;
                cpnj.pef_datanascimento = pessoaFisica.pef_datanascimento;
                cpnj.pef_produtorrural = pessoaFisica.pef_produtorrural;

                PessoaOcupacaoRepository repositoryPessoaOcupacao = new PessoaOcupacaoRepository(new MelbeTroContext());
                var listaOcupacoes = repositoryPessoaOcupacao.Consultar(o => o.pef_id == pessoaFisica.pef_id);

                CboRepository repositoryCbo = new CboRepository(new MelbeTroContext());

                foreach (var item in listaOcupacoes)
                {
                    PessoaOcupacaoDTO pessoaOcupacaoDTO = new PessoaOcupacaoDTO();
                    pessoaOcupacaoDTO.pef_id = item.pef_id;
                    pessoaOcupacaoDTO.poc_id = item.poc_id;
                    pessoaOcupacaoDTO.poc_principal = item.poc_principal;
                    pessoaOcupacaoDTO.cbo_id = item.cbo_id;
                    var cbo = repositoryCbo.BuscarPorId(item.cbo_id);
                    pessoaOcupacaoDTO.cbo_descricao = cbo.cbo_descricao;

                    cpnj.Ocupacoes.Add(pessoaOcupacaoDTO);
                }

                PessoaNacionalidadeRepository repositoryPessoaNacionalidade = new PessoaNacionalidadeRepository(new MelbeTroContext());
                var listaNacionalidades = repositoryPessoaNacionalidade.Consultar(n => n.pef_id == pessoaFisica.pef_id);

                PaisRepository repositoryPaisNacionalidade = new PaisRepository(new MelbeTroContext());

                foreach (var item in listaNacionalidades)
                {
                    PessoaNacionalidadeDTO pessoaNacionalidadeDTO = new PessoaNacionalidadeDTO();
                    pessoaNacionalidadeDTO.pef_id = item.pef_id;
                    pessoaNacionalidadeDTO.pen_dataentradapais = item.pen_dataentradapais;
                    pessoaNacionalidadeDTO.pen_id = item.pen_id;
                    pessoaNacionalidadeDTO.pen_naturalizadobrasil = item.pen_naturalizadobrasil;
                    pessoaNacionalidadeDTO.pen_observacao = item.pen_observacao;
                    pessoaNacionalidadeDTO.pse_id = item.pse_id;
                    var pais = repositoryPaisNacionalidade.BuscarPorId(item.pse_id);
                    pessoaNacionalidadeDTO.pse_nome = pais.pse_nome;

                    cpnj.Nacionalidades.Add(pessoaNacionalidadeDTO);
                }
            }

            PessoaTelefoneRepository repositoryPessoaTelefone = new PessoaTelefoneRepository(new MelbeTroContext());
            var listaTelefones = repositoryPessoaTelefone.Consultar(t => t.pes_id == clientes.pes_id);
            var repositoryTipoTelefone = new TipoTelefoneRepository(new MelbeTroContext());
            foreach (var item in listaTelefones)
            {
                PessoaTelefoneDTO pessoaTelefoneDTO = new PessoaTelefoneDTO();
                pessoaTelefoneDTO.psc_ativo = item.psc_ativo;
                pessoaTelefoneDTO.psc_id = item.psc_id;
                pessoaTelefoneDTO.psc_numero = item.psc_numero;
                pessoaTelefoneDTO.psc_observacao = item.psc_observacao;
                pessoaTelefoneDTO.psc_principal = item.psc_principal;
                pessoaTelefoneDTO.psc_ramal = item.psc_ramal;
                pessoaTelefoneDTO.tpt_id = item.tpt_id;
                var tipoTelefone = repositoryTipoTelefone.BuscarPorId(item.tpt_id);
                pessoaTelefoneDTO.tpt_descricao = tipoTelefone.tpt_descricao;
                pessoaTelefoneDTO.tpt_icone = tipoTelefone.tpt_icone;
                pessoaTelefoneDTO.tpt_iconecor = tipoTelefone.tpt_iconecor;

                cpnj.Telefones.Add(pessoaTelefoneDTO);
            }

            PessoaEmailRepository repositoryPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());
            var listaEmails = repositoryPessoaEmail.Consultar(e => e.pes_id == clientes.pes_id);

            foreach (var item in listaEmails)
            {
                PessoaEmailDTO pessoaEmailDTO = new PessoaEmailDTO();
                pessoaEmailDTO.pem_ativo = item.pem_ativo;
                pessoaEmailDTO.pem_email = item.pem_email.Endereco;
                pessoaEmailDTO.pem_emailprincipal = item.pem_emailprincipal;
                pessoaEmailDTO.pem_enviarboleto = item.pem_enviarboleto;
                pessoaEmailDTO.pem_enviarcartacobranca = item.pem_enviarcobranca;
                pessoaEmailDTO.pem_enviarnfe = item.pem_enviarnfe;
                pessoaEmailDTO.pem_enviarpromocao = item.pem_enviarpromocao;
                pessoaEmailDTO.pem_enviarvencparcela = item.pem_enviarvencparcela;
                pessoaEmailDTO.pem_id = item.pem_id;
                cpnj.Emails.Add(pessoaEmailDTO);
            }


            PessoaEnderecoRepository repositoryPessoaEndereco = new PessoaEnderecoRepository(new MelbeTroContext());
            var listaEnderecos = repositoryPessoaEndereco.Consultar(e => e.pes_id == clientes.pes_id);

            var repositoryTipoEndereco = new TipoEnderecoRepository(new MelbeTroContext());
            var repositoryLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
            var repositoryLogradouro = new LogradouroRepository(new MelbeTroContext());
            var repositoryCep = new CepRepository(new MelbeTroContext());
            var repositoryBairro = new BairroRepository(new MelbeTroContext());
            var repositoryCidade = new CidadeRepository(new MelbeTroContext());
            var repositoryEstado = new EstadoRepository(new MelbeTroContext());
            var repositoryPais = new PaisRepository(new MelbeTroContext());
            var pessoaFisicaInscEstadualRepository = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

            foreach (var endereco in listaEnderecos)
            {
                PessoaEnderecoDTO pessoaEnderecoDTO = new PessoaEnderecoDTO();
                pessoaEnderecoDTO.lcd_id = endereco.lcd_id;
                pessoaEnderecoDTO.pee_ativo = endereco.pee_ativo;
                pessoaEnderecoDTO.pee_complemento = endereco.pee_complemento;
                pessoaEnderecoDTO.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                pessoaEnderecoDTO.pee_id = endereco.pee_id;
                pessoaEnderecoDTO.pee_latitude = endereco.pee_latitude;
                pessoaEnderecoDTO.pee_localreferencia = endereco.pee_localreferencia;
                pessoaEnderecoDTO.pee_longitude = endereco.pee_longitude;
                pessoaEnderecoDTO.pee_numero = endereco.pee_numero;
                pessoaEnderecoDTO.tpe_id = endereco.tpe_id;
                var tipoEndereco = repositoryTipoEndereco.BuscarPorId(endereco.tpe_id);
                pessoaEnderecoDTO.tpe_descricao = tipoEndereco.tpe_descricao;
                pessoaEnderecoDTO.tpe_icone = tipoEndereco.tpe_icone;
                pessoaEnderecoDTO.tpe_iconecor = tipoEndereco.tpe_iconecor;
                var logradouroCidade = repositoryLogradouroCidade.BuscarPorId(endereco.lcd_id);
                var logradouro = repositoryLogradouro.BuscarPorId(logradouroCidade.log_id);
                pessoaEnderecoDTO.log_logradouro = logradouro.log_logradouro;
                Domain.Entities.Estado estado;

                // The city comes from the CEP when cep_id is set. Otherwise it comes from
                // logradouroCidade.cid_id, which must then be set. In both cases the state's
                // country is read after the branch.
                if (logradouroCidade.cep_id != null)
                {
                    var cep = repositoryCep.BuscarPorId((long)logradouroCidade.cep_id);
                    pessoaEnderecoDTO.cep = cep.cep_cep.CodigoCep;
                    pessoaEnderecoDTO.bai_id = logradouroCidade.bai_id;
                    pessoaEnderecoDTO.cid_id = cep.cid_id;
                    var cidade = repositoryCidade.BuscarPorId(cep.cid_id);
                    pessoaEnderecoDTO.cid_nome = cidade.cid_descricao;
                    estado = repositoryEstado.BuscarPorId(cidade.est_id);
                    pessoaEnderecoDTO.est_sigla = estado.est_sigla;
                    pessoaEnderecoDTO.est_nome = estado.est_descricao;
                }
                else
                {
                    var cidade = repositoryCidade.BuscarPorId((int)logradouroCidade.cid_id);
                    pessoaEnderecoDTO.cid_id = cidade.cid_id;
                    pessoaEnderecoDTO.cid_nome = cidade.cid_descricao;
                    estado = repositoryEstado.BuscarPorId(cidade.est_id);
                    pessoaEnderecoDTO.est_sigla = estado.est_sigla;
                    pessoaEnderecoDTO.est_nome = estado.est_descricao;
                }
                var pais = repositoryPais.BuscarPorId(estado.pse_id);
                pessoaEnderecoDTO.pse_id = estado.pse_id;
                pessoaEnderecoDTO.pse_nome = pais.pse_nome;
                pessoaEnderecoDTO.pse_codigobacen = pais.pse_codigobacen;

                // Retornar campo de inscricaoestadual se existir quando for produtor rural
                var inscEstRet = pessoaFisicaInscEstadualRepository.Buscar(ie => ie.pee_id == endereco.pee_id);
                if (inscEstRet != null)
                {
                    pessoaEnderecoDTO.pie_inscricaoestadual = inscEstRet.pie_inscricaoestadual.NumeroInscricaoEstadual;
                    pessoaEnderecoDTO.pie_ativa = inscEstRet.pie_ativo;
                }


                if (logradouroCidade.bai_id != null)
                {
                    var bairro = repositoryBairro.BuscarPorId((int)logradouroCidade.bai_id);
                    pessoaEnderecoDTO.bai_id = (long?)bairro.bai_id;
                    pessoaEnderecoDTO.bai_nome = bairro.bai_nome;
                }
                cpnj.Enderecos.Add(pessoaEnderecoDTO);
            }


            PessoaOutroContatoRepository repositoryPessoaOutroContato = new PessoaOutroContatoRepository(new MelbeTroContext());
            var listaOutrosContatos = repositoryPessoaOutroContato.Consultar(o => o.pes_id == clientes.pes_id);

            var repositoryTipoOutroContato = new TipoOutroContatoRepository(new MelbeTroContext());


            foreach (var item in listaOutrosContatos)
            {
                PessoaOutroContatoDTO pessoaOutroContatoDTO = new PessoaOutroContatoDTO();
                pessoaOutroContatoDTO.out_ativo = item.out_ativo;
                pessoaOutroContatoDTO.out_descricao = item.out_descricao;
                pessoaOutroContatoDTO.out_id = item.out_id;
                pessoaOutroContatoDTO.toc_id = item.toc_id;
                var tipoOutroContato = repositoryTipoOutroContato.BuscarPorId(item.toc_id);
                pessoaOutroContatoDTO.toc_descricao = tipoOutroContato.toc_descricao;
                pessoaOutroContatoDTO.toc_icone = tipoOutroContato.toc_icone;
                pessoaOutroContatoDTO.toc_iconecor = tipoOutroContato.toc_iconecor;

                cpnj.outrosContatos.Add(pessoaOutroContatoDTO);
            }
            var repositoryRetencaoClienteFornecedor = new RetencaoClienteFornecedorRepository(new MelbeTroContext());
            var retencoes = repositoryRetencaoClienteFornecedor.Consultar(r => r.cli_id == clientes.cli_id);
            var repositoryTabelaRetencao = new TabelaRetencaoRepository(new MelbeTroContext());
            foreach (var item in retencoes)
            {
                Domain.DTO.API.RetencaoClienteFornecedor retencaoClienteFornecedor = new Domain.DTO.API.RetencaoClienteFornecedor();
                retencaoClienteFornecedor.cli_id = item.cli_id;
                retencaoClienteFornecedor.rcf_id = item.rcf_id;
                retencaoClienteFornecedor.rcf_definicaomercadoria = item.rcf_definicaomercadoria;
                retencaoClienteFornecedor.rcf_percentuaretencao = item.rcf_percentuaretencao;
                retencaoClienteFornecedor.tar_id = item.tar_id;
                var tabelaRetencao = repositoryTabelaRetencao.BuscarPorId(item.tar_id);
                retencaoClienteFornecedor.tar_descricao = tabelaRetencao.tar_descricao;
                cpnj.retencaoClienteFornecedor.Add(retencaoClienteFornecedor);
            }

            return cpnj;
        }

        /// <summary>
        /// Deletes a client by id. Its credit analysis and retentions go first, through their
        /// services, and then the Cliente row. The Pessoa and its detail records are kept. Returns
        /// true whenever no exception is raised.
        /// </summary>
        public bool Excluir(long codigoCliente)
        {
            ClienteRepository clienteRepositoryPessoa = new ClienteRepository(new MelbeTroContext());

            var analiseCreditoRepository = new RepositoryBase<AnaliseCredito>(new MelbeTroContext());
            // Each service is called only when at least one row exists for the client, so
            // dependent rows are removed before the client row they reference.
            var analiseCredito = analiseCreditoRepository.Buscar(a => a.cli_id == codigoCliente);
            if (analiseCredito != null)
            {
                var analiseCreditoAppService = new AnaliseCreditoAppService();
                analiseCreditoAppService.Excluir(codigoCliente);
            }

            var retencaoClienteFornecedorRepository = new RepositoryBase<Domain.Entities.RetencaoClienteFornecedor>(new MelbeTroContext());
            var retencaoCliente = retencaoClienteFornecedorRepository.Buscar(r => r.cli_id == codigoCliente);
            if (retencaoCliente != null)
            {
                var retencaoClienteForncedorAppSerivce = new RetencaoClienteFornecedorAppService();
                retencaoClienteForncedorAppSerivce.Excluir(codigoCliente);
            }
            clienteRepositoryPessoa.Deletar(clienteRepositoryPessoa.BuscarPorId(codigoCliente));
            clienteRepositoryPessoa.Commit();
            return true;

        }

        /// <summary>
        /// A missing client gives an empty list, and a client of another company raises an
        /// exception. Otherwise the e-mails are read through PessoaEmailAppService by the client's
        /// pes_id.
        /// </summary>
        public IQueryable<PessoaEmailDTO> ListarEmails(int codigoEmpresa, long codigoCliente)
        {
            var repositoryCliente = new ClienteRepository(new MelbeTroContext());
            var repositoryPessoa = new PessoaRepository(new MelbeTroContext());

            var cliente = repositoryCliente.BuscarPorId(codigoCliente);

            if (cliente == null)
            {
                return new List<PessoaEmailDTO>().AsQueryable();
            }

            var pessoa = repositoryPessoa.BuscarPorId(cliente.pes_id);

            if (pessoa.emp_id != codigoEmpresa)
            {
                throw new Exception("Você não pode acessar os dados de outras empresas.");
            }

            repositoryPessoa.Dispose();

            var pessoaEmailAppService = new PessoaEmailAppService();
            return pessoaEmailAppService.ListaEmail(cliente.pes_id);

        }

        /// <summary>
        /// Same checks as ListarEmails, returning the person's phones through
        /// PessoaTelefoneAppService.
        /// </summary>
        public IQueryable<PessoaTelefoneDTO> ListarTelefones(int codigoEmpresa, long codigoCliente)
        {
            var repositoryCliente = new ClienteRepository(new MelbeTroContext());
            var repositoryPessoa = new PessoaRepository(new MelbeTroContext());

            var cliente = repositoryCliente.BuscarPorId(codigoCliente);

            if (cliente == null)
            {
                return new List<PessoaTelefoneDTO>().AsQueryable();
            }

            var pessoa = repositoryPessoa.BuscarPorId(cliente.pes_id);

            if (pessoa.emp_id != codigoEmpresa)
            {
                throw new Exception("Você não pode acessar os dados de outras empresas.");
            }

            repositoryPessoa.Dispose();

            var pessoaTelefoneAppService = new PessoaTelefoneAppService();
            return pessoaTelefoneAppService.ListaTelefone(cliente.pes_id);

        }

        /// <summary>
        /// Same checks as ListarEmails. The other contacts are materialised into a List before they
        /// are returned.
        /// </summary>
        public List<PessoaOutroContatoDTO> ListarOutrosContatos(int codigoEmpresa, long codigoCliente)
        {

            var repositoryCliente = new ClienteRepository(new MelbeTroContext());
            var repositoryPessoa = new PessoaRepository(new MelbeTroContext());

            var cliente = repositoryCliente.BuscarPorId(codigoCliente);

            if (cliente == null)
            {
                return new List<PessoaOutroContatoDTO>();
            }

            var pessoa = repositoryPessoa.BuscarPorId(cliente.pes_id);

            if (pessoa.emp_id != codigoEmpresa)
            {
                throw new Exception("Você não pode acessar os dados de outras empresas.");
            }

            repositoryPessoa.Dispose();

            var pessoaOutroContatoAppService = new PessoaOutroContatoAppService();
            return pessoaOutroContatoAppService.Listar(cliente.pes_id).ToList();

        }

        /// <summary>
        /// Sync download for the point of sale: the company's active clients, with natural-person
        /// and legal-entity columns side by side. With dataSincro, only rows whose data_sincro is
        /// later are returned. ComandoSqlPaginacao pages the rows ordered by cli_id ascending, and
        /// the total comes from that call.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<ClientePdvDTO> repository = new RepositoryBase<ClientePdvDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            // cli_datafinallimitecred is sent as cli_validadelimitecred. The company is filtered
            // in the Pessoa join condition rather than in the where clause.
            string sql = "SELECT Cliente.cli_id, Pessoa.pes_id, Cliente.cli_codigo, Pessoa.pes_nome, Pessoa.pes_fisicajuridica, Pessoa.pes_idestrangeiro, PessoaFisica.pef_cpf, PessoaJuridica.pej_cnpj, PessoaFisica.ecv_id, PessoaFisica.pef_datanascimento, PessoaFisica.pef_sexo, PessoaFisica.pef_rg, PessoaFisica.pef_rgorgaoexpedidor, PessoaFisica.pef_rgdataexpedicao, PessoaFisica.pef_rguf, PessoaFisica.pef_apelido, PessoaFisica.pef_nomepai, PessoaFisica.pef_nomemae, PessoaFisica.pef_renda, PessoaFisica.pef_produtorrural, PessoaJuridica.pej_inscricaoestadual, PessoaJuridica.pej_nomefantasia, PessoaJuridica.pej_pessoacontato, PessoaJuridica.pej_emailpessoacontato, Cliente.cli_naoprotestar, Cliente.cli_valorlimitecredito, Cliente.cli_datafinallimitecred as cli_validadelimitecred, Cliente.cli_observacao, Cliente.cli_regimetributariofiscal, Cliente.cli_datainclusao, Cliente.cli_dataalteracao, Cliente.cli_vendasomenteavista, Cliente.cli_percdescontopadrao,Cliente.cli_naogerardadosfiscais FROM Cliente INNER JOIN Pessoa ON (Pessoa.pes_id = Cliente.pes_id AND Pessoa.emp_id = {0}) LEFT OUTER JOIN PessoaFisica ON (PessoaFisica.pes_id = Pessoa.pes_id) LEFT OUTER JOIN PessoaJuridica ON (PessoaJuridica.pes_id = Pessoa.pes_id) where cli_ativo = true";

            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                sql += " and Cliente.data_sincro > {1}";
            }

            RetornoHttp<ClientePdvDTO> retorno = repository.ComandoSqlPaginacao(sql, parametros, pagina, nroRegistros, "+CLI_ID");

            return new RetornoSincroDTO() { dados = retorno.dados, total = retorno.total };
        }


        /// <summary>
        /// Turns an existing Pessoa into a client with default values. codigoEmpresa is used only
        /// to generate the client code.
        /// </summary>
        public Domain.Entities.Cliente Incluir(int codigoEmpresa, long codigoPessoa)
        {
            ClienteRepository clienteRepository = new ClienteRepository(new MelbeTroContext());

            long codigoCliente = GerarCodigoClienteEmpresa(codigoEmpresa);
            DateTime dataInclusao = DateTime.Today;

            // Following the argument order of the call in Incluir: no cbo, not protested, no limit
            // or limit dates, empty observation, no tax regime, active, both dates today, and
            // vendasomenteavista, ICMS and retention set to false.
            Domain.Entities.Cliente novoCliente = new Domain.Entities.Cliente(codigoPessoa, null, codigoCliente, false, null, null, null, "", null, true, dataInclusao, dataInclusao, false, false, false, null, null, false, null);

            clienteRepository.Inserir(novoCliente);
            clienteRepository.Commit();

            return novoCliente;
        }

        /// <summary>
        /// Next client code for a company: the highest cli_codigo among its clients plus one, or 1
        /// when it has none. Example: codes 1, 2 and 7 give 8. Codes are counted per company, so
        /// two companies can both have a client with code 1.
        /// </summary>
        private long GerarCodigoClienteEmpresa(int codigoEmpresa)
        {
            // The company id is concatenated into the text. DefaultIfEmpty followed by
            // LastOrDefault yields null when the query returns no row, which leads to the first
            // code.
            var ultimoCliente = new ClienteRepository(new MelbeTroContext())
                                        .ComandoSql(@"select Cliente.* from Cliente 
                                                      inner join Pessoa on (Pessoa.pes_id = Cliente.pes_id) 
                                                      where Pessoa.emp_id = " + codigoEmpresa.ToString() + " Order by Cliente.cli_codigo desc limit 1").DefaultIfEmpty().LastOrDefault();

            if (ultimoCliente == null)
                return 1;
            else
                return ultimoCliente.cli_codigo + 1;
        }

        /// <summary>
        /// Counts the company's clients that match the active state, the extra-field conditions and
        /// the text filter.
        /// </summary>
        public int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional = null, int? clienteAtivo = null, bool gestorWeb = false)
        {
            RepositoryBase<NroRegistrosDTO> repository = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            // count(distinct cli_id) keeps a client with several joined rows, such as several
            // retentions, from being counted more than once.
            string sql = @"select count(distinct cliente.cli_id) as TotalRegistros
                           from cliente
                           inner join pessoa on(pessoa.pes_id = cliente.pes_id and pessoa.emp_id = {0})
                           left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id)
                           left join pessoajuridica on(pessoajuridica.pes_id = cliente.pes_id)
                           left join pessoaendereco on(pessoaendereco.pes_id = cliente.pes_id and pessoaendereco.pee_enderecoprincipal = true and pessoaendereco.pee_ativo = true)
                           left join logradourocidade on (pessoaendereco.lcd_id = logradourocidade.lcd_id)
                           left join cep on (logradourocidade.cep_id = cep.cep_id)
                           left join logradouro on (logradourocidade.log_id = logradouro.log_id)
                           left join cidade on (logradourocidade.cid_id = cidade.cid_id)
                           left join estado on (estado.est_id = cidade.est_id)
                           left join PessoaTelefone on(PessoaTelefone.pes_id = cliente.pes_id and PessoaTelefone.psc_principal = true and PessoaTelefone.psc_ativo = true)
                           left join RetencaoClienteFornecedor on (RetencaoClienteFornecedor.cli_id = cliente.cli_id)
                            left join PessoaEmail on(PessoaEmail.pes_id = cliente.pes_id and PessoaEmail.pem_emailprincipal = true)
                            Where pessoa.emp_id = {0}";

            if (clienteAtivo != null)
            {
                if (clienteAtivo != null)
                {
                    if (clienteAtivo != (int)ApenasAtivos.Todos)
                    {
                        bool clienteAtivoFiltro = false;
                        if (clienteAtivo == (int)ApenasAtivos.Ativo)
                        {
                            clienteAtivoFiltro = true;
                        }

                        sql += " and cliente.cli_ativo = " + clienteAtivoFiltro.ToString();
                    }
                }
            }

            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService funcoesFiltrosAdicionaisAppService = new FuncoesFiltrosAdicionaisAppService();
                sql += funcoesFiltrosAdicionaisAppService.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add(!string.IsNullOrEmpty(filtro.RetornaNumeros()) ? filtro.RetornaNumeros() + "%" : "");
                parametros.Add("%" + filtro + "%");
                // Here the CPF, RG and CNPJ prefixes are always searched, and cli_codigo is
                // compared with the filter's digits read as a number. Example: "0042" gives
                // cli_codigo = 42.
                sql += @" and (pessoafisica.pef_cpf ilike {1} or pessoa.pes_nome ilike {2} or pessoafisica.pef_apelido ilike {2} or pessoafisica.pef_rg ilike {1} or pessoajuridica.pej_cnpj ilike {1} or pessoajuridica.pej_nomefantasia ilike {2} or cliente.cli_codigo = " + Convert.ToInt64(filtro.RetornaNumeros()).ToString();
                // The state-registration prefix is added whenever the filter contains any digit.
                if (!string.IsNullOrEmpty(filtro.RetornaNumeros()))
                {
                    sql += " or pessoajuridica.pej_inscricaoestadual ilike {1} ";
                }
                sql += ")";
            }

            return repository.ComandoSql(sql, parametros).First().TotalRegistros;
        }

        /// <summary>
        /// Lists active clients that are active natural persons of the company, with their main
        /// phone, main e-mail and the state of their main active address. Filtering, sorting and
        /// paging are built as in Listar.
        /// </summary>
        public IQueryable<ListaClienteDTO> ListarClientePessoaFisica(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            RepositoryBase<ListaClienteDTO> repository = new RepositoryBase<ListaClienteDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            string sql = @"select distinct cliente.cli_id, cliente.cli_codigo, cliente.pes_id, pessoa.pes_nome, pessoa.pes_orgaopublico, pessoa.pes_fisicajuridica, pessoafisica.pef_id, pessoafisica.pef_cpf, 
                           pessoafisica.pef_rg,
                          PessoaTelefone.psc_numero, PessoaEmail.pem_email, pessoa.pes_idestrangeiro, cliente.cli_ativo, estado.est_sigla, cliente.cli_calcularetencao
                           from cliente
                           inner join pessoa on(pessoa.pes_id = cliente.pes_id and pessoa.emp_id = {0} and pessoa.pes_fisicajuridica = " + ((int)FisicaJuridica.Fisica).ToString() + @")left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id)left join PessoaTelefone on(PessoaTelefone.pes_id = cliente.pes_id and PessoaTelefone.psc_principal = true)left join PessoaEmail on(PessoaEmail.pes_id = cliente.pes_id and PessoaEmail.pem_emailprincipal = true)left join PessoaEndereco on(PessoaEndereco.pes_id = cliente.pes_id and PessoaEndereco.pee_enderecoprincipal = true and pessoaendereco.pee_ativo = true)left join logradourocidade on(pessoaendereco.lcd_id = logradourocidade.lcd_id)left join cidade on(logradourocidade.cid_id = cidade.cid_id)left join estado on(estado.est_id = cidade.est_id)left join RetencaoClienteFornecedor on (RetencaoClienteFornecedor.cli_id = cliente.cli_id)where cliente.cli_ativo = true and pessoa.pes_ativo = true ";

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add(!string.IsNullOrEmpty(filtro.RetornaNumeros()) ? filtro.RetornaNumeros() + "%" : "");
                parametros.Add("%" + filtro + "%");
                // The filter searches CPF and RG by digit prefix, name and nickname by substring,
                // and cli_codigo by the digits read as a number.
                sql += @" and (pessoafisica.pef_cpf ilike {1} or pessoa.pes_nome ilike {2} or pessoafisica.pef_apelido ilike {2} or pessoafisica.pef_rg ilike {1} or cliente.cli_codigo = " + Convert.ToInt64(filtro.RetornaNumeros()).ToString() + ")";
            }

            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem, @"^.[A-Za-z0-9_\.,]+$"))
            {
                sql += @" ORDER BY " + ordem.Substring(1, ordem.Length - 1) + @" " + (ordem[0] == '-' ? "DESC" : "ASC");

                if (pagina != null && nroRegistros != null)
                {
                    sql += @" OFFSET " + ((pagina - 1) * nroRegistros).ToString() + @" ROWS FETCH NEXT " + nroRegistros + @" ROWS ONLY";
                }
            }

            return repository.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Returns the client's pes_id and, for a natural person, the CPF. An unknown cli_id
        /// returns an empty DTO.
        /// </summary>
        public ClienteCpfDTO RetornaCpfCliente(int codigoEmpresa, long codigoCliente)
        {
            ClienteRepository repository = new ClienteRepository(new MelbeTroContext());
            ClienteCpfDTO clienteCpfDTO = new ClienteCpfDTO();

            var cliente = repository.Buscar(cl => cl.cli_id == codigoCliente);

            if (cliente != null)
            {
                var repositoryPessoa = new PessoaRepository(new MelbeTroContext());
                // The Pessoa lookup is limited to codigoEmpresa. The returned pes_id and the CPF
                // lookup both come from it.
                var pessoa = repositoryPessoa.Buscar(pes => pes.pes_id == cliente.pes_id && pes.emp_id == codigoEmpresa);
                var pessoaFisica = new PessoaFisicaRepository(new MelbeTroContext()).Buscar(pef => pef.pes_id == pessoa.pes_id);

                clienteCpfDTO.pes_id = pessoa.pes_id;
                if (pessoaFisica != null)
                {
                    clienteCpfDTO.pef_cpf = pessoaFisica.pef_cpf.Numero;
                }
            }

            return clienteCpfDTO;
        }

        /// <summary>
        /// Lists the company's client persons whose pes_cliente, pes_ativo and cli_ativo are all
        /// true, with their documents and cli_vendasomenteavista.
        /// </summary>
        public IQueryable<PessoaDTO> ListarClientesAtivos(int codigoEmpresa, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            RepositoryBase<PessoaDTO> repository = new RepositoryBase<PessoaDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            // The legal-entity join keeps only rows with pej_baixadoreceita false, so for an
            // entity marked as closed the CNPJ and registration columns come back null.
            string sql = @"select Pessoa.pes_id, Pessoa.pes_nome, Pessoa.pes_fisicajuridica, Pessoa.pes_dataalteracao,
                        PessoaFisica.pef_cpf, PessoaJuridica.pej_cnpj, PessoaJuridica.pej_inscricaoestadual, Pessoa.pes_idestrangeiro,Cliente.cli_vendasomenteavista 
                        from Pessoa 
                        left join PessoaFisica on (Pessoa.pes_id = PessoaFisica.pes_id)
                        left join PessoaJuridica on (Pessoa.pes_id = PessoaJuridica.pes_id and PessoaJuridica.pej_baixadoreceita = false)
                        inner join Cliente on (Cliente.pes_id = Pessoa.pes_id)
                        where Pessoa.pes_ativo = true and Cliente.cli_ativo = true and Pessoa.pes_cliente = true and Pessoa.emp_id = {0}";

            // One parameter serves name, CPF and CNPJ as a substring match on the filter as typed,
            // with no digit extraction.
            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                sql += @" and (Pessoa.pes_nome ilike {1} or PessoaFisica.pef_cpf ilike {1} or PessoaJuridica.pej_cnpj ilike {1}) ";
            }

            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem, @"^.[A-Za-z0-9_\.,]+$"))
            {
                sql += @" ORDER BY " + ordem.Substring(1, ordem.Length - 1) + @" " + (ordem[0] == '-' ? "DESC" : "ASC");

                if (pagina != null && nroRegistros != null)
                {
                    sql += @" OFFSET " + ((pagina - 1) * nroRegistros).ToString() + @" ROWS FETCH NEXT " + nroRegistros + @" ROWS ONLY";
                }
            }

            return repository.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Looks a client up by exact CPF or CNPJ text within the company. Returns the first match,
        /// or null when there is none.
        /// </summary>
        public ClientePessoaDTO RetornaCliente(int codigoEmpresa, string cpfCnpj)
        {
            RepositoryBase<ClientePessoaDTO> repository = new RepositoryBase<ClientePessoaDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            parametros.Add(codigoEmpresa);
            parametros.Add(cpfCnpj);

            // Natural and legal persons are both left-joined, so the single parameter {1} can
            // match either the CPF column or the CNPJ column.
            string sql = @"select pessoa.pes_id, pessoa.pes_nome, cliente.cli_id, cliente.cli_codigo, pessoa.pes_fisicajuridica, pessoafisica.pef_cpf, pessoajuridica.pej_cnpj, pessoajuridica.pej_inscricaoestadual, pessoa.pes_idestrangeiro
                               from cliente
                               inner join pessoa on (cliente.pes_id = pessoa.pes_id)
                               left join pessoafisica on (pessoa.pes_id = pessoafisica.pes_id)
                               left join pessoajuridica on (pessoa.pes_id = pessoajuridica.pes_id)
                               where pessoa.emp_id = {0} and (pessoafisica.pef_cpf = {1} or pessoajuridica.pej_cnpj = {1}) ";

            return repository.ComandoSql(sql, parametros).FirstOrDefault();
        }

        /// <summary>
        /// Returns the total of open receivables from F_ValorTotalParcelasAbertasReceber and the
        /// client's credit limit, each 0 when null, for one person of the company.
        /// </summary>
        public IQueryable<MelbeTro.Domain.DTO.ClienteCRM.LimiteCreditoDTO> LimiteCreditoCMR(int codigoEmpresa, long codigoPessoa)
        {
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoPessoa);

            RepositoryBase<MelbeTro.Domain.DTO.ClienteCRM.LimiteCreditoDTO> repository = new RepositoryBase<MelbeTro.Domain.DTO.ClienteCRM.LimiteCreditoDTO>(new MelbeTroContext());

            string sql = @" select 
                            	coalesce(F_ValorTotalParcelasAbertasReceber(Cliente.pes_id),0) as Vlr_ParcelasAbertas, 
                            	coalesce(Cliente.cli_valorlimitecredito,0) as Vlr_LimiteCredito 
                            from Pessoa 
                            inner join Cliente on (Pessoa.pes_id = Cliente.pes_id)
                            inner join Empresa on (Pessoa.emp_id = Empresa.emp_id)
                            where Pessoa.emp_id = {0} and Pessoa.pes_id = {1}";

            return repository.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Search for the point of sale by document prefix, by name, or both. Returns null, not an
        /// empty query, when both inputs are empty.
        /// </summary>
        public IQueryable<ClientePDVDTO> PesquisaClientePDV(int codigoEmpresa, string cpfCnpj = null, string nome = null)
        {
            RepositoryBase<ClientePDVDTO> repository = new RepositoryBase<ClientePDVDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);

            string sql = @" select pessoa.pes_id, pessoa.pes_nome, pessoafisica.pef_cpf, pessoajuridica.pej_cnpj, pessoa.pes_idestrangeiro, cliente.cli_id, cliente.cli_dataalteracao, pessoatelefone.psc_numero
                            from pessoa 
                            inner join cliente on (pessoa.pes_id = cliente.pes_id)
                            left join pessoafisica on (pessoa.pes_id = pessoafisica.pes_id)
                            left join pessoajuridica on (pessoa.pes_id = pessoajuridica.pes_id)
                            left join pessoatelefone on (pessoa.pes_id = pessoatelefone.pes_id and pessoatelefone.psc_principal = true)
                            where cliente.cli_ativo = true and pessoa.emp_id = {0} ";

            if (!string.IsNullOrEmpty(cpfCnpj))
            {
                // Parameter {1} is the digits of cpfCnpj plus '%': "123.456" gives "123456%".
                parametros.Add(!string.IsNullOrEmpty(cpfCnpj.RetornaNumeros()) ? cpfCnpj.RetornaNumeros() + "%" : "");
                sql += @" and (pessoafisica.pef_cpf ilike {1} OR pessoajuridica.pej_cnpj ilike {1})";
            }

            if (!string.IsNullOrEmpty(nome))
            {
                parametros.Add("%" + nome + "%");
                // The name's placeholder is the last index in the list: {1} when only a name is
                // given, and {2} when a document was given as well, in which case both conditions
                // must match.
                sql += @" and pessoa.pes_nome ilike {" + (parametros.Count - 1).ToString() + "}";
            }

            // This check comes after the SQL is built, and no query runs when both inputs are
            // empty.
            if (string.IsNullOrEmpty(cpfCnpj) && string.IsNullOrEmpty(nome))
            {
                return null;
            }

            return repository.ComandoSql(sql, parametros);
        }
        
        /// <summary>
        /// Same ownership checks as ListarEmails, returning the person's addresses through
        /// PessoaEnderecoAppService.
        /// </summary>
        public IQueryable<PessoaEnderecoDTO> ListarEnderecos(int codigoEmpresa, long codigoCliente)
        {
            var repositoryCliente = new ClienteRepository(new MelbeTroContext());
            var repositoryPessoa = new PessoaRepository(new MelbeTroContext());

            var cliente = repositoryCliente.BuscarPorId(codigoCliente);

            if (cliente == null)
            {
                return new List<PessoaEnderecoDTO>().AsQueryable();
            }

            var pessoa = repositoryPessoa.BuscarPorId(cliente.pes_id);

            if (pessoa.emp_id != codigoEmpresa)
            {
                throw new Exception("Você não pode acessar os dados de outras empresas.");
            }

            repositoryPessoa.Dispose();

            var pessoaEnderecoAppService = new PessoaEnderecoAppService();
            return pessoaEnderecoAppService.ListaEndereco(cliente.pes_id);
        }
    }
}
