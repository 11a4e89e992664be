/*
 * Lists, checks, creates and edits distribution centres, which are Local rows of a company with
 * loc_centrodistribuicao set to true. Incluir and Editar resolve the request address the same way.
 * They look up state, city, postal code, street, district and the street-city link by value,
 * insert any that are absent, and store the resulting lcd_id on the Local. Each centre copies its
 * state registration from the company's non-centre Local with the same CNPJ, so that row must
 * exist before either method runs. Each repository gets its own new MelbeTroContext, and the
 * centre row and its plan link are committed separately from the address rows.
 */
using System;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO.API;
using Local = MelbeTro.Domain.Entities.Local;
namespace MelbeTro.Application
{
    public class CentroDistribuicaoAppService : ICentroDistribuicaoAppService
    {
        /// <summary>
        /// Returns an unexecuted query, so it runs only when the caller enumerates it. A filter
        /// matches a case-insensitive substring of loc_descricao or an exact CNPJ Numero. For
        /// example, filtro "norte" with apenasAtivas true takes the branch that also requires
        /// loc_ativo.
        /// </summary>
        public IQueryable<Local> ListarCentroDistribuicaoEmpresa(int codigoEmpresa, string filtro = null, bool apenasAtivas = false)
        {
            MelbeTroContext cx = new MelbeTroContext();
            LocalRepository repositoryLocal = new LocalRepository(cx);

            // A filter with apenasAtivas false searches active and inactive centres alike.
            if (!string.IsNullOrEmpty(filtro) && !apenasAtivas)
            {
                return repositoryLocal.Consultar(l => l.emp_id == codigoEmpresa && l.loc_centrodistribuicao == true && (l.loc_descricao.ToUpper().Contains(filtro.ToUpper()) || l.loc_cnpj.Numero == filtro));
            }
            else if (!string.IsNullOrEmpty(filtro))
            {
                if (apenasAtivas)
                {
                    return repositoryLocal.Consultar(l => l.emp_id == codigoEmpresa && l.loc_ativo == true && l.loc_centrodistribuicao == true && (l.loc_descricao.ToUpper().Contains(filtro.ToUpper()) || l.loc_cnpj.Numero == filtro));
                }
            }
            else if (string.IsNullOrEmpty(filtro))
            {
                if (apenasAtivas)
                {
                    return repositoryLocal.Consultar(l => l.emp_id == codigoEmpresa && l.loc_ativo == true && l.loc_centrodistribuicao == true);
                }
            }
            // Reached only when filtro is null or empty and apenasAtivas is false. It returns
            // every centre of the company, active or not.
            return repositoryLocal.Consultar(l => l.emp_id == codigoEmpresa && l.loc_centrodistribuicao == true) ;
        }
        /// <summary>
        /// The CNPJ is compared as an exact string against the stored Numero, so formatting must
        /// match. Only rows flagged as centres count, so the company's main Local with the same
        /// CNPJ does not make this true.
        /// </summary>
        public bool VerificarCentroExistente(long codigoEmpresa, string cnpjLocal)
        {
            LocalRepository repository = new LocalRepository(new MelbeTroContext());
            if (repository.Buscar(l => l.emp_id == codigoEmpresa && l.loc_cnpj.Numero == cnpjLocal && l.loc_centrodistribuicao) != null)
                return true;
            return false;
        }
        /// <summary>
        /// The CNPJ, e-mail and CPF value objects are built from the request before any address row
        /// is looked up or written.
        /// </summary>
        public Local Incluir(int codigoEmpresa, CentroDistribuicao dados)
        {
            CepRepository repositoryCep = new CepRepository(new MelbeTroContext());
            CNPJ cnpjLocal = new CNPJ(dados.loc_cnpj.Numero);

            Email emailWeb = new Email(dados.loc_email.Endereco);
            CPF cpfResponsavel = new CPF(dados.loc_cpfresponsavel.Numero);
            // cep stays null on the branch that takes ids from the request; only cidigoCep is used
            // afterwards.
            Cep cep = null;
            int codigoCidade;
            int cidigoCep;
            string siglaEstado;
            // A missing cid_id sends the address through name-based resolution of state, city and
            // postal code, creating missing rows; a positive cid_id takes the ids from the
            // request as given.
            if (!(dados.endereco.cid_id > 0))
            {
                siglaEstado = dados.endereco.est_sigla;
                EstadoRepository repositoryEstado = new EstadoRepository(new MelbeTroContext());
                Estado estado = repositoryEstado.Buscar(e => e.est_sigla == siglaEstado);
                CidadeRepository repositoryCidade = new CidadeRepository(new MelbeTroContext());
                string descricaoCidade = dados.endereco.cid_descricao;
                // The city is matched within the found state by case-insensitive name. A null
                // result or a zero cid_id creates it, passing IBGE code 0 when cidade_info is
                // absent.
                Cidade cidade = repositoryCidade.Buscar(c => c.est_id == estado.est_id && c.cid_descricao.ToUpper() == descricaoCidade.ToUpper());
                if(cidade == null || cidade.cid_id == 0)
                {
                    CidadeAppService cidadeAppService = new CidadeAppService(null);
                    int ibgecodigo = dados.endereco.cidade_info == null ? 0 : dados.endereco.cidade_info.codigo_ibge;
                    cidade = cidadeAppService.Incluir(estado.est_id, dados.endereco.cid_descricao, ibgecodigo, dados.endereco.cep_cep);
                }
                codigoCidade = cidade.cid_id;
                // The postal code goes through TextoHelper.RetornaNumeros once, and that same
                // value is used both to search and to create the Cep. This keeps a created row in
                // the form the next search compares against.
                string cepSoNumeros = TextoHelper.RetornaNumeros(dados.endereco.cep_cep);
                cep = repositoryCep.Buscar(c => c.cep_cep.CodigoCep.Equals(cepSoNumeros));
                if (cep == null)
                {
                    CepAppService cepAppService = new CepAppService(null);
                    cep = cepAppService.Incluir(codigoCidade, cepSoNumeros);
                }
                cidigoCep = cep.cep_id;
            }
            else
            {
                // cid_id is nullable here, and cep_id is taken from the request without checking
                // that it belongs to that city.
                codigoCidade = (int)dados.endereco.cid_id;
                cidigoCep = dados.endereco.cep_id;
                siglaEstado = dados.endereco.est_sigla;
            }

            LogradouroRepository repositoryLogradouro = new LogradouroRepository(new MelbeTroContext());
            string descricaoLogradouro = dados.endereco.log_descricao;
            // Streets are matched only by case-insensitive name, with no city or postal code, so
            // one Logradouro row is shared by every address with that name.
            Logradouro logradouro = repositoryLogradouro.Buscar(l => l.log_logradouro.ToUpper() == descricaoLogradouro.ToUpper());
            if (logradouro == null)
            {
                LogradouroAppService logAppService = new LogradouroAppService(null);
                logradouro = logAppService.Incluir(descricaoLogradouro);
            }

            BairroRepository repositoryBairro = new BairroRepository(new MelbeTroContext());
            string nomeBairro = dados.endereco.bai_nome;
            long? codigoBairro = null;
            // The district is optional. An empty name leaves codigoBairro null, and the link
            // lookup below then matches only links whose bai_id is null.
            if (!string.IsNullOrEmpty(nomeBairro))
            {
                Bairro bairro = repositoryBairro.Buscar(b => b.bai_nome.ToUpper() == nomeBairro.ToUpper());
                if (bairro == null)
                {
                    BairroAppService bairroAppService = new BairroAppService(null);
                    bairro = bairroAppService.Incluir(nomeBairro, true);
                }
                codigoBairro = bairro.bai_id;
            }


            LogradouroCidadeRepository repositoryLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
            // The link is keyed by postal code, district and street; the city takes no part in the
            // match. When a link is created, codigoCidade is passed, and its lcd_id is what the
            // centre stores.
            LogradouroCidade logradouroCidade = repositoryLogradouroCidade.Buscar(lc => lc.cep_id == cidigoCep
                                                                                        && lc.bai_id == codigoBairro
                                                                                        && lc.log_id == logradouro.log_id);
            if (logradouroCidade == null)
            {
                LogradouroCidadeAppService logCidadeAppService = new LogradouroCidadeAppService(null);
                logradouroCidade = logCidadeAppService.Incluir(cidigoCep, logradouro.log_id, codigoCidade, codigoBairro);
            }

            // Finds the company's non-centre Local with the same CNPJ. First throws
            // InvalidOperationException when there is none, and by then any address rows created
            // above are already saved.
            Local localMatriz = new LocalRepository(new MelbeTroContext()).Consultar(l => l.loc_cnpj.Numero.Equals(cnpjLocal.Numero) && l.emp_id == codigoEmpresa && l.loc_centrodistribuicao == false).First();

            // The state registration comes from localMatriz, DateTime.Today is passed as a date,
            // and the remaining literal arguments are the same for every new centre.
            Local centro = new Local(codigoEmpresa, dados.loc_codigo, dados.loc_descricao, cnpjLocal, localMatriz.loc_inscricaoestadual, null,
                                       logradouroCidade.lcd_id,
                                       dados.loc_complemento, dados.loc_pontoreferencia, dados.loc_numeroestabelecimento,
                                       dados.loc_telefone,null, emailWeb, false, true,
                                       null,null,null,dados.loc_responsavelestabelecimento, cpfResponsavel, null,
                                       DateTime.Today, null, false, 0.0m, 0, false, dados.loc_tipocontribuinte,true, "", "", null);
            LocalRepository repositoryLocal = new LocalRepository(new MelbeTroContext());
            repositoryLocal.Inserir(centro);
            // Committed before the plan link is built, because LocalPlano takes centro.loc_id.
            repositoryLocal.Commit();
            LocalPlanoRepository repositoryLP = new LocalPlanoRepository(new MelbeTroContext());
            // The centre inherits the main Local's plan, with the same pla_id and
            // lcp_validadeplano and today's date. If the main Local has no plan, the centre gets
            // none.
            LocalPlano locPlanoMatriz = repositoryLP.Buscar(l => l.loc_id == localMatriz.loc_id);
            if (locPlanoMatriz != null)
            {
                LocalPlano lpNovo = new LocalPlano(locPlanoMatriz.pla_id, centro.loc_id, true, false, DateTime.Today, locPlanoMatriz.lcp_validadeplano, 0, 1);
                repositoryLP.Inserir(lpNovo);
                repositoryLP.Commit();

            }
            return centro;

        }

