/*
 * Keeps, per user, company and page name, a MongoDB record whose pru_permissoes field is JSON text
 * holding API controller methods and page elements with access flags. Group assignment merges a
 * group's JSON into each member's existing record, while direct assignment replaces a user's
 * record content with the incoming JSON. Both paths read through Listar and write through Incluir
 * or Editar, re-serializing the result as a one-element JSON array. The Listar overload that takes
 * a local also reshapes the stored JSON and restricts it when the local is inactive.
 * ListarPermissoesPaginas builds the list of assignable permissions by downloading each page of
 * the user's plan and scanning its markup for permission markers.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;

namespace MelbeTro.Application
{
    /// <summary>
    /// Holds no fields: each data method opens its own MongoDbRepository, so calls share nothing
    /// but the stored records.
    /// </summary>
    public class PermissaoUsuarioAppService : IPermissaoUsuarioAppService
    {
        /// <summary>
        /// Atribui as permissões do grupo de usuario para os usuarios que fazem parte do grupo.
        /// </summary>
        /// <param name="grupoUsuario">Dados do grupo de usuario cadastrado.</param>
        /// <param name="listaPermissaoGrupo">A lista de permissões do grupo de usuario.</param>
        public void AtribuirPermissoesDoGrupoParaUsuario(GrupoUsuario grupoUsuario, List<PermissaoGrupo> listaPermissaoGrupo)
        {
            //percorrer todos os id dos usuarios cadastrados no grupo.
            foreach (Usuario usuario in grupoUsuario.Usuario)
            {
                //para cada id de usuario percorrer a lista de itens a permissoes para as paginas
                foreach (PermissaoGrupo permissaoGrupo in listaPermissaoGrupo)
                {
                    //buscar as permissoes do usuario que ele recebeu da administração
                    PermissaoUsuario permissaoUsuario = Listar(usuario.usu_id, grupoUsuario.emp_id, permissaoGrupo.prg_nome).FirstOrDefault();

                    //se o usuario nao tiver permissao para a pagina 
                    if (permissaoUsuario == null)
                    {
                        // No record yet for this user, company and page, so the group's JSON is
                        // stored unchanged; Incluir copies the fields again and takes the company
                        // from its first argument.
                        PermissaoUsuario novaPermissao = new PermissaoUsuario();
                        novaPermissao.usu_id = usuario.usu_id;
                        novaPermissao.emp_id = grupoUsuario.emp_id;
                        novaPermissao.pru_nome = permissaoGrupo.prg_nome;
                        novaPermissao.pru_permissoes = permissaoGrupo.prg_permissoes;
                        Incluir(grupoUsuario.emp_id, novaPermissao);
                    }
                    else
                    {
                        // Both JSON strings must be arrays with at least one element, and only the
                        // first element is used; an empty array makes the indexer throw, which
                        // ends the whole assignment for the remaining users and pages.
                        PermissoesUsuario usuarioJson = JsonConvert.DeserializeObject<List<PermissoesUsuario>>(permissaoGrupo.prg_permissoes)[0];
                        PermissoesUsuario usuarioExistenteJson = JsonConvert.DeserializeObject<List<PermissoesUsuario>>(permissaoUsuario.pru_permissoes)[0];

                        //percorrer as apis do usuario administrador
                        foreach (PermissoesUsuarioApi permissaoApi in usuarioExistenteJson.api)
                        {
                            //Procuramos se tem
                            PermissoesUsuarioApi api = usuarioJson.api.Find(a => a.controller == permissaoApi.controller);

                            // Controllers present on both sides are merged method by method: the
                            // group's access value overwrites the user's, and methods only the
                            // group has are appended. Example: user Cliente {Incluir:true} with
                            // group Cliente {Incluir:false, Editar:true} ends as {Incluir:false,
                            // Editar:true}.
                            if (api != null && !string.IsNullOrEmpty(api.controller))
                            {
                                foreach (MetodosPermissaoUsuarioApi metodosApi in api.metodos)
                                {
                                    // Methods are matched by nome only, so a method name repeated
                                    // in the user's list has only its first entry updated.
                                    MetodosPermissaoUsuarioApi metodosPermissaoUsuarioApi = permissaoApi.metodos
                                        .Find(m => m.nome == metodosApi.nome);

                                    if (metodosPermissaoUsuarioApi != null)
                                        metodosPermissaoUsuarioApi.acesso = metodosApi.acesso;
                                    else
                                        permissaoApi.metodos.Add(metodosApi);
                                }
                            }
                        }

                        // Controllers that only the group has are added in a separate pass,
                        // because adding them inside the previous foreach would change the list
                        // being enumerated, which List<T> rejects with an exception.
                        foreach (PermissoesUsuarioApi apiGrupo in usuarioJson.api)
                            if (usuarioExistenteJson.api.Find(a => a.controller == apiGrupo.controller) == null)
                                usuarioExistenteJson.api.Add(apiGrupo);

                        //percorrer as paginas do usuario administrador
                        foreach (PermissoesUsuarioSistema permissaoSistema in usuarioExistenteJson.sistema)
                        {
                            //Procuramos se tem
                            PermissoesUsuarioSistema sistema = usuarioJson.sistema.Find(a => a.rota == permissaoSistema.rota);

                            // Pages are matched by rota; when the group has the page, its
                            // page-level acesso replaces the user's before the elements are merged
                            // the same way as API methods, keyed by metodo.
                            if (sistema != null && !string.IsNullOrEmpty(sistema.rota))
                            {
                                //ele tem a página então se não substitui a nova pois o grupo está sendo atribuido a um usuario que já pertence ao grupo
                                //que já está operando
                                //substitui o acesso a página
                                permissaoSistema.acesso = sistema.acesso;

                                //percorrer os elementos da pagina
                                foreach (ElementosPermissaoUsuarioSistema elemetosSistema in sistema.elementos)
                                {
                                    //Se o elmemento da pagina for igual ao que é permitido no grupo eu substituo o acesso para false
                                    //caso nao adicionamos o elemento nas permissoes.
                                    ElementosPermissaoUsuarioSistema element = permissaoSistema.elementos
                                        .Find(m => m.metodo == elemetosSistema.metodo);

                                    if (element != null)
                                        element.acesso = elemetosSistema.acesso;
                                    else
                                        permissaoSistema.elementos.Add(elemetosSistema);
                                }
                            }
                        }

                        // Pages only the group has are appended after enumeration for the same
                        // reason as the controller pass above.
                        foreach (PermissoesUsuarioSistema sistemaGrupo in usuarioJson.sistema)
                            if (usuarioExistenteJson.sistema.Find(s => s.rota == sistemaGrupo.rota) == null)
                                usuarioExistenteJson.sistema.Add(sistemaGrupo);

                        // Carries only the name and JSON, which are the only two members Editar
                        // reads from its dynamic argument.
                        PermissaoUsuario permissaoUsuarioAlterar = new PermissaoUsuario();

                        permissaoUsuarioAlterar.pru_nome = permissaoUsuario.pru_nome;

                        List<PermissoesUsuario> listaPermissoesUsuario = new List<PermissoesUsuario>();

                        PermissoesUsuario pu = new PermissoesUsuario();

                        List<PermissoesUsuarioApi> listaPermissoesApiUsuario = new List<PermissoesUsuarioApi>();

                        // Rebuilds the merged API list as fresh objects, dropping any controller
                        // with a null or empty name, so entries without a key never reach storage.
                        foreach (PermissoesUsuarioApi permissaoApi in usuarioExistenteJson.api)
                        {
                            if (!string.IsNullOrEmpty(permissaoApi.controller))
                            {

                                PermissoesUsuarioApi novaPermissaoApi = new PermissoesUsuarioApi();
                                novaPermissaoApi.controller = permissaoApi.controller;

                                List<MetodosPermissaoUsuarioApi> listaMetodos = new List<MetodosPermissaoUsuarioApi>();

                                foreach (MetodosPermissaoUsuarioApi metodosApi in permissaoApi.metodos)
                                {
                                    MetodosPermissaoUsuarioApi metodo = new MetodosPermissaoUsuarioApi();
                                    metodo.nome = metodosApi.nome;
                                    metodo.acesso = metodosApi.acesso;
                                    listaMetodos.Add(metodo);
                                }

                                novaPermissaoApi.metodos = listaMetodos;
                                listaPermissoesApiUsuario.Add(novaPermissaoApi);
                            }
                        }

                        //Listas de permissao da pagina
                        List<PermissoesUsuarioSistema> listaPermissoesUsuarioPagina = new List<PermissoesUsuarioSistema>();

                        //Lista de permissoes das páginas para uma permissao
                        foreach (PermissoesUsuarioSistema permissaoSistema in usuarioExistenteJson.sistema)
                        {
                            // Same rebuild for pages: entries with a null or empty rota are
                            // dropped, while their elements are copied as metodo/acesso pairs.
                            if (!string.IsNullOrEmpty(permissaoSistema.rota))
                            {
                                PermissoesUsuarioSistema novaPermissao = new PermissoesUsuarioSistema();

                                novaPermissao.acesso = permissaoSistema.acesso;
                                novaPermissao.rota = permissaoSistema.rota;

                                List<ElementosPermissaoUsuarioSistema> listaElementosPagina = new List<ElementosPermissaoUsuarioSistema>();

                                foreach (ElementosPermissaoUsuarioSistema elementosSistema in permissaoSistema.elementos)
                                {
                                    ElementosPermissaoUsuarioSistema novoElemento = new ElementosPermissaoUsuarioSistema();
                                    novoElemento.metodo = elementosSistema.metodo;
                                    novoElemento.acesso = elementosSistema.acesso;
                                    listaElementosPagina.Add(novoElemento);
                                }

                                novaPermissao.elementos = listaElementosPagina;

                                listaPermissoesUsuarioPagina.Add(novaPermissao);
                            }
                        }

                        pu.api = listaPermissoesApiUsuario;
                        pu.sistema = listaPermissoesUsuarioPagina;
                        // Wrapping the single PermissoesUsuario in a list keeps the stored format
                        // as an array, the shape that the [0] reads above expect on the next
                        // assignment.
                        listaPermissoesUsuario.Add(pu);

                        permissaoUsuarioAlterar.pru_permissoes = JsonConvert.SerializeObject(listaPermissoesUsuario);

                        // Updates the existing record by its Id; user and company stay as they
                        // were, since Editar changes only name and permissions.
                        Editar(permissaoUsuario.Id, permissaoUsuarioAlterar);
                    }
                }
            }
        }

        /// <summary>
        /// Atribui as permissões de paginas para o usuario no banco de dados.
        /// </summary>
        /// <param name="codigoUsuario">Codigo do usuario que terá as permissões atribuídas.</param>
        /// <param name="listaPermissaoUsuario">Lista com as permissões de acesso do usuario.</param>
        public void AtribuirPermissoesParaUsuario(int codigoEmpresa, long codigoUsuario, List<PermissaoUsuario> listaPermissaoUsuario)
        {
            //para cada item para as paginas que o usuario será atribuído percorro
            foreach (PermissaoUsuario item in listaPermissaoUsuario)
            {
                //buscar as permissoes do usuario que ele recebeu da administração
                PermissaoUsuario permissaoUsuario = Listar(codigoUsuario, codigoEmpresa, item.pru_nome).FirstOrDefault();


                //se o usuario nao tiver permissao para a pagina 
                if (permissaoUsuario == null)
                {
                    // New record built from the parameters rather than from the item, so usu_id
                    // and emp_id inside the incoming item are ignored.
                    PermissaoUsuario novaPermissao = new PermissaoUsuario();
                    novaPermissao.usu_id = codigoUsuario;
                    novaPermissao.emp_id = codigoEmpresa;
                    novaPermissao.pru_nome = item.pru_nome;
                    novaPermissao.pru_permissoes = item.pru_permissoes;
                    Incluir(codigoEmpresa, novaPermissao);
                }
                else
                {
                    //se ele já tem atribuida
                    //add as novas

                    //passo a permissao nova para ser adicionada
                    PermissoesUsuario permissoesJson = JsonConvert.DeserializeObject<List<PermissoesUsuario>>(item.pru_permissoes)[0];

                    // Unlike the group path, the existing record's content is discarded: the
                    // stored JSON becomes the incoming JSON, only filtered. The name is taken from
                    // the incoming item, so a case-only difference from the stored name, which
                    // Listar matches case-insensitively, changes the stored casing.
                    PermissaoUsuario permissaoUsuarioAlterar = new PermissaoUsuario();

                    permissaoUsuarioAlterar.pru_nome = item.pru_nome;

                    List<PermissoesUsuario> listaPermissoesUsuario = new List<PermissoesUsuario>();

                    PermissoesUsuario pu = new PermissoesUsuario();

                    List<PermissoesUsuarioApi> listaPermissoesApiUsuario = new List<PermissoesUsuarioApi>();

                    // Controllers with a null or empty name are dropped; each method is copied as
                    // a new nome/acesso pair.
                    foreach (PermissoesUsuarioApi permissaoApi in permissoesJson.api)
                    {
                        if (!string.IsNullOrEmpty(permissaoApi.controller))
                        {

                            PermissoesUsuarioApi novaPermissaoApi = new PermissoesUsuarioApi();
                            novaPermissaoApi.controller = permissaoApi.controller;

                            List<MetodosPermissaoUsuarioApi> listaMetodos = new List<MetodosPermissaoUsuarioApi>();

                            foreach (MetodosPermissaoUsuarioApi metodosApi in permissaoApi.metodos)
                            {
                                MetodosPermissaoUsuarioApi metodo = new MetodosPermissaoUsuarioApi();
                                metodo.nome = metodosApi.nome;
                                metodo.acesso = metodosApi.acesso;
                                listaMetodos.Add(metodo);
                            }

                            novaPermissaoApi.metodos = listaMetodos;
                            listaPermissoesApiUsuario.Add(novaPermissaoApi);
                        }
                    }

                    //Listas de permissao da pagina
                    List<PermissoesUsuarioSistema> listaPermissoesUsuarioSistema = new List<PermissoesUsuarioSistema>();

                    //Lista de permissoes das páginas para uma permissao
                    foreach (PermissoesUsuarioSistema permissaoSistema in permissoesJson.sistema)
                    {
                        // Pages with a null or empty rota are dropped, with their elements copied
                        // the same way.
                        if (!string.IsNullOrEmpty(permissaoSistema.rota))
                        {
                            PermissoesUsuarioSistema novaPermissao = new PermissoesUsuarioSistema();

                            novaPermissao.acesso = permissaoSistema.acesso;
                            novaPermissao.rota = permissaoSistema.rota;

                            List<ElementosPermissaoUsuarioSistema> listaElementosPagina = new List<ElementosPermissaoUsuarioSistema>();

                            foreach (ElementosPermissaoUsuarioSistema elementosSistema in permissaoSistema.elementos)
                            {
                                ElementosPermissaoUsuarioSistema novoElemento = new ElementosPermissaoUsuarioSistema();
                                novoElemento.metodo = elementosSistema.metodo;
                                novoElemento.acesso = elementosSistema.acesso;
                                listaElementosPagina.Add(novoElemento);
                            }

                            novaPermissao.elementos = listaElementosPagina;
                            listaPermissoesUsuarioSistema.Add(novaPermissao);
                        }
                    }

                    pu.api = listaPermissoesApiUsuario;
                    pu.sistema = listaPermissoesUsuarioSistema;
                    listaPermissoesUsuario.Add(pu);

                    // Saved as a one-element array, matching the format written by the group
                    // assignment.
                    permissaoUsuarioAlterar.pru_permissoes = JsonConvert.SerializeObject(listaPermissoesUsuario);

                    Editar(permissaoUsuario.Id, permissaoUsuarioAlterar);
                }
            }
        }

        /// <summary>
        /// Busca uma permissão do usuario por id.
        /// </summary>
        /// <param name="idPermissaoUsuario">Id de busca de permissão de usuario.</param>
        /// <returns>Retorna uma PermissaoUsuario encontrada.</returns>
        public PermissaoUsuario BuscarPorId(Guid idPermissaoUsuario)
        {
            // Opens a new repository on each call; the lookup is by the record's Guid Id only,
            // with no user or company filter.
            var _repository = new MongoDbRepository<PermissaoUsuario>();
            return _repository.RetornarPorId(idPermissaoUsuario);
        }

        /// <summary>
        /// Editar as informações de uma PermissaoUsuario
        /// </summary>
        /// <param name="idPermissaoUsuario">Id para ser alterada.</param>
        /// <param name="dadosPermissaoUsuario">Json dos dados para serem alterados</param>
        /// <returns>Retorna a PermissaoUsuario alterada.</returns>
        public PermissaoUsuario Editar(Guid idPermissaoUsuario, dynamic dadosPermissaoUsuario)
        {
            // Loads the stored record and overwrites only pru_nome and pru_permissoes, so usu_id
            // and emp_id never change here; the argument is dynamic, so any object exposing those
            // two members is accepted.
            var _repository = new MongoDbRepository<PermissaoUsuario>();
            var permissaoUsuario = _repository.RetornarPorId(idPermissaoUsuario);
            permissaoUsuario.pru_nome = dadosPermissaoUsuario.pru_nome;
            // Convert.ToString turns whatever value is supplied into its string form, so the field
            // always holds text.
            permissaoUsuario.pru_permissoes = Convert.ToString(dadosPermissaoUsuario.pru_permissoes);
            _repository.Alterar(permissaoUsuario.Id, permissaoUsuario);

            return permissaoUsuario;
        }

        /// <summary>
        /// Incluir uma PermissaoUsuario no banco de dados do MongoDb.
        /// </summary>
        /// <param name="codigoEmpresa">O código da empresa do usuario.</param>
        /// <param name="dadosPermissaoUsuario">PermissaoUsuario a ser incluída.</param>
        /// <returns>Retorna uma PermissaoUsuario incluída.</returns>
        public PermissaoUsuario Incluir(int codigoEmpresa, dynamic dadosPermissaoUsuario)
        {
            var _repository = new MongoDbRepository<PermissaoUsuario>();
            var permissaoUsuario = new PermissaoUsuario();
            // The company comes from the parameter, not from the supplied object, and usu_id is
            // cast to long from whatever numeric value the dynamic object holds.
            permissaoUsuario.emp_id = codigoEmpresa;
            permissaoUsuario.usu_id = (long)dadosPermissaoUsuario.usu_id;
            permissaoUsuario.pru_nome = dadosPermissaoUsuario.pru_nome;
            permissaoUsuario.pru_permissoes = Convert.ToString(dadosPermissaoUsuario.pru_permissoes);

            _repository.Incluir(permissaoUsuario);
            return permissaoUsuario;
        }

        /// <summary>
        /// Lista as permissões de acesso do usuario.
        /// </summary>
        /// <param name="codigoUsuario">O código do usuario para filtrar.</param>
        /// <param name="codigoEmpresa">O código da empresa do usuario.</param>
        /// <param name="pagina">Página específica para buscar.</param>
        /// <returns>Retorno a lista das permissões atribuídas.</returns>
        public IQueryable<PermissaoUsuario> Listar(long codigoUsuario, int codigoEmpresa, string pagina = null)
        {
            var repository = new MongoDbRepository<PermissaoUsuario>();

            // With a page name, both sides are upper-cased so the name matches regardless of case;
            // with null or empty, every page record of the user in that company is returned.
            if (!string.IsNullOrEmpty(pagina))
            {
                return repository.BuscarPor(p => p.usu_id == codigoUsuario
                                              && p.emp_id == codigoEmpresa
                                              && p.pru_nome.ToUpper() == pagina.ToUpper()).AsQueryable();
            }

            return repository.BuscarPor(p => p.usu_id == codigoUsuario
                                          && p.emp_id == codigoEmpresa).AsQueryable();
        }

        /// <summary>
        /// Lista as permissões de acesso do usuario apartir do local e plano de acesso.
        /// </summary>
        /// <param name="codigoUsuario">O código do usuario para filtrar.</param>
        /// <param name="codigoEmpresa">O código da empresa do usuario.</param>
        /// <param name="codigoLocal">O código do local a qual o plano está cadastrado para filtrar as permissões.</param>
        /// <param name="pagina">Página específica para buscar.</param>
        /// <returns>Retorno a lista das permissões atribuídas.</returns>
        public IQueryable<PermissaoUsuario> Listar(long codigoUsuario, int codigoEmpresa, long codigoLocal, string pagina = null)
        {
            var repository = new MongoDbRepository<PermissaoUsuario>();

            // The local is looked up only when a page is requested; without a page this overload
            // returns the same unmodified records as the other Listar.
            if (!string.IsNullOrEmpty(pagina))
            {
                // LocalAppService is created with a null constructor argument and used only to
                // read the local's loc_ativo flag.
                LocalAppService localAppService = new LocalAppService(null);
                var local = localAppService.BuscarLocal(codigoLocal);

                List<PermissaoUsuario> listaPermissaoUsuario = repository.BuscarPor(p => p.usu_id == codigoUsuario
                                                && p.emp_id == codigoEmpresa
                                                && p.pru_nome.ToUpper() == pagina.ToUpper()).ToList();
                // With no stored record, an active local yields an empty result, while an inactive
                // local yields one synthesized record. That record is never saved and denies
                // Incluir, Editar and Excluir.
                if (listaPermissaoUsuario.Count() == 0)
                {
                    if (!local.loc_ativo)
                    {
                        PermissaoUsuario dadosPermissaoUsuario = new PermissaoUsuario();

                        dadosPermissaoUsuario.emp_id = codigoEmpresa;
                        dadosPermissaoUsuario.usu_id = codigoUsuario;
                        dadosPermissaoUsuario.pru_nome = pagina;

                        PermissoesUsuario permissoesSemAcesso = new PermissoesUsuario();

                        permissoesSemAcesso.sistema = new List<PermissoesUsuarioSistema>();

                        PermissoesUsuarioSistema sistema = new PermissoesUsuarioSistema();

                        // The synthesized page has an empty rota and no api list; its three
                        // elements are all set to false.
                        sistema.rota = string.Empty;
                        sistema.elementos = new List<ElementosPermissaoUsuarioSistema>();

                        ElementosPermissaoUsuarioSistema patchAcessoFalse = new ElementosPermissaoUsuarioSistema();
                        patchAcessoFalse.metodo = "Incluir";
                        patchAcessoFalse.acesso = false;
                        sistema.elementos.Add(patchAcessoFalse);

                        patchAcessoFalse = new ElementosPermissaoUsuarioSistema();
                        patchAcessoFalse.metodo = "Editar";
                        patchAcessoFalse.acesso = false;
                        sistema.elementos.Add(patchAcessoFalse);

                        patchAcessoFalse = new ElementosPermissaoUsuarioSistema();
                        patchAcessoFalse.metodo = "Excluir";
                        patchAcessoFalse.acesso = false;
                        sistema.elementos.Add(patchAcessoFalse);

                        permissoesSemAcesso.sistema.Add(sistema);

                        // Serialized as a single object, not an array, the same shape this
                        // overload produces for stored records below.
                        dadosPermissaoUsuario.pru_permissoes = JsonConvert.SerializeObject(permissoesSemAcesso);

                        listaPermissaoUsuario.Add(dadosPermissaoUsuario);
                    }
                }
                else
                {
                    // Each stored record is reshaped in memory only; the changed pru_permissoes is
                    // returned to the caller and never written back to the repository.
                    foreach (var item in listaPermissaoUsuario)
                    {
                        PermissoesUsuario permissoesUsuarioJson = new PermissoesUsuario();

                        var permissoesUsuario = "";

                        try
                        {
                            // Removing every backslash also removes escape sequences inside
                            // values, not only those added by double serialization.
                            permissoesUsuario = item.pru_permissoes.Replace("\\", "");
                            // Stored JSON is read first as a quoted one-element array: after
                            // removing backslashes, two characters come off each end. For
                            // example, "[{...}]" wrapped in quotes becomes {...}, since the quote
                            // and bracket go from the front and the bracket and quote from the
                            // back.
                            permissoesUsuario = permissoesUsuario.Substring(2, permissoesUsuario.Length - 4);
                            permissoesUsuarioJson = JsonConvert.DeserializeObject<PermissoesUsuario>(permissoesUsuario);

                        }
                        catch
                        {
                            // Fallback when the first read fails: the same two characters are cut
                            // from each end and braces are put back. Example: [{"api":[…]}] loses
                            // [{ and }], leaving the inner members, which the added braces turn
                            // back into one object.
                            permissoesUsuario = item.pru_permissoes.Replace("\\", "");
                            permissoesUsuario = "{" + permissoesUsuario.Substring(2, permissoesUsuario.Length - 4) + "}";
                            permissoesUsuarioJson = JsonConvert.DeserializeObject<PermissoesUsuario>(permissoesUsuario);
                        }

                        // For an inactive local, every page element is denied except those whose
                        // metodo contains Exportar or Imprimir, which keep their stored value;
                        // page-level acesso and the API list are left as they are.
                        if (!local.loc_ativo)
                        {
                            foreach (var itemSistema in permissoesUsuarioJson.sistema)
                            {
                                foreach (var itemElementos in itemSistema.elementos)
                                {
                                    // metodo must not be null here, since Contains is called on it
                                    // directly.
                                    if (itemElementos.metodo.Contains("Exportar")
                                            || itemElementos.metodo.Contains("Imprimir"))
                                    {
                                        itemElementos.acesso = itemElementos.acesso;
                                    }
                                    else
                                    {
                                        itemElementos.acesso = false;
                                    }
                                }
                            }
                        }

                        // Written back as a single JSON object, not the stored one-element array.
                        item.pru_permissoes = JsonConvert.SerializeObject(permissoesUsuarioJson);
                    }
                }

                return listaPermissaoUsuario.AsQueryable();
            }

            return repository.BuscarPor(p => p.usu_id == codigoUsuario
                                          && p.emp_id == codigoEmpresa).AsQueryable();
        }

        /// <summary>
        /// Lista as permissões das paginas para atribuição.
        /// </summary>
        /// <param name="codigoLocal">O códido do local do usuario.</param>
        /// <param name="codigoUsuario">O códido do usuario.</param>
        /// <returns>Lista de permissões para atribuição a um usuario</returns>
        public List<PermissaoPaginasDTO> ListarPermissoesPaginas(long codigoLocal, long codigoUsuario)
        {
            // Pages are collected across all plan items, so the result has one entry per distinct
            // page name.
            var listaPermissaoPaginas = new List<PermissaoPaginasDTO>();
            PlanoAppService planoAppService = new PlanoAppService();

            // When no plan is found for the local and user, the empty list is returned without any
            // HTTP requests.
            Plano plano = planoAppService.PlanoLocalUsuario(codigoLocal, codigoUsuario);

            if (plano != null)
            {
                PaginaItemPlanoAppService paginaItemPlanoAppService = new PaginaItemPlanoAppService();

                foreach (PlanoItemPlano itemPlano in planoAppService.ListaItensPlano(plano.pla_id))
                {
                    foreach (PaginaItemPlano pagina in paginaItemPlanoAppService.listaPaginasItemPlano(itemPlano.itp_id))
                    {
                        bool adicionaPagina = false;

                        // A page reached through several plan items reuses the existing entry, and
                        // its permissions accumulate across those items; adicionaPagina makes sure
                        // the entry is added to the result only once.
                        PermissaoPaginasDTO permissaoPagina = listaPermissaoPaginas.Find(p => p.pagina == pagina.pgn_nome);

                        if (permissaoPagina == null)
                        {
                            permissaoPagina = new PermissaoPaginasDTO(pagina.pgn_nome, false);
                            adicionaPagina = true;
                        }

                        // A synchronous HTTP GET is made for every page of every plan item, even
                        // for a page name already seen, and the body is read line by line; a
                        // failing request throws out of the method.
                        HttpWebRequest Http = (HttpWebRequest)WebRequest.Create("https://app.gestao-web.example/" + pagina.pgn_caminho);
                        var res = (HttpWebResponse)Http.GetResponse();
                        using (StreamReader sr = new StreamReader(res.GetResponseStream()))
                        {
                            while (!sr.EndOfStream)
                            {
                                string line = sr.ReadLine();

                                if (line.IndexOf("permissao-acesso") != -1)
                                {
                                    try
                                    {
                                        string linhaPermissao = line;
                                        // Consumes the markers on a line from left to right. The
                                        // cut falls one character past the first closing brace: if
                                        // that brace is at index 40, permissao is characters 0 to
                                        // 41 and the next pass starts at index 42.
                                        while (linhaPermissao.IndexOf("permissao-acesso") != -1)
                                        {
                                            int posicaoInicialRemover = linhaPermissao.IndexOf('}') + 2;
                                            var permissao = linhaPermissao.Substring(0, posicaoInicialRemover);

                                            var valorPermissao = permissao.Substring(permissao.IndexOf("permissao-acesso"));

                                            // parts[1] is the text between the first and second
                                            // '=' after the marker; single quotes are removed
                                            // before it is parsed as a string-to-string
                                            // dictionary.
                                            string[] parts = valorPermissao.Split('=');

                                            var js = new JavaScriptSerializer();
                                            var pars = js.Deserialize<Dictionary<string, string>>(parts[1].Replace("'", ""));

                                            // controller and metodo must be present, or First
                                            // throws and the catch below ends that line; ordem is
                                            // optional, and its Value is null when missing.
                                            string controller = pars.Where(p => p.Key == "controller").First().Value;
                                            string metodo = pars.Where(p => p.Key == "metodo").First().Value;
                                            string ordem = pars.Where(p => p.Key == "ordem").FirstOrDefault().Value;

                                            // Duplicates are detected by metodo alone, so the
                                            // first occurrence's controller and ordem are kept for
                                            // a repeated method name.
                                            if (permissaoPagina.permissoes.Find(p => p.metodo == metodo) == null)
                                            {
                                                permissaoPagina.permissoes.Add(new PermissoesPaginaDTO(controller, metodo, ordem, false));
                                            }

                                            linhaPermissao = linhaPermissao.Substring(posicaoInicialRemover, linhaPermissao.Length - posicaoInicialRemover);
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }

                        // ordem is a string, so the sort is textual: "10" comes before "2", and
                        // entries with a null ordem come first.
                        permissaoPagina.permissoes = permissaoPagina.permissoes.OrderBy(o => o.ordem).ToList();

                        if (adicionaPagina)
                        {
                            listaPermissaoPaginas.Add(permissaoPagina);
                        }
                    }
                }
            }

            return listaPermissaoPaginas;
        }

        /// <summary>
        /// Removes a PermissaoUsuario from MongoDb and returns it.
        /// </summary>
        public PermissaoUsuario Excluir(Guid idPermissaoUsuario)
        {
            // Loads the record by Id and passes that loaded entity to the repository delete,
            // returning the removed record to the caller.
            var _repository = new MongoDbRepository<PermissaoUsuario>();
            var permissaoUsuario = _repository.RetornarPorId(idPermissaoUsuario);
            _repository.Excluir(permissaoUsuario);

            return permissaoUsuario;
        }
    }
}
