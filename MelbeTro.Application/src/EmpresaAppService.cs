/*
 * Handles companies (Empresa) and their locations (Local) at the application level. It finds a
 * company's head office, lists the companies reachable through a user's locations, registers a new
 * company through a database function, activates that company for its first user, edits tax regime
 * and logo, packages company rows for sync downloads, e-mails the sales team about new plans and
 * loads a logo image for PDF output. Most methods build their repositories on a fresh
 * MelbeTroContext, so each call reads and commits on its own; only BuscarEmpresa(int) and
 * RetornaRegimeTributarioEmpresa use the instance context. During registration, Incluir writes the
 * company and then, for trial plans, calls enviarEmailVendedor, which reads the new rows back from
 * the database.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Usuario = MelbeTro.Domain.Entities.Usuario;
using ParametrosEmpresa = MelbeTro.Domain.DTO.API.ParametrosEmpresa;
using Local = MelbeTro.Domain.Entities.Local;

namespace MelbeTro.Application {
    /// <summary>
    /// Overrides DownloadDados from EntidadeDownloadAppService and implements IEmpresaAppService.
    /// </summary>
    public class EmpresaAppService : EntidadeDownloadAppService, IEmpresaAppService {
        /// <summary>
        /// Shared context, used only by BuscarEmpresa(int) and RetornaRegimeTributarioEmpresa;
        /// every other method opens its own context.
        /// </summary>
        MelbeTroContext _contexto;

        /// <summary>
        /// Passing a context lets the caller share one unit of work with this service; with null,
        /// the service creates its own context.
        /// </summary>
        public EmpresaAppService(MelbeTroContext contexto = null) {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Finds the location of the company whose loc_matriz flag is true, reading through a fresh
        /// context rather than _contexto.
        /// </summary>
        public Local RetornaDadosMatriz(int codigoEmpresa) {
            MelbeTroContext context = new MelbeTroContext();
            LocalRepository LocalRepositorio = new LocalRepository(context);
            return LocalRepositorio.Buscar(l => l.emp_id == codigoEmpresa && l.loc_matriz == true);
        }

        /// <summary>
        /// Runs raw SQL mapped to NovaEmpresaDTO, with the CNPJ bound to placeholder {0}. A row
        /// appears only when the main address links through LogradouroCidade, Cep, Cidade, Estado,
        /// Logradouro and Bairro, because those joins are INNER. A missing main phone still yields
        /// a row, with psc_numero empty.
        /// </summary>
        public IEnumerable<NovaEmpresaDTO> BuscarEmpresa(string cnpj) {
            RepositoryBase<NovaEmpresaDTO> retornoNovaEmpresaDTORepositorio = new RepositoryBase<NovaEmpresaDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(cnpj);
            string sql = @"SELECT Pessoa.pes_nome, PessoaJuridica.pej_nomefantasia, PessoaJuridica.pej_inscricaoestadual, LogradouroCidade.lcd_id, Cep.cep_cep, Cidade.cid_descricao, 
                      Estado.est_sigla, Logradouro.log_logradouro, Bairro.bai_nome, PessoaEndereco.pee_numero, PessoaEndereco.pee_complemento, PessoaTelefone.psc_numero 
                      FROM PessoaJuridica 
                      INNER JOIN Pessoa ON(PessoaJuridica.pes_id = Pessoa.pes_id) 
                      LEFT JOIN PessoaEndereco ON (Pessoa.pes_id = PessoaEndereco.pes_id AND PessoaEndereco.pee_enderecoprincipal = true) 
                      INNER JOIN LogradouroCidade ON (PessoaEndereco.lcd_id = LogradouroCidade.lcd_id) 
                      INNER JOIN Cep ON(LogradouroCidade.cep_id = Cep.cep_id) 
                      INNER JOIN Cidade ON(Cep.cid_id = Cidade.cid_id) 
                      INNER JOIN Estado ON(Cidade.est_id = Estado.est_id) 
                      INNER JOIN Logradouro ON(LogradouroCidade.log_id = Logradouro.log_id)
                      INNER JOIN Bairro ON(LogradouroCidade.bai_id = Bairro.bai_id) 
                      LEFT JOIN PessoaTelefone ON(Pessoa.pes_id = PessoaTelefone.pes_id AND PessoaTelefone.psc_principal = true) 
                      WHERE PessoaJuridica.pej_cnpj = {0}";
            // The parameter list fills the {0} placeholder in order, so the CNPJ is passed as a
            // parameter and not pasted into the SQL.
            return retornoNovaEmpresaDTORepositorio.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Returns each company that owns at least one of the user's locations exactly once,
        /// ordered by razão social.
        /// </summary>
        public IQueryable<Empresa> ListarEmpresasLocalUsuario(long codigoUsuario) {
            EmpresaRepository empresaRepositorio = new EmpresaRepository(new MelbeTroContext());
            UsuarioRepository usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());

            var usuario = usuarioRepositorio.Buscar(u => u.usu_id == codigoUsuario);
            // Locais is loaded explicitly after the user is fetched; the loop below reads that
            // collection.
            usuarioRepositorio.carregarDadosRelacionados(usuario, "Locais");

            var listaRetorno = new List<Empresa>();
            // Fetches each company only the first time its emp_id appears. For locations with
            // emp_id 3, 3 and 7, BuscarPorId runs twice and the list holds companies 3 and 7.
            foreach (var local in usuario.Locais)
                if ((listaRetorno?.Where(e => e.emp_id == local.emp_id).DefaultIfEmpty(null).FirstOrDefault() == null))
                    listaRetorno.Add(empresaRepositorio.BuscarPorId(local.emp_id));

            // The ordering runs in memory over a List wrapped as IQueryable, so callers composing
            // further queries do not reach the database.
            return listaRetorno.AsQueryable().OrderBy(o => o.emp_razaosocial);
        }
        /// <summary>
        /// Uses the same per-company dedupe, then keeps only active companies. When filtro is
        /// given, it also keeps only names that contain filtro in nome fantasia or razão social,
        /// ignoring case. No ordering is applied.
        /// </summary>
        public IQueryable<Empresa> ListarEmpresasLocalUsuarioNewSelect(long codigoUsuario, string filtro = null) {
            EmpresaRepository empresaRepositorio = new EmpresaRepository(new MelbeTroContext());
            UsuarioRepository usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());

            var usuario = usuarioRepositorio.Buscar(u => u.usu_id == codigoUsuario);
            usuarioRepositorio.carregarDadosRelacionados(usuario, "Locais");

            var listaRetorno = new List<Empresa>();
            foreach (var local in usuario.Locais)
                if ((listaRetorno?.Where(e => e.emp_id == local.emp_id).DefaultIfEmpty(null).FirstOrDefault() == null)) {
                    listaRetorno.Add(empresaRepositorio.BuscarPorId(local.emp_id));
                }

            if (!string.IsNullOrEmpty(filtro)) {
                // Upper-casing both sides makes the match case-insensitive: filtro "sul" matches a
                // razão social of "Casa Sul Ltda".
                listaRetorno = listaRetorno.Where(e => e.emp_ativa && ((e.emp_nomefantasia.ToUpper().Contains(filtro.ToUpper())) || (e.emp_razaosocial.ToUpper().Contains(filtro.ToUpper())))).ToList();
            } else {
                listaRetorno = listaRetorno.Where(e => e.emp_ativa).ToList();
            }
            return listaRetorno.AsQueryable();
        }

        /// <summary>
        /// Sets the active flag, saves it and returns the same entity instance that was edited.
        /// </summary>
        public Empresa AtivarEmpresa(int emp_id) {
            EmpresaRepository empresaRepositorio = new EmpresaRepository(new MelbeTroContext());
            Empresa emp = empresaRepositorio.BuscarPorId(emp_id);
            emp.SetEmp_ativa(true);
            empresaRepositorio.Editar(emp);
            empresaRepositorio.Commit();
            return emp;
        }

        /// <summary>
        /// Registers a company from a dynamic payload. It keeps only the digits of the document and
        /// phone fields, rejects a CNPJ that is already registered, maps the enums to text labels
        /// and calls p_grava_novaempresa. It then reads the new company and location ids from the
        /// function's "empresa|local" result.
        /// </summary>
        public RetornoNovaEmpresaDTO Incluir(dynamic empresa) {
            RepositoryBase<string> gravacaoNovaEmpresaRepositorio = new RepositoryBase<string>(new MelbeTroContext());

            int codigoPlanoEscolhido = 0;

            LocalRepository localRepositorio = new LocalRepository(new MelbeTroContext());
            // RetornaNumeros keeps only the digits, so masked input compares and stores the same
            // as plain digits.
            string _cnpj = TextoHelper.RetornaNumeros(empresa.loc_cnpj.Value);
            string ie = TextoHelper.RetornaNumeros((string)empresa.loc_inscricaoestadual.Value);
            string telefone = TextoHelper.RetornaNumeros((string)empresa.loc_telefone.Value);
            string celular = TextoHelper.RetornaNumeros((string)empresa.loc_celular.Value);
            // Phone numbers are cut to their first 11 digits; a 13-digit input keeps digits 1 to
            // 11.
            if (!string.IsNullOrEmpty(telefone) && telefone.Length > 11)
                telefone = telefone.Substring(0, 11);
            if (!string.IsNullOrEmpty(celular) && celular.Length > 11)
                celular = celular.Substring(0, 11);
            // A location that already has this CNPJ number stops registration with an exception
            // whose message goes back to the caller.
            if (localRepositorio.Consultar(l => l.loc_cnpj.Numero == _cnpj).DefaultIfEmpty(null).FirstOrDefault() != null)
                throw new Exception("O CNPJ informado já está cadastrado, Entre em contato com nosso suporte pelo telefone (11)5555-0100!");

            // The contributor type becomes a text label that is written into the SQL text as a
            // quoted literal; a value outside the four cases leaves it empty.
            string regt = "";
            switch ((TipoContribuinte)empresa.loc_tipoContribuinte) {
                case TipoContribuinte.Comercio: {
                        regt = "Comércio";
                        break;
                    }
                case TipoContribuinte.Industria: {
                        regt = "Indústria";
                        break;
                    }
                case TipoContribuinte.EquiparadoIndustria: {
                        regt = "Equiparado Indústria";
                        break;
                    }
                case TipoContribuinte.Servico: {
                        regt = "Serviço";
                        break;
                    }
            }

            // The tax regime is mapped to a label the same way and placed inside quotes in the
            // SQL; an unmatched value gives an empty string.
            string regimeTributarioFiscal = "";
            switch ((RegimeTributarioFiscal)empresa.regimeTributario) {
                case RegimeTributarioFiscal.SimplesNacional: {
                        regimeTributarioFiscal = "Simples Nacional";
                        break;
                    }
                case RegimeTributarioFiscal.SimplesNacionalExcessoSublimite: {
                        regimeTributarioFiscal = "Simples Nacional Excesso Sublimite";
                        break;
                    }

                case RegimeTributarioFiscal.RegimeNormal: {
                        regimeTributarioFiscal = "Regime Normal";
                        break;
                    }
            }

            // Empty complement or neighbourhood first becomes null, and the ?? "" below turns it
            // back into an empty string, so the function always receives text.
            string complemneto = string.IsNullOrEmpty((string)empresa.loc_complemento) ? null : (string)empresa.loc_complemento;
            string bairro = string.IsNullOrEmpty((string)empresa.bairro) ? null : (string)empresa.bairro;

            // A trial plan sends p_lcp_periodoteste true and p_lcp_validadeplanodias 15; otherwise
            // it sends false and 0.
            bool testeGratuito = false;
            if ((bool)empresa.planoSelecionado.testeGratuito) {
                testeGratuito = true;
                codigoPlanoEscolhido = 15;
            }
            // The order of this list defines placeholders {0} to {16}, so inserting an entry
            // shifts every later index. {0} (the e-mail) also fills p_loc_email, and {1} (the user
            // name) also fills p_loc_responsavelestabelecimento.
            List<object> parametros = new List<object>();
            parametros.Add((string)empresa.usu_email.Value ?? "");
            parametros.Add((string)empresa.usu_nome.Value ?? "");
            parametros.Add((string)empresa.emp_nomefantasia.Value ?? "");
            parametros.Add((string)empresa.emp_razaosocial.Value ?? "");
            // The city description from the CEP lookup becomes the location description ({4}).
            parametros.Add((string)empresa.cep.cid_descricao ?? "");
            parametros.Add(_cnpj ?? "");
            parametros.Add((string)empresa.cep.cep_cep ?? "");
            parametros.Add((string)empresa.logradouro.Value ?? "");
            parametros.Add(bairro ?? "");
            parametros.Add((string)empresa.planoSelecionado.plano.pla_nome ?? "");
            parametros.Add(ie ?? "");
            parametros.Add((string)empresa.cep.est_sigla ?? "");
            parametros.Add(complemneto ?? "");
            parametros.Add((string)empresa.loc_numeroestabelecimento.Value ?? "");
            parametros.Add(telefone ?? "");
            parametros.Add(celular ?? "");
            parametros.Add((string)empresa.loc_cpfresponsavel ?? "");

            // Calls the function with named arguments. Fixed values include clienteDoGestor 0,
            // gestor company and location 1, loc_ativo false and loc_matriz true, so the new
            // head-office location stays inactive until AtivarNovaEmpresa turns it on.
            // bool.ToString yields True or False, written unquoted.
            string sql = @"select p_grava_novaempresa (p_clienteDoGestor := 0, p_codigoEmpresaDoGestor := 1, p_codigoLocalDoGestor := 1, p_usu_email :={0}" +
          ", p_usu_senha := null,p_usu_nome :={1}" +
          ", p_emp_nomefantasia :={2}" +
          ", p_emp_razaosocial :={3}" +
          ", p_emp_regimetributario :='"
          + regimeTributarioFiscal + "'" +
          ", p_loc_descricao :={4}" +
          ", p_loc_cnpj :={5}" +
          ", p_cepLocal :={6}" +
          ", p_enderecoLocal :={7}" +
          ", p_bairroLocal :={8}" +
          ", p_planoLocal :={9}" +
          ", p_loc_inscricaoestadual :={10}" +
          ", p_loc_inscricaoestadual_UfEstado :={11}" +
            ", p_loc_inscricaomunicipal :=null, p_loc_complemento := {12}" +
            ", p_loc_pontoreferencia := null, p_loc_numeroestabelecimento :={13}" +
          ", p_loc_telefone :={14}" +
          ", p_loc_celular := {15}" +
          ", p_loc_email :={0}" +
          ", p_loc_substitutotributario := false, p_loc_ativo := false, p_loc_numeroidentregistroempresa := null,p_loc_numeroinscrjuntacomercial := null, p_loc_datainscricaojuntacomercial := null, p_loc_responsavelestabelecimento :={1}" +
          ", p_loc_cpfresponsavel := {16}" +
          ", p_loc_codigoatividadeeconomica := null, p_loc_numeroinscrsubsttributario := null, p_loc_matriz := true, p_loc_percaliquotaissqn := null, p_loc_exigibilidadeissqn := null, p_loc_incentivofiscalissqn := false,p_loc_tipocontribuinte := '"
          + regt + "'" +
          ", p_lcp_periodoteste := " + testeGratuito.ToString() +
          ", p_lcp_validadeplanodias := " + codigoPlanoEscolhido.ToString() +
          ", p_lcp_numeropdvs := " + ((int)empresa.planoSelecionado.plano.pla_numeropdvs).ToString() +
            ")";

            // The function returns one string; First takes it, and the whole call fails if no row
            // comes back.
            string retornoGravacao = ((IEnumerable<string>)gravacaoNovaEmpresaRepositorio.ComandoSql(sql, parametros)).First();
            // The result is split into "empresa|local": "42|108" gives company 42 and location
            // 108.
            var Split = retornoGravacao.ToString().Substring(0).Split('|');

            int codigoEmpresa = Split[0].ToInt();

            long codigoLocal = Split[1].ToLong();

            // The sales e-mail goes out only for trials and after the function has run, because
            // enviarEmailVendedor reloads company, location and plan from the database.
            if ((bool)empresa.planoSelecionado.testeGratuito)
                enviarEmailVendedor(codigoEmpresa);

            // The key is "<e-mail>|<company>|<location>" encoded with EncodeTo64, for example
            // "<e-mail>|42|108" before encoding.
            string[] strings = new string[] { (string)empresa.usu_email.Value, "|", codigoEmpresa.ToString(), "|", codigoLocal.ToString() };
            var strDados = String.Concat(strings);
            RetornoNovaEmpresaDTO novaEmpresaDTORetorno = new RetornoNovaEmpresaDTO {
                chave = strDados.EncodeTo64(),
                emp_id = codigoEmpresa,
                loc_id = codigoLocal,
                pla_id = (int)empresa.planoSelecionado.plano.pla_id
            };
            return novaEmpresaDTORetorno;
        }

        /// <summary>
        /// Activates a newly registered company. It decodes the password with DecodeFrom64, finds
        /// the user by e-mail and the company owned by that user's id, and refuses if the company
        /// is already active or has none of the user's locations. It then activates the company,
        /// the first matching location and the user, who becomes admin with a SHA-1 password. Empty
        /// arguments return false.
        /// </summary>
        public bool AtivarNovaEmpresa(string email, string senhaUsuario) {
            EmpresaRepository empresaRepositorio = new EmpresaRepository(new MelbeTroContext());
            UsuarioRepository usuarioRepositorio = new UsuarioRepository(new MelbeTroContext());
            LocalRepository localRepositorio = new LocalRepository(new MelbeTroContext());
            if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(senhaUsuario)) {
                string senha = senhaUsuario.DecodeFrom64();
                Usuario usuario = usuarioRepositorio.Buscar(u => u.usu_email.Endereco == email);
                Empresa empresa = empresaRepositorio.Buscar(e => e.usu_id == usuario.usu_id);
                // An already active company returns false, so running activation again changes
                // nothing.
                if (empresa.emp_ativa)
                    return false;
                bool existeLocal = false;
                long codigoLocal = 0;
                usuarioRepositorio.carregarDadosRelacionados(usuario, "Locais");

                // codigoLocal keeps the first location of this company in the user's list;
                // existeLocal records whether there was any at all.
                foreach (var loc in usuario.Locais.Where(e => e.emp_id == empresa.emp_id)) {
                    if (codigoLocal == 0)
                        codigoLocal = loc.loc_id;
                    existeLocal = true;
                }
                if (existeLocal == false)
                    return false;

                // This holds whenever the company came from the lookup above, since that lookup
                // searched by this user's id.
                if (empresa.usu_id == usuario.usu_id) {
                    // Company, location and user are committed one at a time, so a failure in a
                    // later step leaves the earlier changes saved.
                    empresa.SetEmp_ativa(true);
                    empresaRepositorio.Editar(empresa);
                    empresaRepositorio.Commit();
                    // The long location id is narrowed with Convert.ToInt32 before the lookup.
                    Local local = localRepositorio.BuscarPorId(Convert.ToInt32(codigoLocal));
                    local.SetLoc_ativo(true);
                    localRepositorio.Editar(local);
                    localRepositorio.Commit();
                    usuario.SetUsu_Ativo(true);
                    usuario.SetUsu_Admin(true);
                    // Stores the CriptografiaHelper.Sha1 result of the decoded password, not the
                    // Base64 text that was received.
                    usuario.SetUsu_Senha(CriptografiaHelper.Sha1(senha));
                    usuarioRepositorio.Editar(usuario);
                    usuarioRepositorio.Commit();
                    return true;
                } else {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// This overload reads through the instance context, so the entity it returns is tracked
        /// there.
        /// </summary>
        public Empresa BuscarEmpresa(int codigoEmpresa) {
            EmpresaRepository empresaRepositorio = new EmpresaRepository(_contexto);
            return empresaRepositorio.BuscarPorId(codigoEmpresa);
        }

        /// <summary>
        /// Returns null when the location does not exist; otherwise it loads the Empresa navigation
        /// explicitly and returns it.
        /// </summary>
        public Empresa RetornaEmpresaDoLocal(long codigoLocal) {
            LocalRepository localRepositorio = new LocalRepository(new MelbeTroContext());

            var local = localRepositorio.BuscarPorId(codigoLocal);
            if (local == null)
                return null;

            localRepositorio.carregarEntidadeRelacionada(local, "Empresa");
            return local.Empresa;
        }

        /// <summary>
        /// Always returns true; an unknown company id leaves the database untouched.
        /// </summary>
        public bool EditarRegimeTributario(int codigoEmpresa, int regimeTributario) {
            EmpresaRepository empresaRepositorio = new EmpresaRepository(new MelbeTroContext());

            var empresa = empresaRepositorio.BuscarPorId(codigoEmpresa);

            if (empresa != null) {
                empresa.SetEmp_regimeTributario(regimeTributario);

                empresaRepositorio.Editar(empresa);
                empresaRepositorio.Commit();
            }

            return true;
        }

        /// <summary>
        /// Replaces the logo only when emp_logo is non-empty, after passing it through
        /// GetFileContentFromBase64String and decoding it to bytes. Regime, fiscal framing and both
        /// names are always overwritten. Returns true even when the company does not exist.
        /// </summary>
        public bool Editar(int codigoEmpresa, ParametrosEmpresa parametros) {
            EmpresaRepository empresaRepositorio = new EmpresaRepository(new MelbeTroContext());

            var empresa = empresaRepositorio.BuscarPorId(codigoEmpresa);

            if (empresa != null) {
                if (!string.IsNullOrEmpty(parametros.emp_logo)) {
                    byte[] imagem = Convert.FromBase64String(Base64Helper.GetFileContentFromBase64String(parametros.emp_logo));
                    empresa.SetEmp_logo(imagem);
                }
                empresa.SetEmp_regimeTributario(parametros.emp_regimetributario);
                empresa.SetEmp_enquadramentoFiscal(parametros.emp_enquadramentofiscal);
                empresa.SetEmp_nomeFantasia(parametros.emp_nomefantasia);
                empresa.SetEmp_razaoSocial(parametros.emp_razaosocial);

                empresaRepositorio.Editar(empresa);
                empresaRepositorio.Commit();
            }

            return true;
        }

        public int RetornaRegimeTributarioEmpresa(int codigoEmpresa) {
            EmpresaRepository empresaRepositorio = new EmpresaRepository(_contexto);
            // Reads through the instance context and expects the company to exist.
            return empresaRepositorio.BuscarPorId(codigoEmpresa).emp_regimetributario;
        }

        /// <summary>
        /// Without dataSincro it returns the company row unconditionally; with a date it returns
        /// the row only if its data_sincro is later. total is fixed at 1 because at most one
        /// company matches the id.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0) {
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            EmpresaRepository _Repositorio = new EmpresaRepository(new MelbeTroContext());
            if (!dataSincro.HasValue) {
                retorno.dados = _Repositorio.Consultar(e => e.emp_id == codigoEmpresa);
            } else {
                retorno.dados = _Repositorio.Consultar(e => e.emp_id == codigoEmpresa && e.data_sincro > dataSincro);
            }
            retorno.total = 1;
            return retorno;
        }

        /// <summary>
        /// An empty logo string skips all work and still returns true.
        /// </summary>
        public bool EditarLogoEmpresa(int emp_id, string logo) {
            if (!string.IsNullOrEmpty(logo)) {
                byte[] imagem = Convert.FromBase64String(Base64Helper.GetFileContentFromBase64String(logo));
                EmpresaRepository empresaRepositorio = new EmpresaRepository(new MelbeTroContext());
                var empresa = empresaRepositorio.BuscarPorId(emp_id);
                empresa.SetEmp_logo(imagem);
                empresaRepositorio.Editar(empresa);
                empresaRepositorio.Commit();
            }
            return true;
        }

        /// <summary>
        /// Builds an HTML notice for the sales team from the company, a location found by emp_id,
        /// that location's LocalPlano and the plan, then sends it through EnviaEmailAppService.
        /// </summary>
        public void enviarEmailVendedor(long idEmpresa) {
            var empresaRepositorio = new EmpresaRepository(new MelbeTroContext());
            Empresa empresa = empresaRepositorio.BuscarPorId(idEmpresa);
            var localRepositorio = new LocalRepository(new MelbeTroContext());
            // Buscar picks a location of the company; a company created by Incluir has exactly
            // one.
            Local local = localRepositorio.Buscar(loc => loc.emp_id == empresa.emp_id);

            LocalPlanoRepository localPlanoRepository = new LocalPlanoRepository(new MelbeTroContext());
            LocalPlano localPlano = localPlanoRepository.Buscar(lcp => lcp.loc_id == local.loc_id);

            PlanoRepository plano = new PlanoRepository(new MelbeTroContext());
            Plano plan = plano.BuscarPorId(localPlano.pla_id);

            // The standard body includes the plan name and price, formatted with the default
            // decimal ToString.
            string conteudoEmail = "Olá, o Cliente <strong>" + empresa.emp_nomefantasia + "</strong>! <br>Razão Social: " + empresa.emp_razaosocial + "<br> CNPJ: " +
                local.loc_cnpj.Numero + "<br> IE: " + local.loc_inscricaoestadual.NumeroInscricaoEstadual + "<br> Fone: " + local.loc_telefone + "<br> e-mail: " +
                local.loc_email.Endereco + "Acabou de realizar a aquisição do plano: " + plan.pla_nome + "<br>no valor de R$: " + plan.pla_valor.ToString();

            // Trial plans replace the body with text that names the plan but leaves out the price.
            if (localPlano.lcp_periodoteste) {
                conteudoEmail = "Olá, o Cliente <strong>" + empresa.emp_nomefantasia + "</strong>! <br>Razão Social: " + empresa.emp_razaosocial + "<br> CNPJ: " +
                local.loc_cnpj.Numero + "<br> IE: " + local.loc_inscricaoestadual.NumeroInscricaoEstadual + "<br> Fone: " + local.loc_telefone + "<br> e-mail: " +
                local.loc_email.Endereco + "Acabou de realizar a aquisição do plano em período de teste: " + plan.pla_nome;
            }

            string titulo = "Aquisição de Plano";
            // The attachment list is empty but is still passed to the sender.
            List<ArquivoAnexoEmail> arquivoAnexo = new List<ArquivoAnexoEmail>();

            EnviaEmailAppService enviaEmailAppService = new EnviaEmailAppService();
            // The message always goes to two fixed sales addresses.
            List<string> listaEmails = new List<string>();
            string emailVendedor;
            emailVendedor = "comercial@vendas.example";
            listaEmails.Add(emailVendedor);
            emailVendedor = "vendedor@vendas.example";
            listaEmails.Add(emailVendedor);

            enviaEmailAppService.EnviarEmailMelbeTro(titulo, conteudoEmail, true, listaEmails, arquivoAnexo);
        }

        /// <summary>
        /// Returns a logo for PDF use, matching the location by the digits of the CNPJ. The
        /// location's own logo takes priority; the company logo is used only when the location's
        /// logo is null.
        /// </summary>
        public iTextSharp.text.Image retornaLogoMarca(string cnpjLocal) {
            iTextSharp.text.Image img = null;
            try {
                CNPJ _cnpj = new CNPJ(cnpjLocal);
                LocalRepository localRepositorio = new LocalRepository(new MelbeTroContext());
                var local = localRepositorio.Buscar(loc => loc.loc_cnpj.Numero.Equals(_cnpj.Numero));
                // A location logo that is non-null but empty does not fall back to the company
                // logo, so the result is null.
                if (local.loc_logo != null) {
                    if (local.loc_logo.Length > 0) {
                        try {
                            // Bytes that iTextSharp cannot read as an image give null instead of
                            // an exception.
                            img = iTextSharp.text.Image.GetInstance(local.loc_logo);
                        } catch (Exception) {
                            img = null;
                        }
                    }
                } else {
                    var empresaRepositorio = new EmpresaRepository(new MelbeTroContext());
                    Empresa empresa = empresaRepositorio.BuscarPorId(local.emp_id);
                    if (empresa.emp_logo != null) {
                        if (empresa.emp_logo.Length > 0) {
                            try {
                                img = iTextSharp.text.Image.GetInstance(empresa.emp_logo);
                            } catch (Exception) {
                                img = null;
                            }
                        }
                    }
                }
                return img;
            } catch (Exception) {
                return img;
            }
        }
    }
}