        /// <summary>
        /// Takes the address, contact and status fields from the request. The CNPJ and codigo are
        /// left as stored, and the address is resolved exactly as in Incluir.
        /// </summary>
        public Local Editar(int codigoEmpresa, CentroDistribuicao dados)
        {
            LocalRepository repositoryLocal = new LocalRepository(new MelbeTroContext());
            // loc_id is nullable on the request; the cast throws InvalidOperationException when it
            // is null.
            long codigoLocal = (long)dados.loc_id;
            // Restricting by emp_id means an id from another company yields null, and the next
            // line then fails on centro.loc_cnpj.
            Local centro = repositoryLocal.Buscar(l => l.loc_id == codigoLocal && l.emp_id == codigoEmpresa);
            // The main Local is found through the CNPJ already stored on the centre, not one from
            // the request.
            Local localMatriz = new LocalRepository(new MelbeTroContext()).Consultar(l => l.loc_cnpj.Numero.Equals(centro.loc_cnpj.Numero) && l.emp_id == codigoEmpresa && l.loc_centrodistribuicao == false).First();

            CepRepository repositoryCep = new CepRepository(new MelbeTroContext());
            Cep cep = null;
            int codigoCidade;
            int cidigoCep;
            string siglaEstado;
            if (!(dados.endereco.cid_id > 0))
            {
                siglaEstado = dados.endereco.est_sigla;
                EstadoRepository repositoryEstado = new EstadoRepository(new MelbeTroContext());
                Estado estado = repositoryEstado.Buscar(e => e.est_sigla == siglaEstado);
                CidadeRepository repositoryCidade = new CidadeRepository(new MelbeTroContext());
                string descricaoCidade = dados.endereco.cid_descricao;
                Cidade cidade = repositoryCidade.Buscar(c => c.est_id == estado.est_id && c.cid_descricao.ToUpper() == descricaoCidade.ToUpper());
                if (cidade == null || cidade.cid_id == 0)
                {
                    CidadeAppService cidadeAppService = new CidadeAppService(null);
                    int ibgecodigo = dados.endereco.cidade_info == null ? 0 : dados.endereco.cidade_info.codigo_ibge;
                    cidade = cidadeAppService.Incluir(estado.est_id, dados.endereco.cid_descricao, ibgecodigo, dados.endereco.cep_cep);
                }
                codigoCidade = cidade.cid_id;
                string cepSoNumeros = TextoHelper.RetornaNumeros(dados.endereco.cep_cep);
                cep = repositoryCep.Buscar(c => c.cep_cep.CodigoCep.Equals(cepSoNumeros));
                if (cep == null)
                {
                    CepAppService cepAppService = new CepAppService(null);
                    cep = cepAppService.Incluir(codigoCidade, cepSoNumeros);
                }
                cidigoCep = cep.cep_id;
            }
            else
            {
                codigoCidade = (int)dados.endereco.cid_id;
                cidigoCep = dados.endereco.cep_id;
                siglaEstado = dados.endereco.est_sigla;
            }

            LogradouroRepository repositoryLogradouro = new LogradouroRepository(new MelbeTroContext());
            string descricaoLogradouro = dados.endereco.log_descricao;
            Logradouro logradouro = repositoryLogradouro.Buscar(l => l.log_logradouro.ToUpper() == descricaoLogradouro.ToUpper());
            if (logradouro == null)
            {
                LogradouroAppService logAppService = new LogradouroAppService(null);
                logradouro = logAppService.Incluir(descricaoLogradouro);
            }

            BairroRepository repositoryBairro = new BairroRepository(new MelbeTroContext());
            string nomeBairro = dados.endereco.bai_nome;
            long? codigoBairro = null;
            if (!string.IsNullOrEmpty(nomeBairro))
            {
                Bairro bairro = repositoryBairro.Buscar(b => b.bai_nome.ToUpper() == nomeBairro.ToUpper());
                if (bairro == null)
                {
                    BairroAppService bairroAppService = new BairroAppService(null);
                    bairro = bairroAppService.Incluir(nomeBairro, true);
                }
                codigoBairro = bairro.bai_id;
            }


            LogradouroCidadeRepository repositoryLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
            LogradouroCidade logradouroCidade = repositoryLogradouroCidade.Buscar(lc => lc.cep_id == cidigoCep
                                                                                        && lc.bai_id == codigoBairro
                                                                                        && lc.log_id == logradouro.log_id);
            if (logradouroCidade == null)
            {
                LogradouroCidadeAppService logCidadeAppService = new LogradouroCidadeAppService(null);
                logradouroCidade = logCidadeAppService.Incluir(cidigoCep, logradouro.log_id, codigoCidade, codigoBairro);
            }
            // The state registration is copied from the main Local again on each edit, so a change
            // there reaches the centre the next time it is edited.
            centro.SetLoc_inscricaoEstadual(localMatriz.loc_inscricaoestadual);
            centro.SetLoc_descricao(dados.loc_descricao);
            centro.SetLoc_telefone(dados.loc_telefone);
            centro.SetLoc_complemento(dados.loc_complemento);
            centro.SetLoc_numeroEstabelecimento(dados.loc_numeroestabelecimento);
            centro.SetLoc_pontoReferencia(dados.loc_pontoreferencia);
            centro.SetLoc_responsavelEstabelecimento(dados.loc_responsavelestabelecimento);
            // loc_ativo must be present in the request; the cast throws when it is null.
            centro.SetLoc_ativo((bool)dados.loc_ativo);
            centro.SetLcd_id(logradouroCidade.lcd_id);
            centro.SetLoc_tipoContribuinte(dados.loc_tipocontribuinte);

            Email emailWeb = new Email(dados.loc_email.Endereco);
            centro.SetLoc_email(emailWeb);
            CPF cpfResponsavel = new CPF(dados.loc_cpfresponsavel.Numero);
            centro.SetLoc_cpfResponsavel(cpfResponsavel);

            // centro was loaded through repositoryLocal's context, so the update is tracked and
            // committed in the same context it came from.
            repositoryLocal.Editar(centro); 
            repositoryLocal.Commit();
            return centro;

        }
    }
}
