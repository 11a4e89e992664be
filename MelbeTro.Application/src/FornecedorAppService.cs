/*
 * Manages suppliers for a company: it creates, updates, deletes, lists and loads them. Each
 * supplier is a Fornecedor row tied to a Pessoa of that company. The Pessoa is extended by a
 * PessoaFisica or PessoaJuridica row and by phone, email, other-contact and address rows. Incluir
 * and Editar write the Pessoa first so its pes_id can key everything else, then the Fornecedor
 * row, then the supplier's custom and additional fields. Reads either run raw SQL, with {n}
 * placeholders filled in order from a parameter list, or build FornecedorDTO graphs one related
 * row at a time through repositories. Listar and TotalRegistros build the same filter text and
 * have to change together.
 */
using System.Transactions;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.DTO;
using System;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PessoaEnderecoDTO = MelbeTro.Domain.DTO.PessoaEnderecoDTO;
using Cep = MelbeTro.Domain.Entities.Cep;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application service for suppliers. It overrides DownloadDados from
    /// EntidadeDownloadAppService to serve paged supplier rows, and implements
    /// IFornecedorAppService. Most methods create a new MelbeTroContext for every repository they
    /// open, so repositories in one call do not share a context.
    /// </summary>
    public class FornecedorAppService : EntidadeDownloadAppService, IFornecedorAppService
    {
        /// <summary>
        /// Context given to the constructor, or created there. In this class it is read only by
        /// consultaFornecedorCadastrado; every other method opens its own contexts.
        /// </summary>
        private MelbeTroContext _contexto;
        /// <summary>
        /// The context is optional, so the service can also be created with no arguments.
        /// </summary>
        public FornecedorAppService(MelbeTroContext contexto = null)
        {
            this._contexto = contexto ?? new MelbeTroContext();
        }

        /// <summary>
        /// Returns one page of the company's suppliers with their person name and, when present,
        /// CNPJ, trade name and state registration. pagina and nroRegistros go straight to
        /// ComandoSqlPaginacao. Its result carries both the page rows and the overall total, and
        /// both are copied into the RetornoSincroDTO.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<FornecedorPdvDTO> _repositorioBase = new RepositoryBase<FornecedorPdvDTO>(new MelbeTroContext());

            // The list position of each value is its placeholder number, so codigoEmpresa added
            // first fills {0} in the query below.
            List<Object> parametros = new List<Object>();

            parametros.Add(codigoEmpresa);

            // The company filter sits in the inner join's ON clause, which for an inner join
            // removes rows just as a WHERE would. PessoaJuridica is left-joined so that
            // individuals still appear, with null company columns.
            string comandoSql = @" SELECT Fornecedor.for_id, Fornecedor.for_codigo, 
                            Pessoa.pes_id, Pessoa.pes_nome,
                            PessoaJuridica.pej_cnpj, PessoaJuridica.pej_nomefantasia, PessoaJuridica.pej_inscricaoestadual
                            FROM Fornecedor 
                            INNER JOIN Pessoa ON (Pessoa.pes_id = Fornecedor.pes_id AND Pessoa.emp_id = {0}) 
                            LEFT OUTER JOIN PessoaJuridica ON (PessoaJuridica.pes_id = Pessoa.pes_id)";

            // The order key uses the same leading-sign form that Listar parses for its ordem
            // argument, here on FOR_ID.
            var retornoHttp = _repositorioBase.ComandoSqlPaginacao(comandoSql, parametros, pagina, nroRegistros, "+FOR_ID");

            return new RetornoSincroDTO()
            {
                dados = retornoHttp.dados,
                total = retornoHttp.total
            };
        }
        /// <summary>
        /// Loads a supplier by primary key alone. Unlike ListaFornecedorCodigo, it does not check
        /// which company the supplier's person belongs to.
        /// </summary>
        public Fornecedor Buscar(long codigoFornecedor)
        {
            FornecedorRepository _fornecedorRepository = new FornecedorRepository(new MelbeTroContext());

            return _fornecedorRepository.BuscarPorId(codigoFornecedor);
        }
        /// <summary>
        /// Creates a supplier from an API DTO. It reuses the company's Pessoa when pes_id points to
        /// one and creates a new Pessoa otherwise. It then upserts the individual or company
        /// details, adds contacts and addresses, and always inserts a new Fornecedor row with a
        /// freshly generated code. Finally it saves the custom and additional fields. The
        /// Fornecedor row is built last because it needs the final pes_id.
        /// </summary>
        public Fornecedor Incluir(int codigoEmpresa, Domain.DTO.API.Fornecedor fornecedor)
        {
            FornecedorRepository _fornecedorRepository = new FornecedorRepository(new MelbeTroContext());

            // Remains 0 unless the individual branch runs. It is later passed to the address
            // service as its last argument.
            long codigoPessoaFisica = 0;

            int fisicaJuridica = fornecedor.pes_fisicajuridica;            

            // A null pes_id becomes 0, and the lookup below then searches for a Pessoa with id 0
            // within this company.
            long codigoPessoa = fornecedor.pes_id ?? 0;

            PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());
            PessoaAppService pessoaAppService = new PessoaAppService();

            // The lookup is scoped by emp_id, so a pes_id that belongs to another company is not
            // reused, and a new Pessoa is created instead.
            Pessoa pessoa = pessoaRepository.Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            if (pessoa != null)
            {
                // Updates the existing person. Its stored client, seller, carrier, employee and
                // driver flags are passed back unchanged, literal true values fill the other flag
                // positions, and the foreign id comes from the DTO.
                pessoaAppService.Editar(pessoa.pes_id, codigoEmpresa, fornecedor.pes_nome, (FisicaJuridica)fisicaJuridica, true, DateTime.Today, pessoa.pes_cliente, true, pessoa.pes_vendedor, pessoa.pes_transportador, pessoa.pes_funcionario, pessoa.pes_motorista, fornecedor.pes_idestrangeiro, false);
                codigoPessoa = pessoa.pes_id;
            }
            else
            {
                // New person: today's date goes in both date positions, and the flag positions get
                // the literal values shown, with true only where this call sets it.
                pessoa = pessoaAppService.Incluir(codigoEmpresa, fornecedor.pes_nome, (FisicaJuridica)fisicaJuridica, DateTime.Today, true, DateTime.Today, false, true, false, false, false, false, fornecedor.pes_idestrangeiro, false);
                codigoPessoa = pessoa.pes_id;
            }

            // The raw pes_fisicajuridica value picks the branch: 1 handles individual data and 2
            // handles company data.
            if (fisicaJuridica == 1)
            {
                // The CPF value object is built once, before the lookup, so the same value goes to
                // Editar or to Incluir.
                CPF PessoaFisica_CPF = new CPF(fornecedor.pef_cpf);

                PessoaFisicaRepository _pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
                PessoaFisicaAppService _pessoaFisicaAppService = new PessoaFisicaAppService();

                // Incluir finds the individual record by pes_id. Editar, further down, finds it by
                // the DTO's pef_id instead.
                PessoaFisica pessoaFisica = _pessoaFisicaRepository.Buscar(pf => pf.pes_id == codigoPessoa);

                if (pessoaFisica != null)
                {
                    // On update the change date is today. The Incluir call below takes the DTO's
                    // pef_dataalteracao and orders its arguments differently, with pef_rg last, so
                    // keep the two calls in step when adding fields.
                    pessoaFisica = _pessoaFisicaAppService.Editar(pessoaFisica.pef_id, codigoPessoa, fornecedor.ecv_id, fornecedor.pef_datanascimento, fornecedor.pef_codigocidadenascimento,
                         DateTime.Today, fornecedor.pef_sexo, PessoaFisica_CPF, fornecedor.pef_rg, fornecedor.pef_rgorgaoexpedidor, fornecedor.pef_rgdataexpedicao, fornecedor.pef_rguf,
                         fornecedor.pef_apelido, fornecedor.pef_nomepai, fornecedor.pef_nomemae, fornecedor.pef_renda, fornecedor.pef_produtorrural);

                    // The saved individual's id keys the occupation and nationality rows below and
                    // is passed to the address service.
                    codigoPessoaFisica = pessoaFisica.pef_id;
                }
                else
                {
                    pessoaFisica = _pessoaFisicaAppService.Incluir(codigoPessoa, fornecedor.ecv_id, fornecedor.pef_datanascimento, fornecedor.pef_codigocidadenascimento, fornecedor.pef_dataalteracao,
                        fornecedor.pef_sexo, PessoaFisica_CPF, fornecedor.pef_rgorgaoexpedidor, fornecedor.pef_rgdataexpedicao, fornecedor.pef_rguf, fornecedor.pef_apelido, fornecedor.pef_nomepai,
                        fornecedor.pef_nomemae, fornecedor.pef_renda, fornecedor.pef_produtorrural, fornecedor.pef_rg);

                    codigoPessoaFisica = pessoaFisica.pef_id;
                }

                

                // With the null-conditional Count, a null list gives null, and null > 0 is false.
                // So both a null list and an empty list skip the call.
                if (fornecedor.listaOcupacao?.Count > 0)
                {
                    PessoaOcupacaoAppService _pessoaOcupacaoAppService = new PessoaOcupacaoAppService();
                    _pessoaOcupacaoAppService.IncluirOcupacao(codigoPessoaFisica, fornecedor.listaOcupacao);
                }

                if (fornecedor.listaNacionalidade?.Count > 0)
                {
                    PessoaNacionalidadeAppService _pessoaNacionalidadeAppService = new PessoaNacionalidadeAppService();
                    _pessoaNacionalidadeAppService.IncluirNacionalidade(codigoPessoaFisica, fornecedor.listaNacionalidade);
                }
            }
            else if (fisicaJuridica == 2)
            {
                // Company branch: CNPJ, state registration and contact email are wrapped in value
                // objects before the record is upserted by pes_id.
                CNPJ PessoaJuridica_CNPJ = new CNPJ(fornecedor.pej_cnpj);

                // By default the state registration is empty. It is replaced only when both the
                // number and its UF are non-blank, so a number sent without a UF is dropped.
                InscricaoEstadual PessoaJuridica_InscricaoEstadual = new InscricaoEstadual("", "");

                if (!string.IsNullOrWhiteSpace(fornecedor.pej_inscricaoestadual) && !string.IsNullOrWhiteSpace(fornecedor.pej_inscuf))
                {
                    PessoaJuridica_InscricaoEstadual = new InscricaoEstadual(fornecedor.pej_inscricaoestadual, fornecedor.pej_inscuf);
                }

                Email PessoaJuridica_Email = new Email(fornecedor.pej_emailpessoacontato);

                PessoaJuridicaRepository _pessoaJuridicaRepository = new PessoaJuridicaRepository(new MelbeTroContext());
                PessoaJuridicaAppService _pessoaJuridicaAppService = new PessoaJuridicaAppService();

                PessoaJuridica pessoaJuridica = _pessoaJuridicaRepository.Buscar(pj => pj.pes_id == codigoPessoa);

                // The removed-from-registry flag is passed on together with pej_databaixasefaz, in
                // the same way to Editar and to Incluir.
                var baixaReceita = fornecedor.pej_baixadoreceita;

                if (pessoaJuridica != null)
                {
                    pessoaJuridica = _pessoaJuridicaAppService.Editar(pessoaJuridica.pej_id, codigoPessoa, fornecedor.pej_datafundacao, PessoaJuridica_CNPJ, PessoaJuridica_InscricaoEstadual, fornecedor.pej_nomefantasia, fornecedor.pej_inscricaomunicipal, fornecedor.pej_pessoacontato, PessoaJuridica_Email, baixaReceita, fornecedor.pej_databaixasefaz, false);
                }
                else
                {
                    pessoaJuridica = _pessoaJuridicaAppService.Incluir(codigoPessoa, fornecedor.pej_datafundacao, PessoaJuridica_CNPJ, PessoaJuridica_InscricaoEstadual, fornecedor.pej_nomefantasia, fornecedor.pej_inscricaomunicipal, fornecedor.pej_pessoacontato, PessoaJuridica_Email, baixaReceita, fornecedor.pej_databaixasefaz, false);
                }
            }
            else if (fisicaJuridica == 3)
            {
                InscricaoEstadual Fornecedor_InscricaoEstadual = new InscricaoEstadual("", "");
                Email Fornecedor_Email = new Email(fornecedor.pej_emailpessoacontato);

                bool baixaReceita = fornecedor.pej_baixadoreceita;
            }

            // Contact lists are sent only when they are non-null and non-empty. Editar calls the
            // same services without this check.
            if (fornecedor.listaTelefones != null && fornecedor.listaTelefones.Count > 0)
            {
                PessoaTelefoneAppService _pessoaTelefoneAppService = new PessoaTelefoneAppService();
                _pessoaTelefoneAppService.IncluirTelefone(codigoPessoa, fornecedor.listaTelefones);
            }

            if (fornecedor.listaEmails != null && fornecedor.listaEmails.Count > 0)
            {
                PessoaEmailAppService _pessoaEmailAppService = new PessoaEmailAppService();
                _pessoaEmailAppService.IncluirEmail(codigoPessoa, fornecedor.listaEmails);
            }

            if (fornecedor.listaOutrosContatos != null && fornecedor.listaOutrosContatos.Count > 0)
            {
                PessoaOutroContatoAppService _pessoaOutroContatoAppService = new PessoaOutroContatoAppService();
                _pessoaOutroContatoAppService.IncluirOutroContato(codigoPessoa, fornecedor.listaOutrosContatos);
            }

            if (fornecedor.listaEnderecos != null && fornecedor.listaEnderecos.Count > 0)
            {
                PessoaEnderecoAppService _pessoaEnderecoAppService = new PessoaEnderecoAppService();
                // For a company codigoPessoaFisica is still 0, so the cast sends (long?)0 rather
                // than null. Editar sends the DTO's pef_id, which can be null.
                _pessoaEnderecoAppService.Incluir(codigoPessoa, fornecedor.listaEnderecos, fornecedor.pef_produtorrural, (long?)codigoPessoaFisica);
            }
            // regimeTributario supplies the fiscal regime and regimeFiscal supplies the accounting
            // regime. Each is null when its object is absent.
            var for_regimetributariofiscal = fornecedor.regimeTributario?.key;
            var for_regimetributariocontabil = fornecedor.regimeFiscal?.key;
            // The DTO's for_codigo is ignored on insert. The code is always the company's highest
            // code plus one.
            long for_codigo = GerarCodigoFornecedorEmpresa(codigoEmpresa);
            // A null key becomes a null enum, and any other key is cast directly. The supplier is
            // created active, with today as both inclusion and change date.
            Fornecedor fornecedorCadastrar = new Fornecedor(codigoPessoa, fornecedor.cbo_id, for_codigo, fornecedor.for_valorminimocompra,
                for_regimetributariocontabil == null ? (RegimeTributarioContabil?)null : (RegimeTributarioContabil)for_regimetributariocontabil
                , fornecedor.for_observacao,
                for_regimetributariofiscal == null ? (RegimeTributarioFiscal?)null : (RegimeTributarioFiscal)for_regimetributariofiscal,
                fornecedor.for_valorfretegratis,
                fornecedor.for_prazomedioentrega, fornecedor.for_codigobancoagencia, fornecedor.for_numerocontacorrente, true, System.DateTime.Today, System.DateTime.Today);

            _fornecedorRepository.Inserir(fornecedorCadastrar);

            // Commit runs before the additional fields are saved, because those rows are keyed by
            // the new supplier's for_id.
            _fornecedorRepository.Commit();

            SalvarDadosCamposAdicionaisFornecedor(codigoEmpresa, fornecedorCadastrar.for_id, fornecedor);

            return fornecedorCadastrar;
        }
        /// <summary>
        /// Updates a supplier from an API DTO, or creates the Fornecedor row if the person has
        /// none. pes_id must be set, because .Value on a null pes_id throws
        /// InvalidOperationException. The DTO's for_codigo, for_ativo and for_datainclusao are
        /// written as given, and no code is generated.
        /// </summary>
        public Fornecedor Editar(int codigoEmpresa, Domain.DTO.API.Fornecedor fornecedor)
        {
            FornecedorRepository _fornecedorRepository = new FornecedorRepository(new MelbeTroContext());

            int fisicaJuridica = fornecedor.pes_fisicajuridica;

            long codigoPessoa = fornecedor.pes_id.Value;

            long codigoPessoaFisica = 0;

            Pessoa pessoa = new PessoaRepository(new MelbeTroContext()).Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);

            PessoaAppService _pessoaAppService = new PessoaAppService();

            // A company marked as removed from the registry (pej_baixadoreceita true) that also
            // has pej_databaixasefaz set is deactivated. The person is saved inactive and the
            // DTO's for_ativo is forced to false, so the Fornecedor row written below is inactive
            // too. With the flag set but no date, the person is saved active and for_ativo keeps
            // the DTO's value.
            var fornecedorAtivo = true;
            if(fornecedor.pej_baixadoreceita == true && fornecedor.pej_databaixasefaz != null)
            {
                fornecedorAtivo = false;
                fornecedor.for_ativo = false;
            }


            if (pessoa != null)
            {
                // Unlike Incluir, this passes the stored pes_idestrangeiro, not the DTO's, so the
                // foreign id is not changed by an edit of an existing person.
                _pessoaAppService.Editar(pessoa.pes_id, codigoEmpresa, fornecedor.pes_nome, (FisicaJuridica)fisicaJuridica, fornecedorAtivo, DateTime.Today, pessoa.pes_cliente, true, pessoa.pes_vendedor, pessoa.pes_transportador, pessoa.pes_funcionario, pessoa.pes_motorista, pessoa.pes_idestrangeiro, false);

                codigoPessoa = pessoa.pes_id;
            }
            else
            {
                pessoa = _pessoaAppService.Incluir(codigoEmpresa, fornecedor.pes_nome, (FisicaJuridica)fisicaJuridica, DateTime.Today, fornecedorAtivo, DateTime.Today, false, true, false, false, false, false, fornecedor.pes_idestrangeiro, false);

                codigoPessoa = pessoa.pes_id;
            }

            if (fornecedor.pes_fisicajuridica == 1)
            {
                CPF PessoaFisica_CPF = new CPF(fornecedor.pef_cpf);
                PessoaFisicaRepository _pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
                PessoaFisicaAppService _pessoaFisicaAppService = new PessoaFisicaAppService();

                // The individual branch needs pef_id: it is read with .Value, so a null pef_id
                // throws InvalidOperationException here.
                PessoaFisica pessoaFisica = _pessoaFisicaRepository.BuscarPorId(fornecedor.pef_id.Value);

                if (pessoaFisica != null)
                {
                    pessoaFisica = _pessoaFisicaAppService.Editar(pessoaFisica.pef_id, codigoPessoa, fornecedor.ecv_id, fornecedor.pef_datanascimento, fornecedor.pef_codigocidadenascimento, DateTime.Today, fornecedor.pef_sexo, PessoaFisica_CPF, fornecedor.pef_rg, fornecedor.pef_rgorgaoexpedidor, fornecedor.pef_rgdataexpedicao, fornecedor.pef_rguf, fornecedor.pef_apelido, fornecedor.pef_nomepai, fornecedor.pef_nomemae, fornecedor.pef_renda, fornecedor.pef_produtorrural);

                    codigoPessoaFisica = pessoaFisica.pef_id;
                }
                else
                {
                    pessoaFisica = _pessoaFisicaAppService.Incluir(codigoPessoa, fornecedor.ecv_id, fornecedor.pef_datanascimento, fornecedor.pef_codigocidadenascimento, fornecedor.pef_dataalteracao, fornecedor.pef_sexo, PessoaFisica_CPF, fornecedor.pef_rgorgaoexpedidor, fornecedor.pef_rgdataexpedicao, fornecedor.pef_rguf, fornecedor.pef_apelido, fornecedor.pef_nomepai, fornecedor.pef_nomemae, fornecedor.pef_renda, fornecedor.pef_produtorrural, fornecedor.pef_rg);
                    codigoPessoaFisica = pessoaFisica.pef_id;
                }

                // Only null is checked here. An empty occupation or nationality list is still
                // passed to the service, whereas Incluir skips empty lists.
                if (fornecedor.listaOcupacao != null)
                {
                    PessoaOcupacaoAppService _pessoaOcupacaoAppService = new PessoaOcupacaoAppService();
                    _pessoaOcupacaoAppService.IncluirOcupacao(codigoPessoaFisica, fornecedor.listaOcupacao);
                }

                if (fornecedor.listaNacionalidade != null)
                {
                    PessoaNacionalidadeAppService _pessoaNacionalidadeAppService = new PessoaNacionalidadeAppService();
                    _pessoaNacionalidadeAppService.IncluirNacionalidade(codigoPessoaFisica, fornecedor.listaNacionalidade);
                }
            }
            else if (fornecedor.pes_fisicajuridica == 2)
            {
                // Same company upsert as in Incluir. The record is found by pes_id and the state
                // registration is kept only when both the number and the UF are present.
                CNPJ PessoaJuridica_CNPJ = new CNPJ(fornecedor.pej_cnpj);

                InscricaoEstadual PessoaJuridica_InscricaoEstadual = new InscricaoEstadual("", "");

                if (!string.IsNullOrWhiteSpace(fornecedor.pej_inscricaoestadual) && !string.IsNullOrWhiteSpace(fornecedor.pej_inscuf))
                {
                    PessoaJuridica_InscricaoEstadual = new InscricaoEstadual(fornecedor.pej_inscricaoestadual, fornecedor.pej_inscuf);
                }

                Email PessoaJuridica_Email = new Email(fornecedor.pej_emailpessoacontato);

                PessoaJuridicaRepository _pessoaJuridicaRepository = new PessoaJuridicaRepository(new MelbeTroContext());
                PessoaJuridicaAppService _pessoaJuridicaAppService = new PessoaJuridicaAppService();

                PessoaJuridica pessoaJuridica = _pessoaJuridicaRepository.Buscar(pj => pj.pes_id == codigoPessoa);

                var baixaReceita = fornecedor.pej_baixadoreceita;

                if (pessoaJuridica != null)
                {
                    pessoaJuridica = _pessoaJuridicaAppService.Editar(pessoaJuridica.pej_id, codigoPessoa, fornecedor.pej_datafundacao, PessoaJuridica_CNPJ, PessoaJuridica_InscricaoEstadual, fornecedor.pej_nomefantasia, fornecedor.pej_inscricaomunicipal, fornecedor.pej_pessoacontato, PessoaJuridica_Email, baixaReceita, fornecedor.pej_databaixasefaz, false);
                }
                else
                {
                    pessoaJuridica = _pessoaJuridicaAppService.Incluir(codigoPessoa, fornecedor.pej_datafundacao, PessoaJuridica_CNPJ, PessoaJuridica_InscricaoEstadual, fornecedor.pej_nomefantasia, fornecedor.pej_inscricaomunicipal, fornecedor.pej_pessoacontato, PessoaJuridica_Email, baixaReceita, fornecedor.pej_databaixasefaz, false);
                }
            }
            else if (fornecedor.pes_fisicajuridica == 3)
            {
                InscricaoEstadual Fornecedor_InscricaoEstadual = new InscricaoEstadual("", "");
                Email Fornecedor_Email = new Email(fornecedor.pej_emailpessoacontato);
            }

            // The four contact services are always called here, even when a list is null or empty.
            // What they do with such input is up to them.
            PessoaTelefoneAppService _pessoaTelefoneAppService = new PessoaTelefoneAppService();
            _pessoaTelefoneAppService.IncluirTelefone(codigoPessoa, fornecedor.listaTelefones);

            PessoaEmailAppService _pessoaEmailAppService = new PessoaEmailAppService();
            _pessoaEmailAppService.IncluirEmail(codigoPessoa, fornecedor.listaEmails);

            PessoaOutroContatoAppService _pessoaOutroContatoAppService = new PessoaOutroContatoAppService();
            _pessoaOutroContatoAppService.IncluirOutroContato(codigoPessoa, fornecedor.listaOutrosContatos);

            PessoaEnderecoAppService _pessoaEnderecoAppService = new PessoaEnderecoAppService();
            // Passes the DTO's pef_id, or null when it is absent, as the individual reference for
            // addresses.
            _pessoaEnderecoAppService.Incluir(codigoPessoa, fornecedor.listaEnderecos, fornecedor.pef_produtorrural, fornecedor.pef_id != null ? (long?)fornecedor.pef_id.Value : null);

            // A person is expected to have at most one supplier row. The first one found by pes_id
            // is updated; if none exists, a new row is inserted below.
            Fornecedor Fornecedor = _fornecedorRepository.Buscar(f => f.pes_id == codigoPessoa);

            var for_regimetributariofiscal = fornecedor.regimeTributario?.key;
            var for_regimetributariocontabil = fornecedor.regimeFiscal?.key;

            if (Fornecedor != null)
            {
                Fornecedor.SetPes_Id(codigoPessoa);
                Fornecedor.SetCbo_Id(fornecedor.cbo_id);
                Fornecedor.SetFor_Codigo(fornecedor.for_codigo);
                Fornecedor.SetFor_ValorMinimoCompra(fornecedor.for_valorminimocompra);
                // A regime is overwritten only when its key is present, so a DTO without it keeps
                // the stored regime. All other fields are overwritten unconditionally, including
                // inclusion date and code.
                if (for_regimetributariocontabil != null)
                {
                    Fornecedor.SetFor_RegimeTributarioContabil(for_regimetributariocontabil);
                }
                Fornecedor.SetFor_Observacao(fornecedor.for_observacao);
                if (for_regimetributariofiscal != null)
                {
                    Fornecedor.SetFor_RegimeTributarioFiscal(for_regimetributariofiscal);
                }
                Fornecedor.SetFor_ValorFreteGratis(fornecedor.for_valorfretegratis);
                Fornecedor.SetFor_PrazoMedioEntrega(fornecedor.for_prazomedioentrega);
                Fornecedor.SetFor_CodigoBancoAgencia(fornecedor.for_codigobancoagencia);
                Fornecedor.SetFor_NumeroContaCorrente(fornecedor.for_numerocontacorrente);
                Fornecedor.SetFor_Ativo(fornecedor.for_ativo);
                Fornecedor.SetFor_DataInclusao(fornecedor.for_datainclusao);
                // Only the change date is set by the server; the inclusion date comes from the
                // DTO.
                Fornecedor.SetFor_DataAlteracao(System.DateTime.Today);

                _fornecedorRepository.Editar(Fornecedor);

                _fornecedorRepository.Commit();

                // Additional fields are saved after the Commit, using the for_id of the row just
                // updated.
                SalvarDadosCamposAdicionaisFornecedor(codigoEmpresa, Fornecedor.for_id, fornecedor);

                return Fornecedor;
            }
            else
            {
                // Insert path for a person who is not yet a supplier. Unlike Incluir, it uses the
                // DTO's for_codigo and for_ativo instead of a generated code and a fixed true.
                Fornecedor fornecedorCadastrar = new Fornecedor(codigoPessoa, fornecedor.cbo_id, fornecedor.for_codigo, fornecedor.for_valorminimocompra, for_regimetributariocontabil == null ? (RegimeTributarioContabil?)null : (RegimeTributarioContabil)for_regimetributariocontabil, fornecedor.for_observacao, for_regimetributariofiscal == null ? (RegimeTributarioFiscal?)null : (RegimeTributarioFiscal)for_regimetributariofiscal, fornecedor.for_valorfretegratis,
                    fornecedor.for_prazomedioentrega, fornecedor.for_codigobancoagencia, fornecedor.for_numerocontacorrente, fornecedor.for_ativo, System.DateTime.Today, System.DateTime.Today);

                _fornecedorRepository.Inserir(fornecedorCadastrar);

                _fornecedorRepository.Commit();

                SalvarDadosCamposAdicionaisFornecedor(codigoEmpresa, fornecedorCadastrar.for_id, fornecedor);

                return fornecedorCadastrar;
            }            
        }

        /// <summary>
        /// Saves a supplier's extra fields in two forms. The fornecedorCampoPersonalizado list is
        /// handed whole to FornecedorCampoPersonalizadoAppService.Salvar. camposAdicionais is a
        /// JSON object string; each of its keys is matched against the company's additional fields
        /// and then upserted as one FornecedorCampoAdicional row per field. Keys that match no
        /// field are ignored.
        /// </summary>
        private void SalvarDadosCamposAdicionaisFornecedor(int codigoEmpresa, long idFornecedor, Domain.DTO.API.Fornecedor dadosFornecedor)
        {
            try
            {
                // Count() is the LINQ extension, so this works for any enumerable. A null or empty
                // list skips the save.
                if (dadosFornecedor.fornecedorCampoPersonalizado != null && dadosFornecedor.fornecedorCampoPersonalizado.Count() > 0)
                {
                    FornecedorCampoPersonalizadoAppService fornecedorCampoPersonalizadoAppService = new FornecedorCampoPersonalizadoAppService();
                    fornecedorCampoPersonalizadoAppService.Salvar(dadosFornecedor.fornecedorCampoPersonalizado);
                }

                if(!String.IsNullOrEmpty(dadosFornecedor.camposAdicionais))
                {                    
                    FornecedorCampoAdicionalRepository _fornecedorCampoAdicionalRepository = new FornecedorCampoAdicionalRepository(new MelbeTroContext());
                    CampoAdicionalRepository _campoAdicionalRepository = new CampoAdicionalRepository(new MelbeTroContext());

                    // Newtonsoft turns JSON primitives into long, double, string or bool values,
                    // and nested objects or arrays into JObject or JArray. Invalid JSON throws
                    // before any field is written.
                    foreach (var campo in JsonConvert.DeserializeObject<Dictionary<string, object>>(dadosFornecedor.camposAdicionais))
                    {
                        // The key is matched to cac_model case-insensitively, so a key "Cor" finds
                        // a field whose model is "cor". The field must belong to this company and
                        // have at least one CampoAdicionalFornecedor link with the same cac_id.
                        CampoAdicional campoAdicional = _campoAdicionalRepository.Buscar(c => c.emp_id == codigoEmpresa 
                            && c.cac_model.ToLower() == campo.Key.ToLower() 
                            && c.CampoAdicionalFornecedor.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);

                        if (campoAdicional != null)
                        {
                            // A JSON null is stored as a null value, which clears the field on
                            // update.
                            string valor = null;

                            if(campo.Value != null)
                            {
                                // Date fields are parsed with DateTime.Parse under the current
                                // culture and reformatted by DataHelpers.RetornaData. Text that
                                // does not parse throws FormatException.
                                if (campoAdicional.cac_tipocampo == (int)TipoCampoAdicional.Data)
                                {
                                    valor = DataHelpers.RetornaData(DateTime.Parse(campo.Value.ToString()));
                                }
                                else
                                {
                                    // Other types are stored as the value's ToString: a JSON true
                                    // becomes "True", a whole number becomes its digits, and a
                                    // nested object becomes its JSON text.
                                    valor = campo.Value.ToString();
                                }
                            }                            

                            // The upsert key is the pair (for_id, cac_id): an existing row has its
                            // value replaced, otherwise a new row is inserted.
                            FornecedorCampoAdicional fcdCampoAdicional = _fornecedorCampoAdicionalRepository.Buscar(cc => cc.for_id == idFornecedor && cc.cac_id == campoAdicional.cac_id);
                            if (fcdCampoAdicional != null)
                            {
                                fcdCampoAdicional.SetFac_valor(valor);
                                _fornecedorCampoAdicionalRepository.Editar(fcdCampoAdicional);
                            }
                            else
                            {
                                fcdCampoAdicional = new FornecedorCampoAdicional(idFornecedor, campoAdicional.cac_id, valor);
                                _fornecedorCampoAdicionalRepository.Inserir(fcdCampoAdicional);
                            }
                            // Commits after each field, so fields already processed stay saved if
                            // a later one throws.
                            _fornecedorCampoAdicionalRepository.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Builds and runs the company's supplier list query. Placeholder {0} is the company, {1}
        /// is the digit prefix taken from filtro and {2} is "%filtro%". Optional text for
        /// additional filters, the active flag, ordering and paging is appended in that order. The
        /// result is the repository's query over ListaFornecedorDTO.
        /// </summary>
        public IQueryable<ListaFornecedorDTO> Listar(int codigoEmpresa, string filtro = null, string filtroAdicional = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool gestorWeb = false, int? fornecedorAtivo = null)
        {
            RepositoryBase<ListaFornecedorDTO> _repositorio = new RepositoryBase<ListaFornecedorDTO>(new MelbeTroContext());
            List<Object> parametros = new List<Object>();

            parametros.Add(codigoEmpresa);

            // Only the principal phone, email and address are joined. The city is reached through
            // the CEP, so an address without a CEP comes back with null city and state. DISTINCT
            // removes rows that are fully identical.
            var sql = @"select distinct fornecedor.for_id, fornecedor.for_codigo, fornecedor.pes_id, pessoa.pes_nome, pessoa.pes_fisicajuridica, pessoafisica.pef_id, pessoafisica.pef_cpf, pessoafisica.pef_datanascimento,
                        pessoafisica.pef_rg, pessoajuridica.pej_id, pessoajuridica.pej_cnpj, pessoajuridica.pej_datafundacao, pessoajuridica.pej_nomefantasia, pessoajuridica.pej_inscricaoestadual,
                        PessoaTelefone.psc_numero, PessoaEmail.pem_email,
                        logradouro.log_logradouro, PessoaEndereco.pee_numero, bairro.bai_nome, cep.cep_cep, cidade.cid_descricao, estado.est_sigla, fornecedor.for_ativo
                        from fornecedor
                        inner join pessoa on(pessoa.pes_id = fornecedor.pes_id)
                        left join pessoafisica on(pessoafisica.pes_id = fornecedor.pes_id)
                        left join pessoajuridica on(pessoajuridica.pes_id = fornecedor.pes_id)
                        left join PessoaTelefone on(PessoaTelefone.pes_id = fornecedor.pes_id and PessoaTelefone.psc_principal = true)
                        left join PessoaEmail on(PessoaEmail.pes_id = fornecedor.pes_id and PessoaEmail.pem_emailprincipal = true)
                        left join PessoaEndereco on(PessoaEndereco.pes_id = fornecedor.pes_id and PessoaEndereco.pee_enderecoprincipal = true)
                        left join LogradouroCidade on(LogradouroCidade.lcd_id = PessoaEndereco.lcd_id)                        
                        left join Bairro on(Bairro.bai_id = LogradouroCidade.bai_id)
                        left join Cep on(Cep.cep_id = LogradouroCidade.cep_id)
                        left join Cidade on(cidade.cid_id = cep.cid_id)
                        left join Logradouro on(Logradouro.log_id = LogradouroCidade.log_id)
                        left join estado on(estado.est_id = cidade.est_id)
                        Where pessoa.emp_id = {0}";

            if (!string.IsNullOrEmpty(filtro))
            {
                // Both parameters are always added when filtro is given, so {1} and {2} keep their
                // positions. When TextoHelper.RetornaNumeros returns an empty string, {1} is ""
                // but no clause that uses it is appended.
                parametros.Add((!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                parametros.Add("%" + filtro + "%");

                // ilike is the PostgreSQL case-insensitive LIKE, so "%ana%" matches "Mariana" in
                // the name, the nickname or the trade name.
                sql += " and (pessoa.pes_nome ilike {2} or pessoafisica.pef_apelido ilike {2} or pessoajuridica.pej_nomefantasia ilike {2} ";

                // Document columns are prefix-matched only when the extracted digits are longer
                // than 6 characters. "123456" does not add these clauses, while "1234567" matches
                // CPF, CNPJ, state registration and RG values that start with 1234567.
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) && TextoHelper.RetornaNumeros(filtro).Length > 6)
                {
                    sql += " or pessoafisica.pef_cpf ilike {1} or pessoajuridica.pej_cnpj ilike {1} or pessoajuridica.pej_inscricaoestadual ilike {1} or pessoafisica.pef_rg ilike {1}";
                }

                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)))
                {
                    // The supplier code is inlined as a number parsed by Convert.ToInt64, so
                    // "0042" compares with 42. A digit string of more than 19 characters overflows
                    // Int64 and throws OverflowException.
                    sql += " or fornecedor.for_codigo = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString();
                }

                sql += ")";

            }

            // The text returned by FuncoesFiltrosAdicionaisAppService is appended as-is after the
            // WHERE clause built so far.
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService _filtroAppService = new FuncoesFiltrosAdicionaisAppService();

                sql += _filtroAppService.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            // A null or 2 adds no filter. 1 keeps only active suppliers, and any other value, such
            // as 0, keeps only inactive ones. The bool is written as True or False, which
            // PostgreSQL reads as boolean literals.
            if(fornecedorAtivo != null && fornecedorAtivo != 2)
            {
                var ativo = fornecedorAtivo == 1 ? true : false;
                sql += (" and fornecedor.for_ativo = " + ativo);
            }

            if (!string.IsNullOrEmpty(ordem))
            {
                // The first character of ordem is the direction and is dropped from the column
                // list: "-pes_nome" gives "ORDER BY pes_nome DESC". Anything other than '-' gives
                // ASC. The rest keeps only word characters, dots and commas. In
                // "+for_codigo,pes_nome" the direction attaches only to the last column.
                sql += " ORDER BY " + Regex.Replace(ordem.Substring(1, ordem.Length - 1), @"[^\w\.,]", "") + " " + (ordem[0] == '-' ? "DESC" : "ASC");

                // Paging is applied only when ordem is given, and pages start at 1. For pagina 3
                // and nroRegistros 20 the clause is OFFSET 40 ROWS FETCH NEXT 20 ROWS ONLY.
                if (pagina != null && nroRegistros != null)
                {
                    sql += " OFFSET " + (((pagina - 1) * nroRegistros)).ToString() + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }

            return _repositorio.ComandoSql(sql, parametros);
        }
        /// <summary>
        /// Turns a JSON filter definition into SQL conditions on suppliers' additional fields. With
        /// gestorWeb false, the JSON is an object whose property values each hold cac_id,
        /// cac_tipocampo, condicao and filtro. Every entry becomes one correlated subquery, and the
        /// subqueries are joined with "and". The first one has no leading "and", so the caller must
        /// supply the connector. With gestorWeb true, RetornaSql.RetornaSQLCampoPersonalizado
        /// builds the text from the custom-field values instead.
        /// </summary>
        public string retornaSQLCampoAdicionalFornecedor(string filtroAdicional,bool gestorWeb=false){
             if(!gestorWeb){

                 var concat = string.Empty;


                 dynamic FiltrosAdicionais = JsonConvert.DeserializeObject(filtroAdicional);
                 foreach (dynamic filtro in FiltrosAdicionais)
                {

                    // Iterating a JObject yields its properties, and First on a property is its
                    // value object, which holds the filter settings.
                    var campoAdicional = filtro.First;

                    String condicao = String.Empty;

                    switch ((TipoCampoAdicional)campoAdicional.cac_tipocampo)
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.Data:
                        case TipoCampoAdicional.Selecionar:
                            // Text, date and select values become SQL string literals, with every
                            // single quote doubled. An empty filter gives an empty condition.
                            var valor = String.IsNullOrEmpty((string)filtro.First.filtro) ? String.Empty : "'" + ((string)filtro.First.filtro).Replace("'", "''") + "'";
                            condicao = valor;
                            break;

                        case TipoCampoAdicional.ValorMonetario:
                        case TipoCampoAdicional.Numero:
                            // Numbers and money values are also quoted, and the database converts
                            // them when compared with the float cast below. An empty filter leaves
                            // the condition null.
                            var numerico = String.IsNullOrEmpty((string)filtro.First.filtro) ? null : "'" + ((string)filtro.First.filtro).Replace("'", "''") + "'";
                            condicao = numerico;
                            break;
                        case TipoCampoAdicional.Marcador:

                            // Checkbox filters are true only when the accent-free letters, in
                            // upper case, read SIM: "Sim" gives 'true' and "não" gives 'false'. An
                            // empty filter leaves the condition empty.
                            if (!String.IsNullOrEmpty((string)filtro.First.filtro))
                            {
                                if (TextoHelper.RetornaLetras(TextoHelper.RemoverAcentos((string)filtro.First.filtro)).ToUpper() == "SIM")
                                {
                                    condicao = "'true'";
                                }
                                else
                                {
                                    condicao = "'false'";
                                }
                            }
                            break;
                    }

                    String operador = String.Empty;

                    switch ((CondicaoFiltroCampoAdicional)filtro.First.condicao)
                    {
                        // Equality with an empty filter becomes "is null", so it matches suppliers
                        // whose stored value is null.
                        case CondicaoFiltroCampoAdicional.Igual:
                            if (String.IsNullOrEmpty((string)filtro.First.filtro))
                            {
                                operador = "is null";
                            }
                            else
                            {
                                operador = " = ";
                            }
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQue:
                            operador = " > ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQue:
                            operador = " < ";
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                            operador = " >= ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                            operador = " <= ";
                            break;
                        case CondicaoFiltroCampoAdicional.DiferenteDe:
                            operador = " <> ";
                            break;
                        // The quoted literal from above is stripped of quotes and re-wrapped with
                        // wildcards: filtro "ab" gives 'ab%' here, '%ab' for TerminaCom and '%ab%'
                        // for ContemEmAlgumaParte.
                        case CondicaoFiltroCampoAdicional.IniciaCom:
                            operador = " ilike ";
                            condicao = "'" + condicao.Replace("'", "") + "%'";
                            break;
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            operador = " ilike ";
                            condicao = "'%" + condicao.Replace("'", "") + "'";
                            break;
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            operador = " ilike ";
                            condicao = "'%" + condicao.Replace("'", "") + "%'";
                            break;
                    }

                    String campoFiltroAdicional = " and campoadicional.cac_id = {0}  and fornecedorcampoadicional.fca_valor {1} {2} {3} ";

                    // For a text field with cac_id 5, operator " = " and condition 'azul', this
                    // gives " and campoadicional.cac_id = 5  and
                    // fornecedorcampoadicional.fca_valor  =  'azul'  ".
                    campoFiltroAdicional = String.Format(campoFiltroAdicional, (long)filtro.First.cac_id, operador, condicao, operador == "is null" ? "" : "");

                    // Date fields replace the template: both sides are cast to date and formatted
                    // as YYYY-MM-DD, so the comparison works on ISO text, which sorts in date
                    // order.
                    if ((TipoCampoAdicional)campoAdicional.cac_tipocampo == TipoCampoAdicional.Data)
                    {
                        campoFiltroAdicional = " and campoadicional.cac_id = {0} and to_char(cast(fornecedorcampoadicional.fca_valor as date), 'YYYY-MM-DD') {1} to_char(cast({2} as date), 'YYYY-MM-DD') ";

                        campoFiltroAdicional = String.Format(campoFiltroAdicional, (long)filtro.First.cac_id, operador, condicao);
                    }

                    // Number and money fields cast the stored text to float, so ordering operators
                    // compare numerically and not as text.
                    if ((TipoCampoAdicional)campoAdicional.cac_tipocampo == TipoCampoAdicional.ValorMonetario ||
                        (TipoCampoAdicional)campoAdicional.cac_tipocampo == TipoCampoAdicional.Numero)
                    {
                        campoFiltroAdicional = " and campoadicional.cac_id = {0}  and cast(fornecedorcampoadicional.fca_valor as float) {1} {2} ";

                        campoFiltroAdicional = String.Format(campoFiltroAdicional, (long)filtro.First.cac_id, operador, condicao);
                    }

                    // Each subquery returns the supplier's own for_id when a matching field row
                    // exists and null otherwise, which makes the equality false. Filters after the
                    // first are prefixed with "and", so all of them must hold.
                    concat += string.Format(@" {0} fornecedor.for_id = (select 
                                                             (select fornecedorcampoadicional.for_id
                                                                from campoadicional 
                                                                left join fornecedorcampoadicional on (fornecedorcampoadicional.cac_id = campoadicional.cac_id)
                                                                where fornecedorcampoadicional.for_id = fornecedor.for_id 
                                                                {1}
                                                              )
                                                            )", string.IsNullOrEmpty(concat)?"":"and", campoFiltroAdicional);

                }
                 return concat;
             }
             else{
                 return RetornaSql.RetornaSQLCampoPersonalizado(filtroAdicional,"fornecedorcampopersonalizado.fcp_valor","fornecedor.for_id");
             }
        }
        /// <summary>
        /// Loads a supplier form by document number within a company. Exactly 11 characters takes
        /// the CPF branch; any other length takes the CNPJ branch. A punctuated CPF of 14
        /// characters therefore goes to the CNPJ branch. The person's contacts and addresses are
        /// filled only when a matching person was found; otherwise an empty DTO comes back.
        /// </summary>
        public FornecedorDTO ListaFornecedor(int codigoEmpresa, string cpfCnpj)
        {
            FornecedorRepository _fornecedorRepository = new FornecedorRepository(new MelbeTroContext());
            FornecedorDTO fornecedorDTO = new FornecedorDTO();
            long codigoPessoa = 0;
            if (cpfCnpj.Length == 11)
            {
                CPF pessoaFisica_CPF = new CPF(cpfCnpj);

                EstadoRepository _estadoRepository = new EstadoRepository(new MelbeTroContext());

                List<Object> parametrosPessoaFisica = new List<Object>();
                parametrosPessoaFisica.Add(codigoEmpresa);
                parametrosPessoaFisica.Add(cpfCnpj);

                // The document is compared exactly as given. When several records share the CPF,
                // the most recently changed one comes first and is the one used.
                IEnumerable<PessoaFisicaDTO> listaPessoaFisica = new RepositoryBase<PessoaFisicaDTO>(new MelbeTroContext()).ComandoSql("select pessoafisica.*, pessoa.* from pessoafisica inner join pessoa on (pessoa.pes_id = pessoafisica.pes_id) where pessoa.emp_id = {0} and pessoafisica.pef_cpf = {1} order by pessoafisica.pef_dataalteracao desc", parametrosPessoaFisica);


                if (listaPessoaFisica.Count() > 0)
                {
                    PessoaFisicaDTO pessoaFisica = listaPessoaFisica.First();

                    codigoPessoa = pessoaFisica.pes_id;

                    fornecedorDTO.pef_sexo = pessoaFisica.pef_sexo;
                    fornecedorDTO.pef_rguf = pessoaFisica.pef_rguf;
                    fornecedorDTO.pef_rgorgaoexpedidor = pessoaFisica.pef_rgorgaoexpedidor;
                    fornecedorDTO.pef_rgdataexpedicao = pessoaFisica.pef_rgdataexpedicao;
                    fornecedorDTO.pef_rg = pessoaFisica.pef_rg;
                    fornecedorDTO.pef_nomepai = pessoaFisica.pef_nomepai;
                    fornecedorDTO.pef_nomemae = pessoaFisica.pef_nomemae;
                    fornecedorDTO.pef_id = pessoaFisica.pef_id;
                    fornecedorDTO.pef_dataalteracao = pessoaFisica.pef_dataalteracao;
                    fornecedorDTO.pef_codigocidadenascimento = pessoaFisica.pef_codigocidadenascimento;
                    fornecedorDTO.pef_apelido = pessoaFisica.pef_apelido;
                    // The CPF is returned from the value object built from the input, not from the
                    // stored row.
                    fornecedorDTO.pef_cpf = pessoaFisica_CPF.Numero;
                    fornecedorDTO.pef_datanascimento = pessoaFisica.pef_datanascimento;
                    fornecedorDTO.pef_produtorrural = pessoaFisica.pef_produtorrural;
                    fornecedorDTO.pes_id = pessoaFisica.pes_id;

                    // The state id is looked up from the RG's UF abbreviation; it stays unset when
                    // no state has that abbreviation.
                    Estado estado = _estadoRepository.Buscar(es => es.est_sigla == pessoaFisica.pef_rguf);
                    if (estado != null)
                    {
                        fornecedorDTO.est_id = estado.est_id;
                    }

                    // Supplier fields, and the company id, are copied only when this person
                    // already has a Fornecedor row. A person who is not yet a supplier still
                    // returns personal data.
                    Fornecedor fornecedor = _fornecedorRepository.Buscar(f => f.pes_id == pessoaFisica.pes_id);

                    if (fornecedor != null)
                    {

                        fornecedorDTO.emp_id = pessoaFisica.emp_id;
                        fornecedorDTO.for_id = fornecedor.for_id;
                        fornecedorDTO.cbo_id = fornecedor.cbo_id;
                        fornecedorDTO.for_ativo = fornecedor.for_ativo;
                        fornecedorDTO.for_codigo = fornecedor.for_codigo;
                        fornecedorDTO.for_dataalteracao = fornecedor.for_dataalteracao;
                        fornecedorDTO.for_prazomedioentrega = fornecedor.for_prazomedioentrega;
                        fornecedorDTO.for_datainclusao = fornecedor.for_datainclusao;
                        fornecedorDTO.for_numerocontacorrente = fornecedor.for_numerocontacorrente;
                        fornecedorDTO.for_codigobancoagencia = fornecedor.for_codigobancoagencia;
                        fornecedorDTO.for_valorfretegratis = fornecedor.for_valorfretegratis;
                        fornecedorDTO.for_regimetributariofiscal = fornecedor.for_regimetributariofiscal;
                        fornecedorDTO.for_observacao = fornecedor.for_observacao;
                        fornecedorDTO.for_regimetributariocontabil = fornecedor.for_regimetributariocontabil;
                        fornecedorDTO.for_valorminimocompra = fornecedor.for_valorminimocompra;
                    }

                    // Occupations and nationalities are keyed by pef_id. Each row's description is
                    // fetched by its own id lookup, one query per row.
                    PessoaOcupacaoRepository pessoaOcupacaoRepository = new PessoaOcupacaoRepository(new MelbeTroContext());

                    var ocupacoes = pessoaOcupacaoRepository.Consultar(o => o.pef_id == pessoaFisica.pef_id);

                    CboRepository cboRepository = new CboRepository(new MelbeTroContext());

                    PaisRepository paisRepository;

                    foreach (var ocupacao in ocupacoes)
                    {
                        PessoaOcupacaoDTO pessoaOcupacaoDTO = new PessoaOcupacaoDTO();
                        pessoaOcupacaoDTO.pef_id = ocupacao.pef_id;
                        pessoaOcupacaoDTO.poc_id = ocupacao.poc_id;
                        pessoaOcupacaoDTO.poc_principal = ocupacao.poc_principal;
                        pessoaOcupacaoDTO.cbo_id = ocupacao.cbo_id;

                        Cbo cbo = cboRepository.BuscarPorId(ocupacao.cbo_id);
                        pessoaOcupacaoDTO.cbo_descricao = cbo.cbo_descricao;

                        fornecedorDTO.Ocupacoes.Add(pessoaOcupacaoDTO);
                    }

                    PessoaNacionalidadeRepository pessoaNacionalidadeRepository = new PessoaNacionalidadeRepository(new MelbeTroContext());

                    var nacionalidades = pessoaNacionalidadeRepository.Consultar(n => n.pef_id == pessoaFisica.pef_id);

                    paisRepository = new PaisRepository(new MelbeTroContext());

                    foreach (var nacionalidade in nacionalidades)
                    {
                        PessoaNacionalidadeDTO pessoaNacionalidadeDTO = new PessoaNacionalidadeDTO();
                        pessoaNacionalidadeDTO.pef_id = nacionalidade.pef_id;
                        pessoaNacionalidadeDTO.pen_dataentradapais = nacionalidade.pen_dataentradapais;
                        pessoaNacionalidadeDTO.pen_id = nacionalidade.pen_id;
                        pessoaNacionalidadeDTO.pen_naturalizadobrasil = nacionalidade.pen_naturalizadobrasil;
                        pessoaNacionalidadeDTO.pen_observacao = nacionalidade.pen_observacao;
                        pessoaNacionalidadeDTO.pse_id = nacionalidade.pse_id;

                        Pais pais = paisRepository.BuscarPorId(nacionalidade.pse_id);
                        pessoaNacionalidadeDTO.pse_nome = pais.pse_nome;

                        fornecedorDTO.Nacionalidades.Add(pessoaNacionalidadeDTO);
                    }
                }
            }
            else
            {
                CNPJ pessoaJuridica_CNPJ = new CNPJ(cpfCnpj);

                List<Object> parametrosPessoaJuridica = new List<Object>();
                parametrosPessoaJuridica.Add(codigoEmpresa);
                parametrosPessoaJuridica.Add(cpfCnpj);

                // When several companies have the same CNPJ, the one with the highest pej_id is
                // used.
                IEnumerable<PessoaJuridicaDTO> listaPessoaJuridica = new RepositoryBase<PessoaJuridicaDTO>(new MelbeTroContext()).ComandoSql("select pessoajuridica.*, pessoa.* from pessoajuridica inner join pessoa on (pessoa.pes_id = pessoajuridica.pes_id) where pessoa.emp_id = {0} and pessoajuridica.pej_cnpj = {1} order by pessoajuridica.pej_id desc", parametrosPessoaJuridica);

                if (listaPessoaJuridica.Count() > 0)
                {
                    PessoaJuridicaDTO pessoaJuridica = listaPessoaJuridica.First();

                    codigoPessoa = pessoaJuridica.pes_id;

                    fornecedorDTO.pej_baixadoreceita = pessoaJuridica.pej_baixadoreceita;
                    fornecedorDTO.pej_databaixasefaz = pessoaJuridica.pej_databaixasefaz;
                    fornecedorDTO.pej_datafundacao = pessoaJuridica.pej_datafundacao;
                    fornecedorDTO.pej_emailpessoacontato = pessoaJuridica.pej_emailpessoacontato;
                    fornecedorDTO.pej_id = pessoaJuridica.pej_id;
                    fornecedorDTO.pej_inscricaoestadual = pessoaJuridica.pej_inscricaoestadual;
                    fornecedorDTO.pej_inscricaomunicipal = pessoaJuridica.pej_inscricaomunicipal;
                    fornecedorDTO.pej_nomefantasia = pessoaJuridica.pej_nomefantasia;
                    fornecedorDTO.pej_pessoacontato = pessoaJuridica.pej_pessoacontato;
                    fornecedorDTO.pej_cnpj = pessoaJuridica_CNPJ.Numero;

                    // Supplier fields are added only when the person's emp_id equals the requested
                    // company.
                    if (pessoaJuridica.emp_id == codigoEmpresa)
                    {
                        Fornecedor fornecedor = _fornecedorRepository.Buscar(f => f.pes_id == codigoPessoa);

                        if (fornecedor != null)
                        {
                            fornecedorDTO.emp_id = pessoaJuridica.emp_id;
                            fornecedorDTO.for_id = fornecedor.for_id;
                            fornecedorDTO.pes_id = fornecedor.pes_id;
                            fornecedorDTO.cbo_id = fornecedor.cbo_id;
                            fornecedorDTO.for_ativo = fornecedor.for_ativo;
                            fornecedorDTO.for_codigo = fornecedor.for_codigo;
                            fornecedorDTO.for_dataalteracao = fornecedor.for_dataalteracao;
                            fornecedorDTO.for_prazomedioentrega = fornecedor.for_prazomedioentrega;
                            fornecedorDTO.for_datainclusao = fornecedor.for_datainclusao;
                            fornecedorDTO.for_numerocontacorrente = fornecedor.for_numerocontacorrente;
                            fornecedorDTO.for_codigobancoagencia = fornecedor.for_codigobancoagencia;
                            fornecedorDTO.for_valorfretegratis = fornecedor.for_valorfretegratis;
                            fornecedorDTO.for_regimetributariofiscal = fornecedor.for_regimetributariofiscal;
                            fornecedorDTO.for_observacao = fornecedor.for_observacao;
                            fornecedorDTO.for_regimetributariocontabil = fornecedor.for_regimetributariocontabil;
                            fornecedorDTO.for_valorminimocompra = fornecedor.for_valorminimocompra;
                        }
                    }
                }
            }
            // codigoPessoa is above 0 only when one of the branches found a person, so this whole
            // block is skipped for an unknown document.
            if (codigoPessoa > 0)
            {
                Pessoa pessoa = new PessoaRepository(new MelbeTroContext()).Buscar(pes => pes.pes_id == codigoPessoa);

                fornecedorDTO.pes_id = pessoa.pes_id;
                fornecedorDTO.pes_nome = pessoa.pes_nome;
                fornecedorDTO.pes_ativa = pessoa.pes_ativo;
                fornecedorDTO.pes_dataalteracao = pessoa.pes_dataalteracao;
                fornecedorDTO.pes_datainclusao = pessoa.pes_datainclusao;
                fornecedorDTO.pes_fisicajuridica = pessoa.pes_fisicajuridica;

                PessoaTelefoneRepository pessoaTelefoneRepository = new PessoaTelefoneRepository(new MelbeTroContext());

                var telefones = pessoaTelefoneRepository.Consultar(t => t.pes_id == codigoPessoa);

                TipoTelefoneRepository tipoTelefoneRepository = new TipoTelefoneRepository(new MelbeTroContext());

                foreach (var telefone in telefones)
                {
                    PessoaTelefoneDTO pessoaTelefoneDTO = new PessoaTelefoneDTO();
                    pessoaTelefoneDTO.psc_ativo = telefone.psc_ativo;
                    pessoaTelefoneDTO.psc_id = telefone.psc_id;
                    pessoaTelefoneDTO.psc_numero = telefone.psc_numero;
                    pessoaTelefoneDTO.psc_observacao = telefone.psc_observacao;
                    pessoaTelefoneDTO.psc_principal = telefone.psc_principal;
                    pessoaTelefoneDTO.psc_ramal = telefone.psc_ramal;
                    pessoaTelefoneDTO.tpt_id = telefone.tpt_id;

                    // The phone type is fetched per phone for its description, icon and color.
                    TipoTelefone tipoTelefone = tipoTelefoneRepository.BuscarPorId(telefone.tpt_id);
                    pessoaTelefoneDTO.tpt_descricao = tipoTelefone.tpt_descricao;
                    pessoaTelefoneDTO.tpt_icone = tipoTelefone.tpt_icone;
                    pessoaTelefoneDTO.tpt_iconecor = tipoTelefone.tpt_iconecor;

                    fornecedorDTO.Telefones.Add(pessoaTelefoneDTO);
                }

                PessoaEmailRepository pessoaEmailRepository = new PessoaEmailRepository(new MelbeTroContext());

                var emails = pessoaEmailRepository.Consultar(e => e.pes_id == codigoPessoa);

                foreach (var email in emails)
                {
                    PessoaEmailDTO pessoaEmailDTO = new PessoaEmailDTO();
                    pessoaEmailDTO.pem_ativo = email.pem_ativo;
                    // The email is a value object; its Endereco text goes to the DTO, and
                    // pem_enviarcobranca fills pem_enviarcartacobranca.
                    pessoaEmailDTO.pem_email = email.pem_email.Endereco;
                    pessoaEmailDTO.pem_emailprincipal = email.pem_emailprincipal;
                    pessoaEmailDTO.pem_enviarboleto = email.pem_enviarboleto;
                    pessoaEmailDTO.pem_enviarcartacobranca = email.pem_enviarcobranca;
                    pessoaEmailDTO.pem_enviarnfe = email.pem_enviarnfe;
                    pessoaEmailDTO.pem_enviarpromocao = email.pem_enviarpromocao;
                    pessoaEmailDTO.pem_enviarvencparcela = email.pem_enviarvencparcela;
                    pessoaEmailDTO.pem_id = email.pem_id;

                    fornecedorDTO.Emails.Add(pessoaEmailDTO);
                }


                PessoaEnderecoRepository pessoaEnderecoRepository = new PessoaEnderecoRepository(new MelbeTroContext());

                var enderecos = pessoaEnderecoRepository.Consultar(n => n.pes_id == codigoPessoa);

                TipoEnderecoRepository tipoEnderecoRepository = new TipoEnderecoRepository(new MelbeTroContext());

                LogradouroCidadeRepository logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());

                LogradouroRepository logradouroRepository = new LogradouroRepository(new MelbeTroContext());

                CepRepository cepRepository = new CepRepository(new MelbeTroContext());

                BairroRepository bairroRepository = new BairroRepository(new MelbeTroContext());

                CidadeRepository cidadeRepository = new CidadeRepository(new MelbeTroContext());

                EstadoRepository estadoRepository = new EstadoRepository(new MelbeTroContext());

                PaisRepository paisRepository = new PaisRepository(new MelbeTroContext());

                PessoaFisicaInscEstadualRepository pessoaFisicaInscEstadualRepository = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

                // For each address, the city, state and country are resolved through the CEP when
                // the street link has one, otherwise through the link's own cid_id. When it has
                // neither, those fields stay empty.
                foreach (var endereco in enderecos)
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

                    TipoEndereco tipoEndereco = tipoEnderecoRepository.BuscarPorId(endereco.tpe_id);
                    pessoaEnderecoDTO.tpe_descricao = tipoEndereco.tpe_descricao;
                    pessoaEnderecoDTO.tpe_icone = tipoEndereco.tpe_icone;
                    pessoaEnderecoDTO.tpe_iconecor = tipoEndereco.tpe_iconecor;

                    LogradouroCidade logradouroCidade = logradouroCidadeRepository.BuscarPorId(endereco.lcd_id);

                    Logradouro logradouro = logradouroRepository.BuscarPorId(logradouroCidade.log_id);
                    pessoaEnderecoDTO.log_logradouro = logradouro.log_logradouro;

                    pessoaEnderecoDTO.bai_id = logradouroCidade.bai_id;

                    if (logradouroCidade.cep_id != null)
                    {
                        Cep cep = cepRepository.BuscarPorId(logradouroCidade.cep_id.Value);
                        pessoaEnderecoDTO.cep_cep = cep.cep_cep.CodigoCep;
                        pessoaEnderecoDTO.cep = cep.cep_cep.CodigoCep;

                        pessoaEnderecoDTO.cid_id = cep.cid_id;

                        Cidade cidade = cidadeRepository.BuscarPorId(cep.cid_id);
                        pessoaEnderecoDTO.cid_nome = cidade.cid_descricao;

                        Estado estado = estadoRepository.BuscarPorId(cidade.est_id);
                        pessoaEnderecoDTO.est_sigla = estado.est_sigla;
                        pessoaEnderecoDTO.est_nome = estado.est_descricao;

                        Pais pais = paisRepository.BuscarPorId(estado.pse_id);
                        pessoaEnderecoDTO.pse_id = estado.pse_id;
                        pessoaEnderecoDTO.pse_nome = pais.pse_nome;
                        pessoaEnderecoDTO.pse_codigobacen = pais.pse_codigobacen;
                    }
                    else if (logradouroCidade.cid_id != null)
                    {
                        pessoaEnderecoDTO.cid_id = logradouroCidade.cid_id;

                        Cidade cidade = cidadeRepository.BuscarPorId(pessoaEnderecoDTO.cid_id.Value);
                        pessoaEnderecoDTO.cid_nome = cidade.cid_descricao;

                        Estado estado = estadoRepository.BuscarPorId(cidade.est_id);
                        pessoaEnderecoDTO.est_sigla = estado.est_sigla;
                        pessoaEnderecoDTO.est_nome = estado.est_descricao;

                        Pais pais = paisRepository.BuscarPorId(estado.pse_id);
                        pessoaEnderecoDTO.pse_id = estado.pse_id;
                        pessoaEnderecoDTO.pse_nome = pais.pse_nome;
                        pessoaEnderecoDTO.pse_codigobacen = pais.pse_codigobacen;
                    }

                    // A state registration tied to the address is added when one exists.
                    PessoaFisicaInscEstadual pessoaFisicaInscEstadual = pessoaFisicaInscEstadualRepository.Buscar(ie => ie.pee_id == endereco.pee_id);

                    if (pessoaFisicaInscEstadual != null)
                    {
                        pessoaEnderecoDTO.pie_inscricaoestadual = pessoaFisicaInscEstadual.pie_inscricaoestadual.NumeroInscricaoEstadual;
                        pessoaEnderecoDTO.pie_ativa = pessoaFisicaInscEstadual.pie_ativo;
                    }

                    if (logradouroCidade.bai_id != null)
                    {
                        // The neighborhood id is narrowed to int for the lookup.
                        Bairro bairro = bairroRepository.BuscarPorId((int)logradouroCidade.bai_id.Value);
                        pessoaEnderecoDTO.bai_nome = bairro.bai_nome;
                    }

                    fornecedorDTO.Enderecos.Add(pessoaEnderecoDTO);
                }

                PessoaOutroContatoRepository pessoaOutroContatoRepository = new PessoaOutroContatoRepository(new MelbeTroContext());

                var outroContatos = pessoaOutroContatoRepository.Consultar(o => o.pes_id == codigoPessoa);

                TipoOutroContatoRepository tipoOutroContatoRepository = new TipoOutroContatoRepository(new MelbeTroContext());

                foreach (var outroContato in outroContatos)
                {
                    PessoaOutroContatoDTO pessoaOutroContatoDTO = new PessoaOutroContatoDTO();
                    pessoaOutroContatoDTO.out_ativo = outroContato.out_ativo;
                    pessoaOutroContatoDTO.out_descricao = outroContato.out_descricao;
                    pessoaOutroContatoDTO.out_id = outroContato.out_id;
                    pessoaOutroContatoDTO.toc_id = outroContato.toc_id;

                    TipoOutroContato tipoOutroContato = tipoOutroContatoRepository.BuscarPorId(outroContato.toc_id);
                    pessoaOutroContatoDTO.toc_descricao = tipoOutroContato.toc_descricao;
                    pessoaOutroContatoDTO.toc_icone = tipoOutroContato.toc_icone;
                    pessoaOutroContatoDTO.toc_iconecor = tipoOutroContato.toc_iconecor;

                    fornecedorDTO.outrosContatos.Add(pessoaOutroContatoDTO);
                }
            }
            return fornecedorDTO;

        }

        /// <summary>
        /// Deletes the Fornecedor row found by id and commits. The person and its contacts are left
        /// as they are.
        /// </summary>
        public void Excluir(long codigoFornecedor)
        {
            FornecedorRepository _fornecedorRepository = new FornecedorRepository(new MelbeTroContext());

            Fornecedor fornecedor = _fornecedorRepository.BuscarPorId(codigoFornecedor);

            _fornecedorRepository.Deletar(fornecedor);

            _fornecedorRepository.Commit();
        }

        /// <summary>
        /// Loads a supplier by id for the given company. A supplier whose person belongs to another
        /// company is treated as not found, and an empty DTO is returned. Fewer supplier fields are
        /// copied than in ListaFornecedor: bank, freight, minimum purchase, accounting regime and
        /// occupation are not filled.
        /// </summary>
        public FornecedorDTO ListaFornecedorCodigo(int codigoEmpresa, long codigoFornecedor)
        {
            FornecedorRepository _fornecedorRepository = new FornecedorRepository(new MelbeTroContext());

            FornecedorDTO fornecedorDTO = new FornecedorDTO();

            Fornecedor fornecedor = _fornecedorRepository.Buscar(f => f.for_id == codigoFornecedor);

            // The company check runs before any data is read, so another company's supplier id
            // gives the same empty result as a missing one.
            if (fornecedor != null && new PessoaRepository(new MelbeTroContext()).Buscar(pes => pes.pes_id == fornecedor.pes_id && pes.emp_id == codigoEmpresa) == null)
            {
                fornecedor = null;
            }

            if (fornecedor != null)
            {
                fornecedorDTO.for_ativo = fornecedor.for_ativo;
                fornecedorDTO.for_codigo = fornecedor.for_codigo;
                fornecedorDTO.for_dataalteracao = fornecedor.for_dataalteracao;
                fornecedorDTO.for_datainclusao = fornecedor.for_datainclusao;
                fornecedorDTO.for_id = fornecedor.for_id;
                fornecedorDTO.for_observacao = fornecedor.for_observacao;
                fornecedorDTO.for_regimetributariofiscal = fornecedor.for_regimetributariofiscal;

                Pessoa pessoa = new PessoaRepository(new MelbeTroContext()).Buscar(pes => pes.pes_id == fornecedor.pes_id);

                fornecedorDTO.emp_id = pessoa.emp_id;
                fornecedorDTO.pes_id = pessoa.pes_id;
                fornecedorDTO.pes_nome = pessoa.pes_nome;
                fornecedorDTO.pes_ativa = pessoa.pes_ativo;
                fornecedorDTO.pes_dataalteracao = pessoa.pes_dataalteracao;
                fornecedorDTO.pes_datainclusao = pessoa.pes_datainclusao;
                fornecedorDTO.pes_fisicajuridica = pessoa.pes_fisicajuridica;
                fornecedorDTO.pes_idestrangeiro = pessoa.pes_idestrangeiro;

                PessoaJuridica pessoaJuridica = new PessoaJuridicaRepository(new MelbeTroContext()).Buscar(pju => pju.pes_id == fornecedor.pes_id);

                if (pessoaJuridica != null)
                {
                    // CNPJ and CPF are value objects; only their Numero text is returned.
                    fornecedorDTO.pej_cnpj = pessoaJuridica.pej_cnpj.Numero;
                }

                PessoaFisica pessoaFisica = new PessoaFisicaRepository(new MelbeTroContext()).Buscar(pfi => pfi.pes_id == fornecedor.pes_id);

                if (pessoaFisica != null)
                {
                    fornecedorDTO.pef_cpf = pessoaFisica.pef_cpf.Numero;
                }

                PessoaTelefoneRepository pessoaTelefoneRepository = new PessoaTelefoneRepository(new MelbeTroContext());

                var telefones = pessoaTelefoneRepository.Consultar(t => t.pes_id == fornecedor.pes_id);

                TipoTelefoneRepository tipoTelefoneRepository = new TipoTelefoneRepository(new MelbeTroContext());

                foreach (var telefone in telefones)
                {
                    PessoaTelefoneDTO pessoaTelefoneDTO = new PessoaTelefoneDTO();
                    pessoaTelefoneDTO.psc_ativo = telefone.psc_ativo;
                    pessoaTelefoneDTO.psc_id = telefone.psc_id;
                    pessoaTelefoneDTO.psc_numero = telefone.psc_numero;
                    pessoaTelefoneDTO.psc_observacao = telefone.psc_observacao;
                    pessoaTelefoneDTO.psc_principal = telefone.psc_principal;
                    pessoaTelefoneDTO.psc_ramal = telefone.psc_ramal;
                    pessoaTelefoneDTO.tpt_id = telefone.tpt_id;

                    TipoTelefone tipoTelefone = tipoTelefoneRepository.BuscarPorId(telefone.tpt_id);
                    pessoaTelefoneDTO.tpt_descricao = tipoTelefone.tpt_descricao;
                    pessoaTelefoneDTO.tpt_icone = tipoTelefone.tpt_icone;
                    pessoaTelefoneDTO.tpt_iconecor = tipoTelefone.tpt_iconecor;

                    fornecedorDTO.Telefones.Add(pessoaTelefoneDTO);
                }

                PessoaEmailRepository pessoaEmailRepository = new PessoaEmailRepository(new MelbeTroContext());

                var emails = pessoaEmailRepository.Consultar(e => e.pes_id == fornecedor.pes_id);

                foreach (var email in emails)
                {
                    PessoaEmailDTO pessoaEmailDTO = new PessoaEmailDTO();
                    pessoaEmailDTO.pem_ativo = email.pem_ativo;
                    pessoaEmailDTO.pem_email = email.pem_email.Endereco;
                    pessoaEmailDTO.pem_emailprincipal = email.pem_emailprincipal;
                    pessoaEmailDTO.pem_enviarboleto = email.pem_enviarboleto;
                    pessoaEmailDTO.pem_enviarcartacobranca = email.pem_enviarcobranca;
                    pessoaEmailDTO.pem_enviarnfe = email.pem_enviarnfe;
                    pessoaEmailDTO.pem_enviarpromocao = email.pem_enviarpromocao;
                    pessoaEmailDTO.pem_enviarvencparcela = email.pem_enviarvencparcela;
                    pessoaEmailDTO.pem_id = email.pem_id;

                    fornecedorDTO.Emails.Add(pessoaEmailDTO);
                }


                PessoaEnderecoRepository pessoaEnderecoRepository = new PessoaEnderecoRepository(new MelbeTroContext());

                var enderecos = pessoaEnderecoRepository.Consultar(n => n.pes_id == fornecedor.pes_id);

                TipoEnderecoRepository tipoEnderecoRepository = new TipoEnderecoRepository(new MelbeTroContext());

                LogradouroCidadeRepository logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());

                LogradouroRepository logradouroRepository = new LogradouroRepository(new MelbeTroContext());

                CepRepository cepRepository = new CepRepository(new MelbeTroContext());

                BairroRepository bairroRepository = new BairroRepository(new MelbeTroContext());

                CidadeRepository cidadeRepository = new CidadeRepository(new MelbeTroContext());

                EstadoRepository estadoRepository = new EstadoRepository(new MelbeTroContext());

                PaisRepository paisRepository = new PaisRepository(new MelbeTroContext());

                PessoaFisicaInscEstadualRepository pessoaFisicaInscEstadualRepository = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

                foreach (var endereco in enderecos)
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

                    TipoEndereco tipoEndereco = tipoEnderecoRepository.BuscarPorId(endereco.tpe_id);
                    pessoaEnderecoDTO.tpe_descricao = tipoEndereco.tpe_descricao;
                    pessoaEnderecoDTO.tpe_icone = tipoEndereco.tpe_icone;
                    pessoaEnderecoDTO.tpe_iconecor = tipoEndereco.tpe_iconecor;

                    LogradouroCidade logradouroCidade = logradouroCidadeRepository.BuscarPorId(endereco.lcd_id);

                    Logradouro logradouro = logradouroRepository.BuscarPorId(logradouroCidade.log_id);
                    pessoaEnderecoDTO.log_logradouro = logradouro.log_logradouro;

                    // estado is declared outside the branches because the country lookup after
                    // them uses whichever state was found.
                    Estado estado;

                    if (logradouroCidade.cep_id != null)
                    {
                        Cep cep = cepRepository.BuscarPorId(logradouroCidade.cep_id.Value);
                        pessoaEnderecoDTO.cep_cep = cep.cep_cep.CodigoCep;
                        pessoaEnderecoDTO.cep = cep.cep_cep.CodigoCep;
                        // Here bai_id is set only in the CEP branch, while ListaFornecedor sets it
                        // for every address.
                        pessoaEnderecoDTO.bai_id = logradouroCidade.bai_id;
                        pessoaEnderecoDTO.cid_id = cep.cid_id;

                        Cidade cidade = cidadeRepository.BuscarPorId(cep.cid_id);
                        pessoaEnderecoDTO.cid_nome = cidade.cid_descricao;

                        estado = estadoRepository.BuscarPorId(cidade.est_id);
                        pessoaEnderecoDTO.est_sigla = estado.est_sigla;
                        pessoaEnderecoDTO.est_nome = estado.est_descricao;
                    }
                    else
                    {
                        // This branch reads cid_id.Value, so an address whose street link has
                        // neither a CEP nor a city throws InvalidOperationException here. In
                        // ListaFornecedor such an address only leaves the city fields empty.
                        pessoaEnderecoDTO.cid_id = logradouroCidade.cid_id;

                        Cidade cidade = cidadeRepository.BuscarPorId(logradouroCidade.cid_id.Value);
                        pessoaEnderecoDTO.cid_nome = cidade.cid_descricao;

                        estado = estadoRepository.BuscarPorId(cidade.est_id);
                        pessoaEnderecoDTO.est_sigla = estado.est_sigla;
                        pessoaEnderecoDTO.est_nome = estado.est_descricao;
                    }

                    Pais pais = paisRepository.BuscarPorId(estado.pse_id);
                    pessoaEnderecoDTO.pse_id = estado.pse_id;
                    pessoaEnderecoDTO.pse_nome = pais.pse_nome;
                    pessoaEnderecoDTO.pse_codigobacen = pais.pse_codigobacen;

                    PessoaFisicaInscEstadual pessoaFisicaInscEstadual = pessoaFisicaInscEstadualRepository.Buscar(ie => ie.pee_id == endereco.pee_id);

                    if (pessoaFisicaInscEstadual != null)
                    {
                        pessoaEnderecoDTO.pie_inscricaoestadual = pessoaFisicaInscEstadual.pie_inscricaoestadual.NumeroInscricaoEstadual;
                        pessoaEnderecoDTO.pie_ativa = pessoaFisicaInscEstadual.pie_ativo;
                    }

                    if (logradouroCidade.bai_id != null)
                    {
                        Bairro bairro = bairroRepository.BuscarPorId((int)logradouroCidade.bai_id.Value);
                        pessoaEnderecoDTO.bai_nome = bairro.bai_nome;
                    }

                    fornecedorDTO.Enderecos.Add(pessoaEnderecoDTO);
                }

                PessoaOutroContatoRepository pessoaOutroContatoRepository = new PessoaOutroContatoRepository(new MelbeTroContext());

                var outroContatos = pessoaOutroContatoRepository.Consultar(o => o.pes_id == fornecedor.pes_id);

                TipoOutroContatoRepository tipoOutroContatoRepository = new TipoOutroContatoRepository(new MelbeTroContext());

                foreach (var outroContato in outroContatos)
                {
                    PessoaOutroContatoDTO pessoaOutroContatoDTO = new PessoaOutroContatoDTO();
                    pessoaOutroContatoDTO.out_ativo = outroContato.out_ativo;
                    pessoaOutroContatoDTO.out_descricao = outroContato.out_descricao;
                    pessoaOutroContatoDTO.out_id = outroContato.out_id;
                    pessoaOutroContatoDTO.toc_id = outroContato.toc_id;

                    TipoOutroContato tipoOutroContato = tipoOutroContatoRepository.BuscarPorId(outroContato.toc_id);
                    pessoaOutroContatoDTO.toc_descricao = tipoOutroContato.toc_descricao;
                    pessoaOutroContatoDTO.toc_icone = tipoOutroContato.toc_icone;
                    pessoaOutroContatoDTO.toc_iconecor = tipoOutroContato.toc_iconecor;

                    fornecedorDTO.outrosContatos.Add(pessoaOutroContatoDTO);
                }
            }

            return fornecedorDTO;
        }

        /// <summary>
        /// Next supplier code for a company: the highest for_codigo among its suppliers plus one.
        /// If the highest is 41 the result is 42, and with no suppliers it is 1.
        /// </summary>
        private long GerarCodigoFornecedorEmpresa(int codigoEmpresa)
        {
            FornecedorRepository _fornecedorRepository = new FornecedorRepository(new MelbeTroContext());

            // DefaultIfEmpty(null) turns an empty result into a single null, so LastOrDefault
            // returns null when the company has no suppliers.
            Fornecedor ultimoFornecedor = _fornecedorRepository.ComandoSql("select Fornecedor.* from Fornecedor inner join Pessoa on (Pessoa.pes_id = Fornecedor.pes_id) where Pessoa.emp_id = " + codigoEmpresa.ToString() + " Order by Fornecedor.for_codigo desc limit 1").DefaultIfEmpty(null).LastOrDefault();

            if (ultimoFornecedor == null)
            {
                return 1;
            }
            else
            {
                return ultimoFornecedor.for_codigo + 1;
            }
        }

        /// <summary>
        /// Finds a supplier of the company whose CNPJ or CPF equals cpfCnpj exactly, or returns
        /// null. It uses the context held by the instance, so a context passed to the constructor
        /// is shared with this query.
        /// </summary>
        public Fornecedor consultaFornecedorCadastrado(long codigoEmpresa, string cpfCnpj) 
        {
            FornecedorRepository _fornecedorRepository = new FornecedorRepository(_contexto);
            PessoaRepository _pessoaRepository = new PessoaRepository(_contexto);

            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(cpfCnpj);

            // The same text is compared against both columns, so one value can match an individual
            // or a company. When several rows match, the first one returned wins.
            return _fornecedorRepository.ComandoSql(@"select  Fornecedor.* from fornecedor
                                inner join pessoa on (pessoa.pes_id = fornecedor.pes_id)
                                left join pessoaFisica on (pessoa.pes_id = pessoafisica .pes_id)
                                left join pessoajuridica on (pessoa.pes_id = pessoajuridica.pes_id)
                                where pessoa.emp_id = {0} and (pessoajuridica.pej_cnpj = {1} or pessoafisica.pef_cpf = {1})", parametros).DefaultIfEmpty(null).FirstOrDefault();

        }

        /// <summary>
        /// Counts the company's suppliers with the same joins and name, document and code filters
        /// as Listar, so a caller can page through Listar's results. The company filter sits in the
        /// join, so the filter text starts with "where" here, while Listar uses "and".
        /// </summary>
        public int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional = null, bool gestorWeb = false)
        {
            RepositoryBase<NroRegistrosDTO> _repositorio = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            List<Object> parametros = new List<Object>();

            parametros.Add(codigoEmpresa);

            var comando = @"select count(fornecedor.for_id) as TotalRegistros
                           from fornecedor
                            inner join pessoa on(pessoa.pes_id = fornecedor.pes_id and pessoa.emp_id = {0})
                            left join pessoafisica on(pessoafisica.pes_id = fornecedor.pes_id)
                            left join pessoajuridica on(pessoajuridica.pes_id = fornecedor.pes_id)
                            left join PessoaTelefone on(PessoaTelefone.pes_id = fornecedor.pes_id and PessoaTelefone.psc_principal = true)
                            left join PessoaEmail on(PessoaEmail.pes_id = fornecedor.pes_id and PessoaEmail.pem_emailprincipal = true)
                            left join PessoaEndereco on(PessoaEndereco.pes_id = fornecedor.pes_id and PessoaEndereco.pee_enderecoprincipal = true)
                            left join LogradouroCidade on(LogradouroCidade.lcd_id = PessoaEndereco.lcd_id)                        
                            left join Bairro on(Bairro.bai_id = LogradouroCidade.bai_id)
                            left join Cep on(Cep.cep_id = LogradouroCidade.cep_id)
                            left join Cidade on(cidade.cid_id = cep.cid_id)
                            left join Logradouro on(Logradouro.log_id = LogradouroCidade.log_id)
                            left join estado on(estado.est_id = cidade.est_id)";

            // Placeholders {1} and {2} are filled exactly as in Listar; keep both methods in step
            // when changing the filter.
            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add((!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%": ""));
                parametros.Add( "%" + filtro + "%");

                comando+= @" where (pessoa.pes_nome ilike {2} or pessoafisica.pef_apelido ilike {2} or pessoajuridica.pej_nomefantasia ilike {2} ";
                
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) && TextoHelper.RetornaNumeros(filtro).Length > 6)
                {
                    comando += " or pessoafisica.pef_cpf ilike {1} or pessoajuridica.pej_cnpj ilike {1} or pessoajuridica.pej_inscricaoestadual ilike {1} or pessoafisica.pef_rg ilike {1}";
                }

                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)))
                {
                    comando+= " or fornecedor.for_codigo = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString();
                }

                comando += ")"; 

            }

            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService _filtroAppService = new FuncoesFiltrosAdicionaisAppService();
                // When there is no filter but there is an additional filter, "where 1=1" is added
                // first, so appended text that begins with "and" has a WHERE clause to follow.
                if (string.IsNullOrEmpty(filtro))
                {
                    comando += " \nwhere 1=1\n ";
                }
                comando += _filtroAppService.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            // count always returns exactly one row, so First does not fail on an empty result.
            var retorno = _repositorio.ComandoSql(comando, parametros).First();

            return retorno.TotalRegistros;
        }
    }
}
