/*
 * Manages company branches (Local): it looks them up by CNPJ or id, lists them by company, user,
 * text and active flag, creates and edits them, exports them with raw SQL for synchronisation, and
 * checks a stored SHA-1 management password. Editing and creating share one address flow. The
 * state is found by its abbreviation, the city inside that state, and then the CEP, neighbourhood,
 * street and their link are each looked up or created, and the branch's lcd_id points at that
 * link. Most methods open a fresh MelbeTroContext for each repository, so their reads and writes
 * are not shared. Creating a branch also copies the head office's plan and adds NFe settings,
 * support users and opening stock, each through its own service.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Usuario = MelbeTro.Domain.Entities.Usuario;
using Cep = MelbeTro.Domain.Entities.Cep;
using Local = MelbeTro.Domain.Entities.Local;

namespace MelbeTro.Application
{
    /// <summary>
    /// The base class declares DownloadDados, and this class overrides it further down. The
    /// remaining members implement ILocalAppService.
    /// </summary>
    public class LocalAppService : EntidadeDownloadAppService, ILocalAppService
    {
        /// <summary>
        /// Only BuscarLocal(long) and RetornaUfLocal use this context. Every other method builds
        /// its repositories on new contexts.
        /// </summary>
        private MelbeTroContext _contexto;

        /// <summary>
        /// A null argument gives the service its own new context, so the parameterless form still
        /// has a usable _contexto.
        /// </summary>
        public LocalAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Retorna os dados de local a partir do seu CNPJ
        /// </summary>
        /// <param name="cnpj">CNPJ de Local que deseja retornar</param>
        /// <returns>Dados do Local</returns>
        public Local BuscarLocal(string cnpj)
        {
            // This lookup ignores the company and the distribution-centre flag, so it can match
            // any branch that has this CNPJ number.
            LocalRepository local = new LocalRepository(new MelbeTroContext());

            return local.Buscar(l => l.loc_cnpj.Numero == cnpj);
        }

        /// <summary>
        /// Retorna os dados do local da empresa a partir do CNPJ
        /// </summary>
        /// <param name="codigoEmpresa">ID da empresa</param>
        /// <param name="cnpjLocal">CNPJ do local da empresa</param>
        /// <returns>Local da empresa</returns>
        public Local BuscarLocalDaEmpresa(long codigoEmpresa, string cnpjLocal)
        {
            LocalRepository local = new LocalRepository(new MelbeTroContext());

            // Distribution centres are excluded, so the same CNPJ stored as a distribution centre
            // of this company returns no match.
            return local.Buscar(l => l.emp_id == codigoEmpresa && l.loc_cnpj.Numero == cnpjLocal && l.loc_centrodistribuicao == false);
        }

        /// <summary>
        /// Retorna os dados do local a partir do CNPJ de forma parcial ou total
        /// </summary>
        /// <param name="codigoEmpresa">ID da empresa</param>
        /// <param name="cnpjLocal">CNPJ parcial ou total</param>
        /// <returns>Locais pesquisados</returns>
        public IEnumerable<Local> PesquisarLocal(long codigoEmpresa, string cnpjLocal)
        {
            LocalRepository local = new LocalRepository(new MelbeTroContext());

            // Contains makes this a partial match. For example, "0001" matches every
            // non-distribution-centre branch of the company whose number contains that sequence.
            // The result is a query that runs when it is enumerated.
            return local.Consultar(l => l.emp_id == codigoEmpresa && l.loc_centrodistribuicao == false && l.loc_cnpj.Numero.Contains(cnpjLocal));
        }


        /// <summary>
        /// Retorna os dados do local a partir do ID
        /// </summary>
        /// <param name="codigoLocal">ID do local</param>
        /// <returns>Dados do local</returns>
        public Local BuscarLocal(long codigoLocal)
        {
            // Unlike the other lookups, this one reads through the constructor's context, so the
            // returned entity is tracked there.
            LocalRepository local = new LocalRepository(_contexto);

            return local.BuscarPorId(codigoLocal);
        }

        public LogradouroCidadeDTO RetornaEndereco(long codigoLocal)
        {
            LocalRepository local = new LocalRepository(new MelbeTroContext());
            // A missing id leaves _local null, and the lcd_id read on the next lines then throws.
            Local _local = local.BuscarPorId(codigoLocal);

            LogradouroCidadeAppService logradouroCidadeApp = new LogradouroCidadeAppService(null);
            // The branch's lcd_id identifies its CEP/street/neighbourhood link, and the address
            // comes back from that link rather than from the branch row.
            return logradouroCidadeApp.BuscarLogradouroCidade(_local.lcd_id, 0);
        }

        /// <summary>
        /// Altera os dados da filial
        /// </summary>
        /// <param name="filial">Dados da filial a serem alterados</param>
        /// <returns>Objeto Local modificado</returns>
        public Local Editar(int codigoEmpresa, MelbeTro.Domain.DTO.API.Local filial)
        {
            // Everything in this method that belongs to the branch itself, including the
            // head-office demotion below, goes through repLocal. Its single Commit at the end
            // saves all of it together.
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());

            #region SENHA GERENCIAL

            // The stored entity is loaded first. The password check needs the current hash, and
            // all later setters modify this tracked instance.
            Local local = repLocal.BuscarPorId((long)filial.loc_id);

            // The block runs when the branch has no stored password, or when the caller sent a
            // non-empty current password. A branch with a stored password and no current password
            // skips any password change without error.
            if ((string.IsNullOrEmpty(local.loc_senhagerencial)) || (!string.IsNullOrEmpty(local.loc_senhagerencial) && (!string.IsNullOrEmpty(filial.senhaGerencialAtual) || !string.IsNullOrWhiteSpace(filial.senhaGerencialAtual))))
            {
                // The password is changed only when a new one is supplied. Otherwise the stored
                // hash stays as it is.
                if (!string.IsNullOrEmpty(filial.novaSenhaGerencial))
                {
                    string senhaCriptografada = CriptografiaHelper.Sha1(filial.senhaGerencialAtual);

                    // When a hash is already stored, the SHA-1 of the supplied current password
                    // must equal it. When none is stored, the new password is set without
                    // comparing anything.
                    if (!string.IsNullOrWhiteSpace(local.loc_senhagerencial))
                    {
                        if (senhaCriptografada != local.loc_senhagerencial)
                        {
                            throw new Exception("A senha gerencial atual informada não corresponde a senha atual informada. Não foi possível alterar os dados da filial.");
                        }
                    }

                    // Only the SHA-1 hash of the new password is stored. ValidarSenhaGerencial
                    // later compares against this same hash form.
                    local.SetLoc_senhaGerencial(CriptografiaHelper.Sha1(filial.novaSenhaGerencial));
                }
            }

            #endregion

            #region GRAVAR ENDEREÇO (CEP, ESTADO, CIDADE, BAIRRO E LOGRADOURO)

            // The address lookups use separate contexts of their own, so nothing here is saved by
            // repLocal's commit.
            CepRepository repCep = new CepRepository(new MelbeTroContext());
            EstadoRepository repEstado = new EstadoRepository(new MelbeTroContext());
            CidadeRepository repCidade = new CidadeRepository(new MelbeTroContext());
            BairroRepository repBairro = new BairroRepository(new MelbeTroContext());

            Cep _cep = null;
            Estado _estado = null;
            Cidade _cidade = null;
            Bairro _bairro = null;

            if (string.IsNullOrEmpty(filial.endereco.cep_cep))
            {
                throw new Exception("CEP não informado!");
            }
            // The CEP lookup below compares against this normalised value, while cidadeApp.Incluir
            // receives the raw text as sent.
            string cep = TextoHelper.RetornaNumeros(filial.endereco.cep_cep);

            if (string.IsNullOrEmpty(filial.endereco.est_sigla))
            {
                throw new ArgumentException("UF do estado não informado!");
            }
            // The state must be found here, because the city lookup and creation below both read
            // _estado.est_id.
            _estado = repEstado.Buscar(e => e.est_sigla == filial.endereco.est_sigla);

            if (string.IsNullOrEmpty(filial.endereco.cid_descricao))
            {
                throw new ArgumentException("Cidade não informado!");
            }
            // City names are compared upper-cased on both sides and only within the selected
            // state, so "Campinas" and "CAMPINAS" resolve to the same row.
            _cidade = repCidade.Buscar(c => c.est_id == _estado.est_id && c.cid_descricao.ToUpper() == filial.endereco.cid_descricao.ToUpper());

            if (_cidade == null)
            {
                CidadeAppService cidadeApp = new CidadeAppService(null);
                // When no city info is sent, the new city is created with IBGE code 0.
                int codIBGE = filial.endereco.cidade_info == null ? 0 : filial.endereco.cidade_info.codigo_ibge;

                _cidade = cidadeApp.Incluir(_estado.est_id, filial.endereco.cid_descricao, codIBGE, filial.endereco.cep_cep);
            }

            // The CEP is matched by its code alone, not by city. An existing CEP row is reused
            // even if a different city was sent.
            _cep = repCep.Buscar(c => c.cep_cep.CodigoCep.Equals(cep));
            if (_cep == null)
            {
                CepAppService cepApp = new CepAppService(null);
                _cep = cepApp.Incluir(_cidade.cid_id, TextoHelper.RetornaNumeros(filial.endereco.cep_cep));
            }



            if (string.IsNullOrEmpty(filial.endereco.est_sigla))
            {
                throw new ArgumentException("UF do estado não informado!");
            }
            // _estado is looked up again by the same abbreviation. Its est_sigla is what the state
            // registration at 251 is built with.
            _estado = repEstado.Buscar(e => e.est_sigla == filial.endereco.est_sigla);

            // The neighbourhood is optional. When no name is given, _bairro stays null and
            // codigoBairro below is null, so the link is searched and created without a
            // neighbourhood.
            if (!string.IsNullOrEmpty(filial.endereco.bai_nome))
            {
                // Neighbourhoods are matched case-insensitively by name only, across all cities.
                _bairro = repBairro.Buscar(b => b.bai_nome.ToUpper() == filial.endereco.bai_nome.ToUpper());
                if (_bairro == null)
                {
                    BairroAppService bairroApp = new BairroAppService(null);
                    _bairro = bairroApp.Incluir(filial.endereco.bai_nome, true);
                }

            }

            LogradouroRepository repLogradouro = new LogradouroRepository(new MelbeTroContext());
            if (string.IsNullOrEmpty(filial.endereco.log_logradouro))
            {
                throw new ArgumentException("Logradouro não informado!");
            }
            // Streets are matched case-insensitively by name only. One street row can be shared by
            // many CEPs, and the link below ties it to a place.
            Logradouro logradouro = repLogradouro.Buscar(l => l.log_logradouro.ToUpper() == filial.endereco.log_logradouro.ToUpper());
            if (logradouro == null)
            {
                LogradouroAppService logradouroApp = new LogradouroAppService(null);
                logradouro = logradouroApp.Incluir(filial.endereco.log_logradouro);
            }

            LogradouroCidadeRepository repLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
            long? codigoBairro = _bairro?.bai_id;
            // The link is identified by CEP, neighbourhood and street together, and city is not
            // part of the match. A null codigoBairro matches only links that also have no
            // neighbourhood.
            LogradouroCidade logradouroCidade = repLogradouroCidade.Buscar(lc => lc.cep_id == _cep.cep_id && lc.bai_id == codigoBairro && lc.log_id == logradouro.log_id);
            if (logradouroCidade == null)
            {
                LogradouroCidadeAppService logradouroCidadeApp = new LogradouroCidadeAppService(null);
                // The city goes only into a newly created link. An existing link keeps whatever
                // city it already had.
                logradouroCidade = logradouroCidadeApp.Incluir(_cep.cep_id, logradouro.log_id, _cidade.cid_id, codigoBairro);

            }

            #endregion

            #region TROCAR FILIAL MATRIZ

            // With alteraMatriz set, every current head office of the company is demoted,
            // including this branch if it is one. The final flag is then whatever
            // filial.loc_matriz carries at 264.
            if (filial.alteraMatriz)
            {
                var locais = repLocal.Consultar(l => l.emp_id == codigoEmpresa && l.loc_matriz == true);
                // The matching head offices are reloaded through repLocal, so their flag changes
                // go out with the same Commit as the branch edit.
                if (locais.Count() > 0)
                {
                    foreach (Local l in locais)
                    {
                        Local _local = repLocal.BuscarPorId((int)l.loc_id);
                        _local.SetLoc_matriz(false);
                    }
                }
            }
            else
            {
                // Without alteraMatriz, the incoming head-office flag is forced off. For example,
                // sending loc_matriz true and alteraMatriz false saves the branch as a non-head
                // office.
                filial.loc_matriz = false;
            }

            #endregion

            #region REGIME TRIBUTARIO

            EmpresaRepository repEmpresa = new EmpresaRepository(new MelbeTroContext());
            Empresa dadosEmpresa = repEmpresa.BuscarPorId(codigoEmpresa);

            // The company's tax regime is updated through EmpresaAppService only when a value is
            // sent and it differs from the stored one. That change is saved separately from the
            // branch.
            if (filial.emp_regimeTributario != null && dadosEmpresa.emp_regimetributario != filial.emp_regimeTributario.key)
            {
                EmpresaAppService empresaApp = new EmpresaAppService(null);
                empresaApp.EditarRegimeTributario(codigoEmpresa, filial.emp_regimeTributario.key.Value);
            }

            #endregion

            #region EDITAR

            // The branch now points at the link resolved or created above.
            local.SetLcd_id(logradouroCidade.lcd_id);
            // A blank code falls back to the id as text. For example, loc_id 42 with an empty
            // loc_codigo saves "42".
            local.SetLoc_codigo(string.IsNullOrEmpty(filial.loc_codigo) ? Convert.ToString(filial.loc_id) : filial.loc_codigo);
            local.SetLoc_descricao(filial.loc_descricao);
            local.SetLoc_NomeFantasiaLocal(filial.loc_nomefantasia);

            // A missing state registration becomes an empty number. It is always paired with the
            // abbreviation of the state that was re-read above.
            InscricaoEstadual ie = new InscricaoEstadual(filial.loc_inscricaoestadual == null ? "" : TextoHelper.RetornaNumeros(filial.loc_inscricaoestadual.NumeroInscricaoEstadual), _estado.est_sigla);
            local.SetLoc_inscricaoEstadual(ie);

            local.SetLoc_inscricaoMunicipal(filial.loc_inscricaomunicipal);
            local.SetLoc_complemento(filial.loc_complemento);
            local.SetLoc_pontoReferencia(filial.loc_pontoreferencia);
            local.SetLoc_numeroEstabelecimento(filial.loc_numeroestabelecimento);
            // The phone numbers go through the same RetornaNumeros helper as the CEP before they
            // are stored.
            local.SetLoc_telefone(TextoHelper.RetornaNumeros(filial.loc_telefone));
            local.SetLoc_celular(TextoHelper.RetornaNumeros(filial.loc_celular));
            // A null e-mail or CPF object from the caller is turned into a value object built from
            // an empty string, not a null.
            Email email = new Email(filial.loc_email == null ? "" : filial.loc_email.Endereco);
            local.SetLoc_email(email);
            local.SetLoc_substitutoTributario(filial.loc_substitutotributario);
            local.SetLoc_ativo(filial.loc_ativo);
            local.SetLoc_matriz(filial.loc_matriz);
            local.SetLoc_numeroIdentRegistroEmpresa(filial.loc_numeroidentregistroempresa);
            local.SetLoc_numeroInscrJuntaComercial(filial.loc_numeroinscrjuntacomercial);
            local.SetLoc_dataInscricaoJuntaComercial(filial.loc_datainscricaojuntacomercial);
            local.SetLoc_responsavelEstabelecimento(filial.loc_responsavelestabelecimento);
            CPF cpf = new CPF(filial.loc_cpfresponsavel == null ? "" : filial.loc_cpfresponsavel.Numero);
            local.SetLoc_cpfResponsavel(cpf);


            //Projeto NFSe
            local.SetLoc_codigoAtividadeEconomica(filial.loc_codigoatividadeeconomica);
            local.SetLoc_numeroInscrSubstTributario(filial.loc_numeroinscrsubsttributario);
            local.SetLoc_percAliquotaIssqn(filial.loc_percaliquotaissqn);
            // The ISSQN requirement is stored as the selected key, or null when none was chosen.
            int? exigibilidadeIssqn = filial.loc_exigibilidadeissqn == null ? null : filial.loc_exigibilidadeissqn.key;
            local.SetLoc_exigibilidadeIssqn(exigibilidadeIssqn);
            local.SetLoc_incentivoFiscalIssqn(filial.loc_incentivofiscalissqn);

            //Nota fiscal consumidor
            local.SetLoc_tipoContribuinte(filial.loc_tipocontribuinte.key);

            #endregion

            // Saves the edited branch and any head-office demotions in one commit. The address
            // rows and the tax regime were already saved by their own services.
            repLocal.Editar(local);
            repLocal.Commit();

            return local;
        }

        /// <summary>
        /// Inclui uma nova filial
        /// </summary>
        /// <param name="filial">Dados da filial a ser incluída</param>
        /// <returns>Filial incluída</returns>
        public Local Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.Local filial)
        {
            // The new branch and any head-office demotions go through this repository. It is
            // committed once at 430, before the follow-up steps that need the new id.
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());
            EmpresaAppService appEmpresa = new EmpresaAppService(null);
            LocalPlanoAppService appLocalPlano = new LocalPlanoAppService();
            LocalConfigNfeAppService appLocalConfig = new LocalConfigNfeAppService(null);
            UsuarioAppService appUsuario = new UsuarioAppService(null);
            EstoqueAppService appEstoque = new EstoqueAppService(null);

            #region GRAVAR ENDEREÇO
            // Resolves or creates the address exactly as in Editar: state, city inside the state,
            // CEP by code, optional neighbourhood, street, and then the CEP/street/neighbourhood
            // link.
            CepRepository repCep = new CepRepository(new MelbeTroContext());
            EstadoRepository repEstado = new EstadoRepository(new MelbeTroContext());
            CidadeRepository repCidade = new CidadeRepository(new MelbeTroContext());
            BairroRepository repBairro = new BairroRepository(new MelbeTroContext());

            Cep _cep = null;
            Estado _estado = null;
            Cidade _cidade = null;
            Bairro _bairro = null;

            if (string.IsNullOrEmpty(filial.endereco.cep_cep))
            {
                throw new Exception("CEP não informado!");
            }
            string cep = TextoHelper.RetornaNumeros(filial.endereco.cep_cep);

            if (string.IsNullOrEmpty(filial.endereco.est_sigla))
            {
                throw new ArgumentException("UF do estado não informado!");
            }
            _estado = repEstado.Buscar(e => e.est_sigla == filial.endereco.est_sigla);

            if (string.IsNullOrEmpty(filial.endereco.cid_descricao))
            {
                throw new ArgumentException("Cidade não informado!");
            }
            _cidade = repCidade.Buscar(c => c.est_id == _estado.est_id && c.cid_descricao.ToUpper() == filial.endereco.cid_descricao.ToUpper());

            if (_cidade == null)
            {
                CidadeAppService cidadeApp = new CidadeAppService(null);
                int codIBGE = filial.endereco.cidade_info == null ? 0 : filial.endereco.cidade_info.codigo_ibge;

                _cidade = cidadeApp.Incluir(_estado.est_id, filial.endereco.cid_descricao, codIBGE, filial.endereco.cep_cep);
            }

            _cep = repCep.Buscar(c => c.cep_cep.CodigoCep.Equals(cep));
            if (_cep == null)
            {
                CepAppService cepApp = new CepAppService(null);
                _cep = cepApp.Incluir(_cidade.cid_id, TextoHelper.RetornaNumeros(filial.endereco.cep_cep));
            }



            if (string.IsNullOrEmpty(filial.endereco.est_sigla))
            {
                throw new ArgumentException("UF do estado não informado!");
            }
            _estado = repEstado.Buscar(e => e.est_sigla == filial.endereco.est_sigla);

            if (!string.IsNullOrEmpty(filial.endereco.bai_nome))
            {
                _bairro = repBairro.Buscar(b => b.bai_nome.ToUpper() == filial.endereco.bai_nome.ToUpper());
                if (_bairro == null)
                {
                    BairroAppService bairroApp = new BairroAppService(null);
                    _bairro = bairroApp.Incluir(filial.endereco.bai_nome, true);
                }

            }

            LogradouroRepository repLogradouro = new LogradouroRepository(new MelbeTroContext());
            if (string.IsNullOrEmpty(filial.endereco.log_logradouro))
            {
                throw new ArgumentException("Logradouro não informado!");
            }
            Logradouro logradouro = repLogradouro.Buscar(l => l.log_logradouro.ToUpper() == filial.endereco.log_logradouro.ToUpper());
            if (logradouro == null)
            {
                LogradouroAppService logradouroApp = new LogradouroAppService(null);
                logradouro = logradouroApp.Incluir(filial.endereco.log_logradouro);
            }

            LogradouroCidadeRepository repLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
            long? codigoBairro = _bairro?.bai_id;
            LogradouroCidade logradouroCidade = repLogradouroCidade.Buscar(lc => lc.cep_id == _cep.cep_id && lc.bai_id == codigoBairro && lc.log_id == logradouro.log_id);
            if (logradouroCidade == null)
            {
                LogradouroCidadeAppService logradouroCidadeApp = new LogradouroCidadeAppService(null);
                logradouroCidade = logradouroCidadeApp.Incluir(_cep.cep_id, logradouro.log_id, _cidade.cid_id, codigoBairro);

            }

            #endregion

            #region TROCAR FILIAL MATRIZ

            // When alteraMatriz is set, the company's current head offices are demoted here.
            // Whether the new branch becomes head office is decided later from its CNPJ, which
            // overwrites loc_matriz whatever was set on this line or by the caller.
            if (filial.alteraMatriz)
            {
                var locais = repLocal.Consultar(l => l.emp_id == codigoEmpresa && l.loc_matriz == true);
                if (locais.Count() > 0)
                {
                    foreach (Local l in locais)
                    {
                        Local _local = repLocal.BuscarPorId((int)l.loc_id);
                        _local.SetLoc_matriz(false);
                    }
                }
            }
            else
            {
                filial.loc_matriz = false;
            }

            #endregion

            // These value objects are built before the code and head-office flag, which both read
            // cnpj.Numero.
            CNPJ cnpj = new CNPJ(filial.loc_cnpj.Numero);
            Email email = new Email(filial.loc_email == null ? "" : filial.loc_email.Endereco);
            CPF cpf = new CPF(filial.loc_cpfresponsavel == null ? "" : filial.loc_cpfresponsavel.Numero);
            InscricaoEstadual ie = new InscricaoEstadual(filial.loc_inscricaoestadual == null ? "" : TextoHelper.RetornaNumeros(filial.loc_inscricaoestadual.NumeroInscricaoEstadual), _estado.est_sigla);

            //se a codigo da filial não for especificado, usar 4 ultimos digitos do cnpj
            string codigoLocal = string.IsNullOrWhiteSpace(filial.loc_codigo) ? Convert.ToString(cnpj.Numero).Substring(8, 4) : filial.loc_codigo;

            //caso o código do local seja 0001, marcar automaticamente a filial como Matriz
            filial.loc_matriz = Convert.ToString(cnpj.Numero).Substring(8, 4) == "0001" ? true : false;

            // The ISSQN requirement is stored as the chosen key, or null when none was given.
            int? exigibilidadeIssqn = filial.loc_exigibilidadeissqn == null ? null : filial.loc_exigibilidadeissqn.key;

            // The branch is created active and dated today. Its head-office flag comes from the
            // CNPJ check above, and lcd_id comes from the address link.
            Local local = new Local(filial.emp_id, codigoLocal, filial.loc_descricao, cnpj, ie, filial.loc_inscricaomunicipal, logradouroCidade.lcd_id, filial.loc_complemento, filial.loc_pontoreferencia, filial.loc_numeroestabelecimento, TextoHelper.RetornaNumeros(filial.loc_telefone), filial.loc_celular, email, filial.loc_substitutotributario, true, filial.loc_numeroidentregistroempresa, filial.loc_numeroinscrjuntacomercial, filial.loc_datainscricaojuntacomercial, filial.loc_responsavelestabelecimento, cpf, filial.loc_codigoatividadeeconomica, DateTime.Today, filial.loc_numeroinscrsubsttributario,
                filial.loc_matriz, filial.loc_percaliquotaissqn, exigibilidadeIssqn, filial.loc_incentivofiscalissqn, filial.loc_tipocontribuinte.key, false, null, filial.loc_nomefantasia, null);
            // Committing here makes local.loc_id available for the plan, NFe settings, user and
            // stock steps that follow.
            repLocal.Inserir(local);
            repLocal.Commit();

            #region Copiar locais pagamentos/taxas da filial matriz

            // The head office is looked up after the new branch is committed. If the new branch is
            // itself the head office, its plan lookup below can fail.
            Local matriz = appEmpresa.RetornaDadosMatriz(filial.emp_id);

            if (matriz != null)
            {
                LocalPlano locPlanos = appLocalPlano.RetornaPlanoAtual(matriz.loc_id);

                // A head office without a current plan raises this exception, but the new branch
                // has already been committed by then.
                if (locPlanos == null)
                {
                    throw new ArgumentException("Não foi possível encontrar o plano do local matriz!");
                }

                // The new branch gets the head office's plan, status, trial, validity, number of
                // terminals and subscription period, starting now.
                appLocalPlano.Incluir(locPlanos.pla_id, local.loc_id, locPlanos.lcp_ativo, locPlanos.lcp_periodoteste, DateTime.Now, locPlanos.lcp_validadeplano, locPlanos.lcp_numeropdvs, locPlanos.lcp_periodoassinatura);

            }
            // An NFe settings record is added for every new branch, whether or not a head office
            // was found.
            LocalConfigNfe localConfig = new MelbeTro.Domain.DTO.API.LocalConfigNfe();
            localConfig.loc_id = local.loc_id;
            localConfig.lcn_ambienteemissao = 1;
            appLocalConfig.Incluir(localConfig);

            #endregion

            #region RELACIONAR USUÁRIOS SUPORTE/ADMISTRADOR AO LOCAL
            // Support users are related to the new branch through UsuarioAppService, with its own
            // save.
            appUsuario.ralacionarUsuariosSuporteAoLocal(local.loc_id);
            #endregion

            #region INCLUIR REGISTROS DE ESTOQUE INICIAL
            // Opening stock records for the new branch are generated last.
            appEstoque.GerarRegistroEstoqueInicial(local.loc_id);
            #endregion

            return local;
        }



        /// <summary>
        /// Inclui uma nova filial para um migração de sistemas
        /// </summary>
        /// <returns>Filial incluída</returns>
        public Local Incluir(int codigoEmpresa, int codigoLogradouroCidade, string codigoLocal, string descricaoLocal, string cnpj, string siglaEstado, string inscricaoEstadual, string telefone, string numeroEstabelecimento, string complemento, string enderecoEmail, int tipoContribuinte)
        {
            // This form skips the address resolution and all of the follow-up steps. The caller
            // must supply an existing lcd_id, and no plan, NFe settings, users or stock are
            // created.
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());

            Email email = new Email(enderecoEmail);
            CNPJ _cnpj = new CNPJ(cnpj);
            CPF cpf = new CPF("");
            InscricaoEstadual ie = new InscricaoEstadual(TextoHelper.RetornaNumeros(inscricaoEstadual), siglaEstado);

            // Every branch created by this overload is active and flagged as head office, with an
            // empty CPF and blank municipal registration. The phone number is stored as given.
            Local local = new Local(
                codigoEmpresa, codigoLocal, descricaoLocal, _cnpj, ie, "", codigoLogradouroCidade, complemento, "",
                numeroEstabelecimento, telefone, "", email, false, true, "", "", null, "",
                cpf, "", DateTime.Today, "", true, null, null, false, tipoContribuinte, false, "", "", null);

            repLocal.Inserir(local);
            repLocal.Commit();

            return local;
        }

        /// <summary>
        /// Verifica se já existe alguma Matriz cadastrada para essa empresa
        /// </summary>
        /// <param name="codigoEmpresa">Codigo da empresa</param>
        /// <param name="cnpj">CNPJ da filial</param>
        /// <returns>Verifica se já existe alguma Matriz cadastrada</returns>
        public IQueryable<Local> verificaMatriz(int codigoEmpresa, string cnpj)
        {
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());
            // Returns a deferred query of active head offices of the company. An empty result
            // means none is registered yet.
            return repLocal.Consultar(l => l.emp_id == codigoEmpresa && l.loc_ativo == true && l.loc_matriz == true);
        }

        /// <summary>
        /// Retorna as filiais da empresa
        /// </summary>
        /// <param name="codigoEmpresa">Codigo da Empresa</param>
        /// <returns>Lista de filiais</returns>
        public IQueryable<Local> ListarFiliaisEmpresa(int codigoEmpresa, string filtro = null, bool apenasAtivas = false, string ordem = "+loc_codigo")
        {
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());

            // The four branches cover filtro present or absent and apenasAtivas on or off. Each
            // branch orders with OrdenarPor using the ordem text.
            if (!String.IsNullOrEmpty(filtro) && !apenasAtivas)
            {
                // The text matches a description substring, ignoring case, or a CNPJ only when
                // equal. For example, "12" finds "LOJA 12" but not a CNPJ that merely contains 12.
                return repLocal.Consultar(l => l.emp_id == codigoEmpresa && (l.loc_descricao.ToUpper().Contains(filtro.ToUpper()) || l.loc_cnpj.Numero == filtro)).OrdenarPor(ordem);
            }
            else if (!String.IsNullOrEmpty(filtro) && apenasAtivas)
            {
                return repLocal.Consultar(l => l.emp_id == codigoEmpresa && l.loc_ativo == true && (l.loc_descricao.ToUpper().Contains(filtro.ToUpper()) || l.loc_cnpj.Numero == filtro)).OrdenarPor(ordem);
            }
            else if (String.IsNullOrEmpty(filtro) && apenasAtivas)
            {
                return repLocal.Consultar(l => l.emp_id == codigoEmpresa && l.loc_ativo == true).OrdenarPor(ordem);
            }
            else
            {
                return repLocal.Consultar(l => l.emp_id == codigoEmpresa).OrdenarPor(ordem);

            }
        }

        /// <summary>
        /// Retorna a lista de filiais que um usuario seleciujo por codigo da empresa
        /// </summary>
        /// <param name="codigoUsuario">Codigo usuario</param>
        /// <param name="codigoEmpresa">Codigo da Empresa</param>
        /// <returns>Lista de filiais</returns>
        public IQueryable<Local> ListarLocalUsuario(long codigoUsuario, int codigoEmpresa)
        {
            UsuarioRepository usuarioRepo = new UsuarioRepository(new MelbeTroContext());
            // The user's Locais collection is loaded explicitly and then filtered in memory. The
            // returned IQueryable wraps that loaded list, not a database query.
            Usuario _usuario = usuarioRepo.Buscar(u => u.usu_id == codigoUsuario);

            usuarioRepo.carregarDadosRelacionados(_usuario, "Locais");

            // Only branches of the given company are kept, from those linked to the user.
            return _usuario.Locais.Where(l => l.emp_id == codigoEmpresa).AsQueryable();
        }

        /// <summary>
        /// Retorna a lista de filiais que um usuario seleciujo por codigo da empresa no Formato NewSelect + FILTRO
        /// </summary>
        /// <param name="codigoUsuario">Codigo usuario</param>
        /// <param name="codigoEmpresa">Codigo da Empresa</param>
        /// <returns>Lista de filiais no Formato NewSelect</returns>
        public IQueryable<Local> ListarLocalUsuarioNewSelect(long codigoUsuario, int codigoEmpresa, string filtro = null)
        {
            UsuarioRepository usuarioRepo = new UsuarioRepository(new MelbeTroContext());
            Usuario _usuario = usuarioRepo.Buscar(u => u.usu_id == codigoUsuario);
            usuarioRepo.carregarDadosRelacionados(_usuario, "Locais");

            if (!String.IsNullOrEmpty(filtro))
            {
                // Unlike ListarFiliaisEmpresa, the CNPJ is matched as a substring here. Because
                // this is in-memory LINQ, a null description or CNPJ number on a related branch
                // would throw.
                return _usuario.Locais.Where(l =>
                    l.emp_id == codigoEmpresa &&
                    (l.loc_descricao.ToUpper().Contains(filtro.ToUpper()) ||
                    l.loc_cnpj.Numero.Contains(filtro))
                    ).AsQueryable();
            }
            return _usuario.Locais.Where(l => l.emp_id == codigoEmpresa).AsQueryable();
        }

        /// <summary>
        /// Retorna a UF da filial da Nota
        /// </summary>
        public String RetornaUfLocal(long codigoLocal)
        {
            // The state is reached through the CEP's city (cep.cid_id), not the city stored on the
            // address link.
            string sql = "select est_sigla from estado, cidade, cep, logradourocidade, local";
            sql += " where estado.est_id = cidade.est_id and cidade.cid_id = cep.cid_id";
            sql += " and cep.cep_id = logradourocidade.cep_id and logradourocidade.lcd_id = local.lcd_id";
            // The id is appended as the text of a long, so only its decimal digits enter the
            // statement.
            sql += " and local.loc_id = " + codigoLocal.ToString();

            RepositoryBase<string> repBase = new RepositoryBase<string>(_contexto);
            // When no row is found, DefaultIfEmpty(null) makes FirstOrDefault return null instead
            // of throwing.
            return repBase.ComandoSql(sql).DefaultIfEmpty(null).FirstOrDefault();
        }

        public int RetornaEmpresaId(long localId)
        {
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());

            // A missing branch makes BuscarPorId yield null, and reading emp_id then throws.
            return repLocal.BuscarPorId(localId).emp_id;
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            // The rows are mapped straight into LocalPdvDTO, so the column aliases in the SQL must
            // match that DTO's property names.
            RepositoryBase<LocalPdvDTO> repBase = new RepositoryBase<LocalPdvDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // The left joins keep branches that have no parametroslocal or Bairro row, and those
            // columns come back null. The inner joins drop any branch whose address chain (link,
            // city, state, CEP, street) is incomplete.
            string sql = @"SELECT Local.loc_id, Local.loc_codigo, Local.loc_descricao, Local.loc_cnpj, Local.loc_inscricaoestadual, Local.loc_inscricaomunicipal, Cidade.cid_descricao as loc_cidade, Estado.est_sigla as loc_uf, Cep.cep_cep as loc_cep, Bairro.bai_nome as loc_bairro, Logradouro.log_logradouro as loc_logradouro, Local.loc_complemento, Local.loc_pontoreferencia, Local.loc_numeroestabelecimento, Local.loc_telefone, Local.loc_email, Local.loc_substitutotributario, Local.loc_numeroidentregistroempresa, Local.loc_cnaeprincipal, Local.loc_numeroinscrsubsttributario, Local.loc_matriz, Local.loc_percaliquotaissqn, Local.loc_exigibilidadeissqn, Local.loc_incentivofiscalissqn, Cidade.cid_ibge as loc_cidibge, Local.loc_tipocontribuinte, Local.loc_senhagerencial, Local.loc_nomefantasia, Local.loc_logo,Local.loc_razaosocial, parametroslocal.par_tipotef as loc_tipotef FROM Local  left JOIN parametroslocal ON (parametroslocal.loc_id = Local.loc_id)  INNER JOIN LogradouroCidade ON (LogradouroCidade.lcd_id = Local.lcd_id)  INNER JOIN Cidade ON (Cidade.cid_id = LogradouroCidade.cid_id)  INNER JOIN Estado ON (Estado.est_id = Cidade.est_id)  INNER JOIN Cep ON (Cep.cep_id = LogradouroCidade.cep_id)  LEFT JOIN Bairro ON (Bairro.bai_id = LogradouroCidade.bai_id)  INNER JOIN Logradouro ON (Logradouro.log_id = LogradouroCidade.log_id)  WHERE Local.emp_id = {0}";


            // Each value's position in parametros is its placeholder index, so the sync date added
            // here is {1}.
            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                // Only branches whose data_sincro is strictly after the given date are returned.
                // With no date, the whole company is returned.
                sql += " AND data_sincro > {1}";
            }

            return new RetornoSincroDTO()
            {
                dados = repBase.ComandoSql(sql, parametros),
                total = 1,
            };
        }

        public bool PossuiSenhaGerencial(long codigoLocal)
        {
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());

            // This returns true only when the branch exists and holds a non-empty stored hash.
            Local local = repLocal.BuscarPorId(codigoLocal);

            if ((local != null) && (!string.IsNullOrEmpty(local.loc_senhagerencial)))
            {
                return true;
            }

            return false;
        }

        public bool ValidarSenhaGerencial(long codigoLocal, string senhaGerencial)
        {
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());

            Local local = repLocal.BuscarPorId(codigoLocal);

            // The supplied password is hashed with SHA-1 and compared with the stored hash. A
            // missing branch, or one with no stored password, always returns false.
            if ((local != null) && (!string.IsNullOrEmpty(local.loc_senhagerencial)) && (CriptografiaHelper.Sha1(senhaGerencial) == local.loc_senhagerencial))
            {
                return true;
            }

            return false;
        }

    }
}
