/*
 * Maintains the restaurantes of an empresa. It lists them through one raw SQL query that joins the
 * pessoa and its contact and address tables, and it writes them by saving the underlying pessoa
 * first and the restaurante row last. Incluir and Editar follow the same sequence: edit or create
 * the pessoa, then its fisica or juridica record chosen by pes_fisicajuridica, then telefones,
 * emails, outros contatos and enderecos, and finally the restaurante. Every later step keys on the
 * pes_id produced by the first step, so the pessoa must be saved before anything else. Each
 * repository created here gets its own new MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Application
{
    public class RestauranteAppService : IRestauranteAppService
    {
        private MelbeTroContext _contexto;
        /// <summary>
        /// Keeps the given context, or a new one when none is given. The methods of this class
        /// build a fresh MelbeTroContext for every repository instead of reading _contexto.
        /// </summary>
        public RestauranteAppService(MelbeTroContext contexto = null)
        {
            _contexto = (contexto != null) ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Returns the restaurantes of codigoEmpresa with their pessoa data. The results can be
        /// narrowed by a free-text filtro and by active state, and they are ordered and paged only
        /// when ordem is valid. The SQL is built as text with {n} placeholders numbered after the
        /// positions of values in p, and p is handed to ComandoSql together with the text.
        /// </summary>
        public IQueryable<RestauranteDTO> Listar(long codigoEmpresa, string filtro = null, int? restauranteAtivo = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            var respostorio = new RepositoryBase<RestauranteDTO>(new MelbeTroContext());

            // p[0] is always codigoEmpresa for {0}. A filtro adds p[1] for {1} and p[2] for {2}.
            List<object> p = new List<object>();
            p.Add(codigoEmpresa);

            // The only inner join is pessoa, so a restaurante without its pessoa is left out,
            // while the left joins keep restaurantes that lack phones, emails or addresses.
            // Telefones, emails and outros contatos are joined side by side, so a restaurante with
            // two telefones and two emails yields four rows. Only the active principal address is
            // joined.
            var sql = @"select restaurante.*,pessoaoutrocontato.out_descricao, pessoa.pes_id, pessoa.emp_id, pessoa.pes_nome, pessoatelefone.psc_numero, pessoa.pes_fisicajuridica,pessoatelefone.tpt_id, pessoa.pes_datainclusao, pessoa.pes_ativo,
                           pessoa.pes_dataalteracao, pessoafisica.pef_id, pessoafisica.ecv_id, pessoafisica.pef_dataalteracao, pessoafisica.pef_cpf, pessoajuridica.pej_id, pessoajuridica.pej_cnpj,
                           pessoajuridica.pej_inscricaoestadual_ufestado as pej_uf, estado.est_id, pessoaemail.pem_email, pessoaendereco.pee_numero,logradouro.log_logradouro, bairro.bai_nome,
                           cep.cep_cep, cidade.cid_descricao, estado.est_sigla, pessoaendereco.tpe_id, pessoaendereco.pee_complemento, estado.pse_id, pessoatelefone.psc_ramal
                           from restaurante
                           inner join pessoa on (pessoa.pes_id = restaurante.pes_id)
                           left join pessoafisica on (pessoafisica.pes_id = pessoa.pes_id)
                           left join pessoajuridica on (pessoajuridica.pes_id = restaurante.pes_id)
                           left join pessoatelefone on (pessoatelefone.pes_id = restaurante.pes_id)
                           left join pessoaemail on (pessoaemail.pes_id = restaurante.pes_id)
                           left join pessoaendereco on (pessoaendereco.pes_id = restaurante.pes_id and pessoaendereco.pee_ativo = true and pessoaendereco.pee_enderecoprincipal = true)
                           left join pessoaoutrocontato on (pessoaoutrocontato.pes_id = restaurante.pes_id)
                           left join logradourocidade on (logradourocidade.lcd_id = pessoaendereco.lcd_id)
                           left join bairro on (bairro.bai_id = logradourocidade.bai_id)
                           left join cep on (cep.cep_id = logradourocidade.cep_id)
                           left join cidade on (cidade.cid_id = logradourocidade.cid_id)
                           left join logradouro on (logradouro.log_id = logradourocidade.log_id)
                           left join estado on (estado.est_id = cidade.est_id)
                           where pessoa.emp_id = {0}";



            if (!string.IsNullOrEmpty(filtro))
            {
                // The digit value is always added, as an empty string when RetornaNumeros gives
                // nothing, so the text pattern stays at index 2 for {2}. Digits are matched as a
                // prefix, and the whole filtro as a substring.
                p.Add(!string.IsNullOrEmpty(filtro.RetornaNumeros()) ? filtro.RetornaNumeros() + "%" : "");
                p.Add("%" + filtro + "%");
                long codigoFiltro;
                // Name and nome fantasia are matched with ilike on {2}. The res_id test is added
                // only when the digits parse as a long, and that number is written into the SQL
                // text itself. When RetornaNumeros gives "12", the clause reads pes_nome ilike {2}
                // or restaurante.res_id = 12 or pej_nomefantasia ilike {2}.
                sql += " and (pessoa.pes_nome ilike {2}" + (long.TryParse(filtro.RetornaNumeros(), out codigoFiltro) ? " or restaurante.res_id = " + codigoFiltro : "") + " or pessoajuridica.pej_nomefantasia ilike {2}";

                // CNPJ and inscricao estadual are searched only when more than 6 digits are
                // present, so a filtro with 6 digits or fewer never reaches these columns.
                if (!string.IsNullOrEmpty(filtro.RetornaNumeros()) && filtro.RetornaNumeros().Length > 6)
                {
                    sql += " or  pessoajuridica.pej_cnpj ilike {1} or pessoajuridica.pej_inscricaoestadual ilike {1} ";
                }

                // Closes the parenthesis opened before pes_nome, so all the ors stay grouped under
                // the emp_id condition.
                sql += ")";
            }


            // A value of 1 filters active rows, and 2 or null applies no filter. Any other value,
            // such as 0, filters inactive rows. The bool is concatenated into the SQL as text.
            if (restauranteAtivo != null)
            {
                if (restauranteAtivo != 2)
                {
                    bool res_ativo = restauranteAtivo == 1 ? true : false; ;
                    sql += " and restaurante.res_ativo = " + res_ativo;
                }

            }

            // The first character of ordem carries the direction: '-' gives DESC and anything else
            // gives ASC. The rest must be letters, digits, underscores or dots before it goes into
            // ORDER BY. "-pes_nome" gives ORDER BY pes_nome DESC, while a one-character ordem
            // leaves an empty rest that fails the pattern, so no ordering is added.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), @"^[A-Za-z0-9_\.]+$"))
            {
                sql += " ORDER BY " + ordem.Substring(1, ordem.Length - 1) + " " + (ordem[0] == '-' ? "DESC" : "ASC");
                // Paging needs both values and is reached only when ordering was added. pagina is
                // 1-based: pagina 3 with nroRegistros 10 gives OFFSET 20 ROWS FETCH NEXT 10 ROWS
                // ONLY.
                if (pagina != null && nroRegistros != null)
                {
                    
                        sql += " OFFSET " + ((pagina - 1) * nroRegistros);
                        sql += " ROWS FETCH NEXT " + nroRegistros;
                        sql += " ROWS ONLY";
                    
                }
            }
            

            return respostorio.ComandoSql(sql, p);
        }

        /// <summary>
        /// Saves a restaurante from the API DTO along with its pessoa, document record and
        /// contacts, then inserts a new Restaurante row and returns it. When pes_id points to an
        /// existing pessoa of this empresa, that pessoa is updated; otherwise a new one is created.
        /// </summary>
        public Restaurante Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.Restaurante restaurante) 
        {
            var repositorio = new RestauranteRepository(new MelbeTroContext());

            var fisicaJur = (int)restaurante.pes_fisicajuridica;
            long codigoPessoaFisica = 0;
            // A null pes_id is looked up as 0. The search also requires emp_id to match, so a
            // pes_id belonging to another empresa is not edited and a new pessoa is created
            // instead.
            long codigoPessoa = (restaurante.pes_id == null ? 0 : (int)restaurante.pes_id);


            var pessoa = new PessoaRepository(new MelbeTroContext()).Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            var pessoaAppService = new PessoaAppService();
            if (pessoa != null)
            {
                // The stored cliente, fornecedor, vendedor, funcionario, motorista and
                // orgaopublico flags are passed back unchanged, while the name, type and
                // pes_idestrangeiro come from the DTO. The flag between vendedor and funcionario
                // is set to true here and in the create call.
                pessoaAppService.Editar(pessoa.pes_id, codigoEmpresa, restaurante.pes_nome, (FisicaJuridica)fisicaJur, true, DateTime.Today, pessoa.pes_cliente, pessoa.pes_fornecedor, pessoa.pes_vendedor,
                                                true, pessoa.pes_funcionario, pessoa.pes_motorista, restaurante.pes_idestrangeiro, pessoa.pes_orgaopublico);

                codigoPessoa = pessoa.pes_id;
            }
            else
            {
                pessoa = pessoaAppService.Incluir(codigoEmpresa, restaurante.pes_nome, (FisicaJuridica)fisicaJur, DateTime.Today, true, DateTime.Today, false, false,
                                                  false, true, false, false, restaurante.pes_idestrangeiro, false);

                codigoPessoa = pessoa.pes_id;
            }

            // The cast pes_fisicajuridica decides the document record: 1 saves a pessoa fisica
            // with CPF, 2 saves a pessoa juridica with CNPJ, and any other value saves neither.
            if (fisicaJur == 1)
            {
                var pessoaFisicaCPF = new CPF(restaurante.pef_cpf);
                var pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
                var pessoaFisicaAppService = new PessoaFisicaAppService();

                // An existing pessoa fisica of this pessoa is updated, and otherwise one is
                // created. Either way codigoPessoaFisica receives its pef_id, which is later
                // passed to the address service.
                var pessoaFisica = pessoaFisicaRepository.Buscar(pf => pf.pes_id == codigoPessoa);
                if (pessoaFisica != null)
                {
                    pessoaFisica = pessoaFisicaAppService.Editar(pessoaFisica.pef_id, codigoPessoa, restaurante.ecv_id, restaurante.pef_datanascimento, restaurante.pef_codigocidadenascimento,
                                                           DateTime.Today, restaurante.pef_sexo, pessoaFisicaCPF, restaurante.pef_rg, restaurante.pef_rgorgaoexpedidor, restaurante.pef_rgdataexpedicao,
                                                           restaurante.pef_rguf, restaurante.pef_apelido, restaurante.pef_nomepai, restaurante.pef_nomemae, restaurante.pef_renda,
                                                           restaurante.pef_produtorrural);

                    codigoPessoaFisica = pessoaFisica.pef_id;


                }
                else
                {
                    pessoaFisica = pessoaFisicaAppService.Incluir(codigoPessoa, restaurante.ecv_id, restaurante.pef_datanascimento, restaurante.pef_codigocidadenascimento,
                                                                restaurante.pef_dataalteracao, restaurante.pef_sexo, pessoaFisicaCPF, restaurante.pef_rgorgaoexpedidor,
                                                                restaurante.pef_rgdataexpedicao, restaurante.pef_rguf, restaurante.pef_apelido, restaurante.pef_nomepai,
                                                                restaurante.pef_nomemae, restaurante.pef_renda, restaurante.pef_produtorrural, restaurante.pef_rg);

                    codigoPessoaFisica = pessoaFisica.pef_id;


                }


            }
            else if (fisicaJur == 2)
            {
                var pessoaJurCNPJ = new CNPJ(restaurante.pej_cnpj);
                var pessoaJurInscEs = new InscricaoEstadual("", "");
                // The inscricao estadual from the DTO is used only when both the number and the UF
                // are filled. Otherwise the InscricaoEstadual built from two empty strings is
                // saved.
                if (!String.IsNullOrWhiteSpace(restaurante.pej_inscricaoestadual) && !String.IsNullOrWhiteSpace(restaurante.pej_inscuf))
                {
                    pessoaJurInscEs = new InscricaoEstadual(restaurante.pej_inscricaoestadual, restaurante.pej_inscuf);
                }
                var pessoaJurPessoaContato = new Email(restaurante.pej_emailpessoacontato);

                var pessoajuridicaRepository = new PessoaJuridicaRepository(new MelbeTroContext());
                var pessoaJurAppService = new PessoaJuridicaAppService();

                // A pessoa juridica that already exists for this pes_id is updated, and otherwise
                // one is created, using the same CNPJ, inscricao estadual and contact email value
                // objects in both calls.
                var pessoaJuridica = pessoajuridicaRepository.Buscar(pj => pj.pes_id == codigoPessoa);
                if (pessoaJuridica != null)
                {
                    pessoaJuridica = pessoaJurAppService.Editar(pessoaJuridica.pej_id, codigoPessoa, restaurante.pej_datafundacao, pessoaJurCNPJ, pessoaJurInscEs,
                                                            restaurante.pej_nomefantasia, restaurante.pej_inscricaomunicipal, restaurante.pej_pessoacontato, pessoaJurPessoaContato,
                                                            restaurante.pej_baixadoreceita, restaurante.pej_databaixasefaz, false);

                    long codigoPessoaJuridica = pessoaJuridica.pej_id;
                }
                else
                {
                    pessoaJuridica = pessoaJurAppService.Incluir(codigoPessoa, restaurante.pej_datafundacao, pessoaJurCNPJ, pessoaJurInscEs,
                                                    restaurante.pej_nomefantasia, restaurante.pej_inscricaomunicipal, restaurante.pej_pessoacontato, pessoaJurPessoaContato,
                                                    restaurante.pej_baixadoreceita, restaurante.pej_databaixasefaz, false);

                    long codigoPessoaJuridica = pessoaJuridica.pej_id;
                }

            }

            // Contacts and addresses are attached to codigoPessoa after the document record is
            // saved. For a pessoa juridica, codigoPessoaFisica is still 0 when it reaches the
            // address service.
            var telService = new PessoaTelefoneAppService();
            telService.IncluirTelefone(codigoPessoa, restaurante.Telefones);

            var emailService = new PessoaEmailAppService();
            emailService.IncluirEmail(codigoPessoa, restaurante.Emails);

            var contatoService = new PessoaOutroContatoAppService();
            contatoService.IncluirOutroContato(codigoPessoa, restaurante.OutrosContatos);

            var enderecoService = new PessoaEnderecoAppService();
            enderecoService.Incluir(codigoPessoa, restaurante.Enderecos, restaurante.pef_produtorrural, codigoPessoaFisica);

            // The row is built from the DTO, with codigoPessoa linking it to the saved pessoa.
            // res_id, the dates, the meal flags and the prices are taken as sent, and res_tipo is
            // cast to TipoRestaurante.
            var restauranteAux = new Restaurante(restaurante.res_id, codigoPessoa, restaurante.res_notaavaliacao, (MelbeTro.Domain.Enuns.TipoRestaurante)restaurante.res_tipo, restaurante.res_ativo,
                                                    restaurante.res_cafemanha, restaurante.res_almoco, restaurante.res_janta, restaurante.res_datainclusao, restaurante.res_dataalteracao, restaurante.res_preco_buffetlivre, restaurante.res_preco_kg);


            // Only the restaurante repository is committed here. It runs on its own context,
            // separate from the contexts used by the pessoa services above.
            repositorio.Inserir(restauranteAux);
            repositorio.Commit();

            var codigoRestaurante = restauranteAux.res_id;

            return restauranteAux;
        }


        /// <summary>
        /// Updates a restaurante and its pessoa from the API DTO, saving the pessoa first as
        /// Incluir does. The restaurante is found by pes_id, and a new one is inserted when none
        /// exists, so the method also works as an insert.
        /// </summary>
        public Restaurante Editar( int codigoEmpresa, MelbeTro.Domain.DTO.API.Restaurante restaurante)
        {
            var repositorio = new RestauranteRepository(new MelbeTroContext());

            var fisicaJur = (int)restaurante.pes_fisicajuridica;
            // pes_id must have a value here: casting a null nullable throws
            // InvalidOperationException before anything is saved.
            var codigoPessoa = (long)restaurante.pes_id;
            long codigoPessoaFisica = 0;

            var pessoa = new PessoaRepository(new MelbeTroContext()).Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            var pessoaAppService = new PessoaAppService();
            // When pej_baixadoreceita is true and pej_databaixasefaz is set, the pessoa is saved
            // inactive and res_ativo is forced to false, overriding the caller's value. If
            // pej_baixadoreceita is true without a date, nothing changes, and in every other case
            // the pessoa is saved active.
            var ativo = true;
            if (restaurante.pej_baixadoreceita)
            {
                if (restaurante.pej_databaixasefaz !=null)
                {
                    ativo = false;
                    restaurante.res_ativo = false;
                }
            }
            
            // The empresa check on the lookup applies here too: an unmatched pes_id creates a new
            // pessoa, and codigoPessoa switches to the new id.
            if (pessoa != null)
            {
                pessoaAppService.Editar(pessoa.pes_id, codigoEmpresa, restaurante.pes_nome, (FisicaJuridica)fisicaJur, ativo, DateTime.Today, pessoa.pes_cliente, pessoa.pes_fornecedor, pessoa.pes_vendedor, 
                                                true, pessoa.pes_funcionario, pessoa.pes_motorista, restaurante.pes_idestrangeiro, pessoa.pes_orgaopublico);

                codigoPessoa = pessoa.pes_id;
            }
            else
            {

                pessoa = pessoaAppService.Incluir(codigoEmpresa, restaurante.pes_nome, (FisicaJuridica)fisicaJur, DateTime.Today, ativo, DateTime.Today, false, false, 
                                                  false, true, false, false, restaurante.pes_idestrangeiro , false);

                codigoPessoa = pessoa.pes_id;
            }


            // The fisica and juridica steps repeat the update-or-create logic of Incluir, keyed on
            // codigoPessoa.
            if (fisicaJur == 1)
            {
                var pessoaFisicaCPF = new CPF(restaurante.pef_cpf);
                var pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
                var pessoaFisicaAppService = new PessoaFisicaAppService();

                var pessoaFisica = pessoaFisicaRepository.Buscar(pf => pf.pes_id == codigoPessoa);
                if (pessoaFisica != null)
                {
                    pessoaFisica = pessoaFisicaAppService.Editar(pessoaFisica.pef_id, codigoPessoa, restaurante.ecv_id, restaurante.pef_datanascimento, restaurante.pef_codigocidadenascimento,
                                                           DateTime.Today, restaurante.pef_sexo, pessoaFisicaCPF, restaurante.pef_rg, restaurante.pef_rgorgaoexpedidor, restaurante.pef_rgdataexpedicao,
                                                           restaurante.pef_rguf, restaurante.pef_apelido, restaurante.pef_nomepai, restaurante.pef_nomemae, restaurante.pef_renda,
                                                           restaurante.pef_produtorrural);

                    codigoPessoaFisica = pessoaFisica.pef_id;
                }
                else
                {
                    pessoaFisica = pessoaFisicaAppService.Incluir(codigoPessoa, restaurante.ecv_id, restaurante.pef_datanascimento, restaurante.pef_codigocidadenascimento,
                                                                restaurante.pef_dataalteracao, restaurante.pef_sexo, pessoaFisicaCPF, restaurante.pef_rgorgaoexpedidor,
                                                                restaurante.pef_rgdataexpedicao, restaurante.pef_rguf, restaurante.pef_apelido, restaurante.pef_nomepai,
                                                                restaurante.pef_nomemae, restaurante.pef_renda, restaurante.pef_produtorrural, restaurante.pef_rg);

                    codigoPessoaFisica = pessoaFisica.pef_id;
                }
            }
            else if (fisicaJur == 2)
            {
                var pessoaJurCNPJ = new CNPJ(restaurante.pej_cnpj);
                var pessoaJurInscEs = new InscricaoEstadual("", "");
                if (!String.IsNullOrWhiteSpace(restaurante.pej_inscricaoestadual) && !String.IsNullOrWhiteSpace(restaurante.pej_inscuf))
                {
                    pessoaJurInscEs = new InscricaoEstadual(restaurante.pej_inscricaoestadual, restaurante.pej_inscuf);
                }
                var pessoaJurPessoaContato = new Email(restaurante.pej_emailpessoacontato);

                var pessoajuridicaRepository = new PessoaJuridicaRepository(new MelbeTroContext());
                var pessoaJurAppService = new PessoaJuridicaAppService();

                var pessoaJuridica = pessoajuridicaRepository.Buscar(pj => pj.pes_id == codigoPessoa);
                if (pessoaJuridica != null)
                {
                    pessoaJuridica = pessoaJurAppService.Editar(pessoaJuridica.pej_id, codigoPessoa, restaurante.pej_datafundacao, pessoaJurCNPJ, pessoaJurInscEs,
                                                            restaurante.pej_nomefantasia, restaurante.pej_inscricaomunicipal, restaurante.pej_pessoacontato, pessoaJurPessoaContato,
                                                            restaurante.pej_baixadoreceita, restaurante.pej_databaixasefaz, false);

                    long codigoPessoaJuridica = pessoaJuridica.pej_id;
                }
                else
                {
                    if (!restaurante.pej_baixadoreceita)
                    {
                        restaurante.pej_baixadoreceita = false;
                    }
                    pessoaJuridica = pessoaJurAppService.Incluir(codigoPessoa, restaurante.pej_datafundacao, pessoaJurCNPJ, pessoaJurInscEs,
                                                    restaurante.pej_nomefantasia, restaurante.pej_inscricaomunicipal, restaurante.pej_pessoacontato, pessoaJurPessoaContato,
                                                    restaurante.pej_baixadoreceita, restaurante.pej_databaixasefaz, false);

                    long codigoPessoaJuridica = pessoaJuridica.pej_id;
                }
            }


            // Contacts and addresses go to the same services as on creation, using codigoPessoa,
            // which may be the id of a pessoa just created.
            var telService = new PessoaTelefoneAppService();
            telService.IncluirTelefone(codigoPessoa, restaurante.Telefones);

            var emailService = new PessoaEmailAppService();
            emailService.IncluirEmail(codigoPessoa, restaurante.Emails);

            var contatoService = new PessoaOutroContatoAppService();
            contatoService.IncluirOutroContato(codigoPessoa, restaurante.OutrosContatos);

            var enderecoService = new PessoaEnderecoAppService();
            enderecoService.Incluir(codigoPessoa, restaurante.Enderecos, restaurante.pef_produtorrural, codigoPessoaFisica);

            // The restaurante is found by its pessoa, not by res_id, so the res_id in the DTO
            // matters only when a new row is inserted below.
            var rest = repositorio.Buscar(res => res.pes_id == codigoPessoa);

            if (rest != null)
            {
                // Only these fields change on an existing row; res_datainclusao and pes_id are
                // kept. The alteration time is set to DateTime.Now, not to the DTO's
                // res_dataalteracao.
                rest.SetNotaAvaliacao(restaurante.res_notaavaliacao);
                rest.SetTipo(restaurante.res_tipo);
                rest.SetAtivo(restaurante.res_ativo);
                rest.SetCafe(restaurante.res_cafemanha);
                rest.SetAlmoco(restaurante.res_almoco);
                rest.SetJanta(restaurante.res_janta);
                rest.SetAlteracao(DateTime.Now);
                rest.SetPrecoBuffet(restaurante.res_preco_buffetlivre);
                rest.SetPrecoKg(restaurante.res_preco_kg);


                repositorio.Editar(rest);
                repositorio.Commit();

                var codigoRestaurantes = rest.res_id;

                return rest;
            }
            else
            {
                // No restaurante exists for this pessoa yet, so one is built from the DTO exactly
                // as Incluir does.
                var novoRestaurante = new Restaurante(restaurante.res_id, codigoPessoa, restaurante.res_notaavaliacao, (MelbeTro.Domain.Enuns.TipoRestaurante)restaurante.res_tipo, restaurante.res_ativo,
                                                    restaurante.res_cafemanha, restaurante.res_almoco, restaurante.res_janta, restaurante.res_datainclusao, restaurante.res_dataalteracao, 
                                                    restaurante.res_preco_buffetlivre, restaurante.res_preco_kg);


                repositorio.Inserir(novoRestaurante);
                repositorio.Commit();

                var codigoRestaurantes = novoRestaurante.res_id;
                return novoRestaurante;
            }
        }


        /// <summary>
        /// Deletes only the restaurante row found by its id, leaving the pessoa and its contacts in
        /// place. Returns true whenever no exception occurs.
        /// </summary>
        public bool Excluir(long codigoRestaurante)
        {
            var repositorio = new RestauranteRepository(new MelbeTroContext());
            var  restaurante = repositorio.BuscarPorId(codigoRestaurante);
            repositorio.Deletar(restaurante);
            repositorio.Commit();
            return true;
        }
    }
}
