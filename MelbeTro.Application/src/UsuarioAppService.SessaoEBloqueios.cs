/*
 * Reads the current user, company and branch from the ASP.NET session. It also keeps a per-record
 * edit lock on prospects, purchase quotes, payables, receivables and purchase orders by writing a
 * user identifier into the record's USUARIOSQUEABRIRAMATELA column and setting its blocked flag.
 * GetUsuario supplies that identifier: AdicionarBloqueio writes it, RemoverBloqueio clears the
 * lock only when the stored value equals it, and ValidarUsuarioProspeccao reports who holds a
 * prospect lock. The other methods load users and companies through repositories built on the
 * shared _ctx context, change passwords, and decide whether a sales-panel line may be added to an
 * order, quote or outgoing invoice.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;
using System.Collections.Generic;
using MelbeTro.Domain.Enuns;
using System.Web.Script.Serialization;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public partial class UsuarioAppService : EntidadeDownloadAppService, IUsuarioAppService
    {
        /// <summary>
        /// Prefers the name of the Usuario object stored under USUARIO; when the session holds
        /// none, it falls back to GetUsuario, which also consults the filter entries.
        /// </summary>
        public string GetUsuarioLogado()
        {
            if (System.Web.HttpContext.Current.Session["USUARIO"] is Usuario)
            {
                var usuario = System.Web.HttpContext.Current.Session["USUARIO"] as Usuario;
                return usuario.usa_nome;
            }

            return GetUsuario();
        }

        /// <summary>
        /// Checks three session entries in a fixed order and returns the first hit: the usa_id
        /// inside FILTROSMP's usuario, then the name of the USUARIO object, then the usa_id inside
        /// USUARIOQUEABRIUTABELA's usuario. With none present it returns an empty string. Lock
        /// owners are written and compared with this value, so changing the order changes who owns
        /// a lock and who can release it.
        /// </summary>
        public string GetUsuario()
        {
            if (System.Web.HttpContext.Current.Session["FILTROSMP"] != null)
            {
                // The entry is read as dynamic, so the usuario and usa_id indexers are bound at
                // run time and the stored object must support them.
                var filtros = System.Web.HttpContext.Current.Session["FILTROSMP"] as dynamic;
                if (filtros["usuario"] != null)
                {
                    return filtros["usuario"]["usa_id"];
                }
            }

            if (System.Web.HttpContext.Current.Session["USUARIO"] is Usuario)
            {
                var usuario = System.Web.HttpContext.Current.Session["USUARIO"] as Usuario;
                return usuario.usa_nome;
            }

            // This entry is checked last, so a FILTROSMP filter or a logged-in USUARIO takes
            // precedence over it.
            if (System.Web.HttpContext.Current.Session["USUARIOQUEABRIUTABELA"] != null)
            {
                var filtros = System.Web.HttpContext.Current.Session["USUARIOQUEABRIUTABELA"] as dynamic;
                if (filtros["usuario"] != null)
                {
                    return filtros["usuario"]["usa_id"];
                }
            }

            // If AdicionarBloqueio stores this empty value as the owner, its own
            // string.IsNullOrEmpty test later treats that record as unowned, and another caller
            // can claim it.
            return string.Empty;
        }

        /// <summary>
        /// Returns true when the prospect has no recorded owner (null or empty) and false
        /// otherwise, even when the owner is the current user. The out parameter receives the
        /// stored owner before the test, so callers can show who holds the lock. The result of
        /// Consultar is dereferenced without a check, so the prospect must exist.
        /// </summary>
        public bool ValidarUsuarioProspeccao(long codigoProspeccao, out string usuarioBloqueado)
        {
            var prospeccaoRepository = new ProspeccaoRepository(_ctx);
            var prospeccao = prospeccaoRepository.Consultar(codigoProspeccao);
            usuarioBloqueado = prospeccao.USUARIOSQUEABRIRAMATELA;
            if (!String.IsNullOrEmpty(prospeccao.USUARIOSQUEABRIRAMATELA))
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Loads the prospect by code and hands it to the generic AdicionarBloqueio, which takes
        /// its Prospeccao branch.
        /// </summary>
        public void AdicionarBloqueioProspeccao(long codigoProspeccao)
        {
            var prospeccaoRepository = new ProspeccaoRepository(_ctx);
            var prospeccao = prospeccaoRepository.Consultar(codigoProspeccao);
            this.AdicionarBloqueio(prospeccao);
        }

        /// <summary>
        /// Dispatches on the runtime type of entidade, and each of the five supported types follows
        /// the same steps with its own flag and repository; any other type matches no branch and
        /// nothing happens. Example: FILTROSMP holds usuario.usa_id "7" and a quote's owner is
        /// empty, so the quote gets owner "7" and COC_BLOQUEADA true and is saved. A second user
        /// then finds the owner set, and the quote is left untouched.
        /// </summary>
        public void AdicionarBloqueio<T>(T entidade) where T : class
        {
            
            if (entidade is Prospeccao) { 
                var prospeccao = entidade as Prospeccao;
                // GetUsuario is read before USUARIOQUEABRIUTABELA is cleared on the next line, so
                // that entry can still supply the owner when FILTROSMP and USUARIO give nothing.
                var usuario = GetUsuario();
                // The entry is cleared and CONTADORUSUARIOBLOQUEIO is reset to 0 whether or not
                // the lock is taken, so both change even when another user already owns the
                // record.
                System.Web.HttpContext.Current.Session["USUARIOQUEABRIUTABELA"] = null;
                System.Web.HttpContext.Current.Session["CONTADORUSUARIOBLOQUEIO"] = 0;
                // Only an unowned record is claimed. An existing owner, including the current
                // user, leaves the record and its flag as they are, and nothing is saved.
                if (string.IsNullOrEmpty(prospeccao.USUARIOSQUEABRIRAMATELA))
                {
                    prospeccao.USUARIOSQUEABRIRAMATELA = usuario;
                    prospeccao.PROSPECCAOBLOQUEADA = true;
                    // A new repository over the shared _ctx persists the owner and the flag
                    // together.
                    var prorepo = new ProspeccaoRepository(_ctx);
                    prorepo.Salvar(prospeccao);
                }
            }
            else if (entidade is CotacaoCompra)
            {
                // Same steps as the prospect branch, with COC_BLOQUEADA as the flag and
                // CotacaoCompraRepository for saving.
                var cotacao = entidade as CotacaoCompra;
                var usuario = GetUsuario();
                System.Web.HttpContext.Current.Session["USUARIOQUEABRIUTABELA"] = null;
                System.Web.HttpContext.Current.Session["CONTADORUSUARIOBLOQUEIO"] = 0;
                if (string.IsNullOrEmpty(cotacao.USUARIOSQUEABRIRAMATELA))
                {
                    cotacao.USUARIOSQUEABRIRAMATELA = usuario;
                    cotacao.COC_BLOQUEADA = true;
                    var prorepo = new CotacaoCompraRepository(_ctx);
                    prorepo.Salvar(cotacao);
                }
            }
            else if (entidade is ContasPagar)
            {
                // Same steps, using CPG_BLOQUEADA and ContasPagarRepository.
                var contaspagar = entidade as ContasPagar;
                var usuario = GetUsuario();
                System.Web.HttpContext.Current.Session["USUARIOQUEABRIUTABELA"] = null;
                System.Web.HttpContext.Current.Session["CONTADORUSUARIOBLOQUEIO"] = 0;
                if (string.IsNullOrEmpty(contaspagar.USUARIOSQUEABRIRAMATELA))
                {
                    contaspagar.USUARIOSQUEABRIRAMATELA = usuario;
                    contaspagar.CPG_BLOQUEADA = true;
                    var prorepo = new ContasPagarRepository(_ctx);
                    prorepo.Salvar(contaspagar);
                }
            }
            else if (entidade is ContasReceber)
            {
                // Same steps, using CRE_BLOQUEADA and ContasReceberRepository.
                var contasareceber = entidade as ContasReceber;
                var usuario = GetUsuario();
                System.Web.HttpContext.Current.Session["USUARIOQUEABRIUTABELA"] = null;
                System.Web.HttpContext.Current.Session["CONTADORUSUARIOBLOQUEIO"] = 0;
                if (string.IsNullOrEmpty(contasareceber.USUARIOSQUEABRIRAMATELA))
                {
                    contasareceber.USUARIOSQUEABRIRAMATELA = usuario;
                    contasareceber.CRE_BLOQUEADA = true;
                    var prorepo = new ContasReceberRepository(_ctx);
                    prorepo.Salvar(contasareceber);
                }
            }
            else if (entidade is PedidoCompra)
            {
                // Same steps, using PCO_BLOQUEADA and PedidoCompraRepository.
                var pedidoCompra = entidade as PedidoCompra;
                var usuario = GetUsuario();
                System.Web.HttpContext.Current.Session["USUARIOQUEABRIUTABELA"] = null;
                System.Web.HttpContext.Current.Session["CONTADORUSUARIOBLOQUEIO"] = 0;
                if (string.IsNullOrEmpty(pedidoCompra.USUARIOSQUEABRIRAMATELA))
                {
                    pedidoCompra.USUARIOSQUEABRIRAMATELA = usuario;
                    pedidoCompra.PCO_BLOQUEADA = true;
                    var prorepo = new PedidoCompraRepository(_ctx);
                    prorepo.Salvar(pedidoCompra);
                }
            }

        }

        /// <summary>
        /// Loads the prospect by code and passes it to RemoverBloqueio, which releases it only for
        /// the user recorded as owner.
        /// </summary>
        public void RemoverBloqueioProspeccao(long codigoProspeccao)
        {
            var prospeccaoRepository = new ProspeccaoRepository(_ctx);
            var prospeccao = prospeccaoRepository.Consultar(codigoProspeccao);
            this.RemoverBloqueio(prospeccao);
        }

        /// <summary>
        /// Mirrors AdicionarBloqueio: for each of the five types it nulls the owner, clears the
        /// flag and saves, but only when the stored owner equals the value GetUsuario returns now.
        /// Records owned by someone else and unsupported types are left unchanged. Unlike the add
        /// path, it does not touch the session entries, so GetUsuario can still draw on
        /// USUARIOQUEABRIUTABELA here.
        /// </summary>
        public void RemoverBloqueio<T>(T entidade) where T : class
        {


            if (entidade is Prospeccao)
            {
                var prospeccao = entidade as Prospeccao;
                var usuario = GetUsuario();
                if (prospeccao.USUARIOSQUEABRIRAMATELA == usuario) //verifico se o registro foi bloqueado por esse usuario.
                {
                    prospeccao.USUARIOSQUEABRIRAMATELA = null;
                    prospeccao.PROSPECCAOBLOQUEADA = false;
                    var prorepo = new ProspeccaoRepository(_ctx);
                    prorepo.Salvar(prospeccao);
                }
            }
            else if (entidade is CotacaoCompra)
            {
                // The same owner match guards the quote, payable, receivable and purchase-order
                // branches below; only the flag and the repository differ.
                var cotacao = entidade as CotacaoCompra;
                var usuario = GetUsuario();
                if (cotacao.USUARIOSQUEABRIRAMATELA == usuario) //verifico se o registro foi bloqueado por esse usuario.
                {
                    cotacao.USUARIOSQUEABRIRAMATELA = null;
                    cotacao.COC_BLOQUEADA = false;
                    var prorepo = new CotacaoCompraRepository(_ctx);
                    prorepo.Salvar(cotacao);
                }
            }
            else if (entidade is ContasPagar)
            {
                var contaspagar = entidade as ContasPagar;
                var usuario = GetUsuario();
                if (contaspagar.USUARIOSQUEABRIRAMATELA == usuario) //verifico se o registro foi bloqueado por esse usuario.
                {
                    contaspagar.USUARIOSQUEABRIRAMATELA = null;
                    contaspagar.CPG_BLOQUEADA = false;
                    var prorepo = new ContasPagarRepository(_ctx);
                    prorepo.Salvar(contaspagar);
                }
            }
            else if (entidade is ContasReceber)
            {
                var contasareceber = entidade as ContasReceber;
                var usuario = GetUsuario();
                if (contasareceber.USUARIOSQUEABRIRAMATELA == usuario) //verifico se o registro foi bloqueado por esse usuario.
                {
                    contasareceber.USUARIOSQUEABRIRAMATELA = null;
                    contasareceber.CRE_BLOQUEADA = false;
                    var prorepo = new ContasReceberRepository(_ctx);
                    prorepo.Salvar(contasareceber);
                }
            }
            else if (entidade is PedidoCompra)
            {
                var pedidoCompra = entidade as PedidoCompra;
                var usuario = GetUsuario();
                if (pedidoCompra.USUARIOSQUEABRIRAMATELA == usuario) //verifico se o registro foi bloqueado por esse usuario.
                {
                    pedidoCompra.USUARIOSQUEABRIRAMATELA = null;
                    pedidoCompra.PCO_BLOQUEADA = false;
                    var prorepo = new PedidoCompraRepository(_ctx);
                    prorepo.Salvar(pedidoCompra);
                }
            }
        }

        /// <summary>
        /// Returns the company loaded from EmpresaRepository by the session company's emp_id,
        /// rather than the object kept in the session, or null when EMPRESA holds no Empresa.
        /// </summary>
        public Empresa GetEmpresaLogada()
        {
            if (System.Web.HttpContext.Current.Session["EMPRESA"] is Empresa)
            {
                var empresa = System.Web.HttpContext.Current.Session["EMPRESA"] as Empresa;
                return new EmpresaRepository(_ctx).Consultar(empresa.emp_id);
            }

            return null;
        }

        /// <summary>
        /// With a session USUARIO, reloads that user by usa_id. Otherwise it queries by whatever
        /// GetUsuario returns, which then comes from FILTROSMP or USUARIOQUEABRIUTABELA, or is an
        /// empty string.
        /// </summary>
        public Usuario GetUsuarioLogadoVO()
        {
            if (System.Web.HttpContext.Current.Session["USUARIO"] is Usuario)
            {
                var usuario = System.Web.HttpContext.Current.Session["USUARIO"] as Usuario;
                return new UsuarioRepository(_ctx).Consultar(usuario.usa_id);
            }

            var usuarioRepo = new UsuarioRepository(_ctx);
            return usuarioRepo.Consultar(GetUsuario());
        }

        /// <summary>
        /// Returns the session user's Filial as stored in the session, without a database read.
        /// Without a session user it returns a newly constructed Filial instead of null.
        /// </summary>
        public Filial GetFilialDeDefault()
        {
            if (System.Web.HttpContext.Current.Session["USUARIO"] is Usuario)
            {
                var usuario = System.Web.HttpContext.Current.Session["USUARIO"] as Usuario;
                return usuario.Filial;
            }
            return new Filial();
        }

        /// <summary>
        /// Changes and persists the session user's default branch; without a session user it does
        /// nothing.
        /// </summary>
        public void SetFilialDeDefault(long codigo)
        {
            if (System.Web.HttpContext.Current.Session["USUARIO"] is Usuario)
            {
                var usuario = System.Web.HttpContext.Current.Session["USUARIO"] as Usuario;
                // The loaded branch is dereferenced on the next line, so codigo must name an
                // existing branch.
                usuario.Filial = new FilialRepository(_ctx).Consultar(codigo);
                // The foreign key is kept in step with the navigation property, so the saved
                // usa_fil_id matches the branch object.
                usuario.usa_fil_id = usuario.Filial.fil_id;
                // Reassigning the entry stores the updated user for later requests, and
                // GetFilialDeDefault then returns the new branch.
                System.Web.HttpContext.Current.Session["USUARIO"] = usuario;
                var usuarioRepo = new UsuarioRepository(_ctx);
                usuarioRepo.Salvar(usuario);
            }
        }

        /// <summary>
        /// usa_id.Value is passed to long.Parse through dynamic binding, so it must hold a numeric
        /// string; the user found is dereferenced, so it must exist.
        /// </summary>
        public string GetEmailUsuario(dynamic dynUsuario)
        {
            var usuarioRepsitory = new UsuarioRepository(_ctx);
            var usuario = usuarioRepsitory.Consultar(long.Parse(dynUsuario.usa_id.Value)) as Usuario;
            return usuario.usa_email;
        }

        /// <summary>
        /// Same lookup from a string id; long.Parse throws on non-numeric input.
        /// </summary>
        public string GetEmailUsuario(string id)
        {
            var usuarioRepsitory = new UsuarioRepository(_ctx);
            var usuario = usuarioRepsitory.Consultar(long.Parse(id)) as Usuario;
            return usuario.usa_email;
        }

        /// <summary>
        /// Same lookup as GetEmailUsuario(string), returning usa_nome instead of the email.
        /// </summary>
        public string GetNomeUsuario(string id)
        {
            var usuarioRepsitory = new UsuarioRepository(_ctx);
            var usuario = usuarioRepsitory.Consultar(long.Parse(id)) as Usuario;
            return usuario.usa_nome;
        }

		/// <summary>
		/// Reloads the session user from the database and returns its usa_ven_id. Without a session
		/// user it returns 0, which looks the same as a stored vendor id of 0.
		/// </summary>
		public long GetVendedorLogado()
		{
			if (System.Web.HttpContext.Current.Session["USUARIO"] is Usuario)
			{
				var usuarioLogado = System.Web.HttpContext.Current.Session["USUARIO"] as Usuario;
				var usuario = (new UsuarioRepository(_ctx)).Consultar(usuarioLogado.usa_id) as Usuario;
				return usuario.usa_ven_id;
			}
			return 0;
		}

		/// <summary>
		/// Requires a session user, otherwise it returns false. The old password is checked with
		/// ValidarLogin using the login and password carried by the argument, not by the session
		/// user. NovaSenha must then equal ConfirmSenha before AtualizarSenhaUsuario runs. Each
		/// failure throws an exception whose message is meant for display.
		/// </summary>
		public bool TrocarSenhaUsuario(Usuario usuario)
        {
            if (System.Web.HttpContext.Current.Session["USUARIO"] is Usuario)
            {
                var userExist = new UsuarioRepository(_ctx).ValidarLogin(usuario.usa_login, usuario.usa_senha);

                if (userExist != null) {



                    if (usuario.NovaSenha == usuario.ConfirmSenha)
                    {
                        var usuarioRepo = new UsuarioRepository(_ctx);
                        usuarioRepo.AtualizarSenhaUsuario(usuario);
                        return true;
                    }
                    else
                    {
                        throw new Exception("SENHA E CONFIRMAÇÃO DE SENHA DEVEM SER IGUAIS.");
                    }
                }
                else {
                    throw new Exception("SENHA ANTIGA INVÁLIDA.");
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the session EMPRESA entry with the company reloaded by id, so later
        /// GetEmpresaLogada calls use the new record.
        /// </summary>
        public void AtualizarDadosEmpresa(int empId)
        {
            var empresaRepo = new EmpresaRepository(_ctx); ;
            var empresaConsulta = empresaRepo.Consultar((long)empId);
            System.Web.HttpContext.Current.Session["EMPRESA"] = empresaConsulta;


        } 



        /// <summary>
        /// Passes the three strings unchanged to the repository method of the same name.
        /// </summary>
        public void IncluirResponsaveisNaAmarracao(string idUsuarioAResponder, string idUsuarioResponsavel, string aspecto)
        {
            var usuarioRepo = new UsuarioRepository(_ctx);
            usuarioRepo.IncluirResponsaveisNaAmarracao(idUsuarioAResponder, idUsuarioResponsavel, aspecto);
        }

        /// <summary>
        /// ToList runs the repository query now, so the caller gets a list it can scan repeatedly,
        /// as ValidarAddLinhaPainelVendas does.
        /// </summary>
        public List<PermissaoUsuario> GetPermissoesUsuario(Usuario usuario)
        {
            var repoPermissoesUsuarios = new PermissaoUsuarioRepository(_ctx);
            var query = repoPermissoesUsuarios.ConsultarPorCodigoUsuario(usuario.usa_id);
            return query.ToList();
        }

        /// <summary>
        /// Returns true at once when Permissoes holds the PainelVendas entry with INCLUIR_LINHA.
        /// Otherwise an order or quote either returns true or throws, while an invoice that passes
        /// its checks, or any other entity type, returns false. A failed rule throws with a message
        /// for the user and does not return false.
        /// </summary>
        public bool ValidarAddLinhaPainelVendas(EntidadeDownload entidade, List<PermissaoUsuario> Permissoes)
        {
            bool bRet = false;

            // Holding that permission skips every check below.
            if (!Permissoes.Any(o => (o.pn_funcao == TipoPermissao.PainelVendas
                                && o.pn_idfuncao == (long)enumPainelVendas.INCLUIR_LINHA)))
            {
                if (entidade is Pedido || entidade is Orcamento)
                {
                    long cli_id = 0;
                    if (entidade is Pedido)
                        cli_id = (entidade as Pedido).ped_cli_id;
                    else if (entidade is Orcamento)
                        cli_id = (entidade as Orcamento).ore_cli_cliente;

                    // The client found is dereferenced, so it must exist; any status other than
                    // STATUS_NORMAL throws, and passing sets bRet to true.
                    bRet = new ClienteRepository(_ctx).Consultar(cli_id).cli_status == AplicacaoStatusCliente.STATUS_NORMAL;
                    if (!bRet)
                    {
                        throw new Exception("STATUS DO CLIENTE DEVE ESTAR COMO NORMAL PARA ADICIONAR PRODUTOS!");
                    }

                    if (entidade is Pedido)
                    {
                        var condPagto = new CondicaoPagamentoRepository(_ctx).Consultar((entidade as Pedido).ped_con_id);
                        // Counts the order's lines whose product is both a technical device and
                        // under special control, whatever the line's value.
                        var produtosPedido = (from ped in _ctx.Pedido
                                              join pedp in _ctx.PedidoProduto on ped.ped_id equals pedp.ppd_ped_id
                                              join prod in _ctx.Produto on pedp.ppd_prd_id equals prod.prd_id
                                              where ped.ped_id.Equals((entidade as Pedido).ped_id) &&
                                                    prod.prd_dispositivotecnico &&
                                                    prod.prd_controleespecial
                                              select new
                                              {
                                                  prd_id = prod.prd_id
                                              }).Count();
                        // A missing condition is treated like PRAZO. For example, an order with no
                        // condition found and one such line throws; with a non-PRAZO condition the
                        // count is ignored.
                        if (condPagto == null || condPagto.con_finalizadora == AplicacaoParcelaFinalizadora.PRAZO)
                        {
                            if (produtosPedido > 0)
                                throw new Exception("COM ESTA CONDIÇÃO DE PAGAMENTO NÃO É POSSIVEL ADICIONAR PRODUTOS COM DISPOSITIVO TÉCNICO!");
                        }
                    }
                }
                else if (entidade is NotaFiscalSaida)
                {
                    var nf = entidade as NotaFiscalSaida;
                    // Invoices without a linked order (nfs_pedido 0 or less) skip all checks and
                    // return false.
                    if (nf.nfs_pedido > 0)
                    {
                        // FirstOrDefault can yield null and the next line dereferences it, so the
                        // linked order must exist.
                        var pedido = _ctx.Pedido.FirstOrDefault(p => p.ped_id == nf.nfs_pedido);
                        var condPagto = new CondicaoPagamentoRepository(_ctx).Consultar(pedido.ped_con_id);
                        var codigoPedido = pedido.ped_id;
                        // This counts order lines with a positive total value whose product is a
                        // technical device under special control. Under a PRAZO or missing
                        // condition, any such line blocks the addition.
                        var produtosPeidoValor = (from ped in _ctx.Pedido
                                                  join pedp in _ctx.PedidoProduto on ped.ped_id equals pedp.ppd_ped_id
                                                  join prod in _ctx.Produto on pedp.ppd_prd_id equals prod.prd_id
                                                  where (ped.ped_id.Equals(codigoPedido) &&
                                                            pedp.ppd_valortotal > 0 &&
                                                            prod.prd_dispositivotecnico &&
                                                            prod.prd_controleespecial)
                                                  select new
                                                  {
                                                      prd_id = prod.prd_id
                                                  }).Count();

                        if (condPagto == null || condPagto.con_finalizadora == AplicacaoParcelaFinalizadora.PRAZO)
                        {
                            if (produtosPeidoValor > 0)
                                throw new Exception("COM ESTA CONDIÇÃO DE PAGAMENTO NÃO É POSSIVEL ADICIONAR PRODUTOS COM DISPOSITIVO TÉCNICO!");

                            // This query is reached only when no such valued line exists. It
                            // then rejects any technical-device, special-control product and
                            // reports the order as a bonus order that needs a cash payment
                            // condition.
                            var produtos = (from ped in _ctx.Pedido
                                            join pedp in _ctx.PedidoProduto on ped.ped_id equals pedp.ppd_ped_id
                                            join prod in _ctx.Produto on pedp.ppd_prd_id equals prod.prd_id
                                            where ped.ped_id.Equals(codigoPedido) && 
                                                  prod.prd_dispositivotecnico && 
                                                  prod.prd_controleespecial
                                            select new
                                            {
                                                prd_id = prod.prd_id
                                            }).Count();

                            if (produtos > 0)
                            {
                                throw new Exception("O PEDIDO VINCULADO (" + nf.nfs_pedido + ") NÃO É DE FINALIDADE VENDA! PARA ADICIONAR PRODUTOS NESTE PEDIDO DE BONIFICAÇÃO, É NECSSARIO QUE A CONDIÇÃO DE PAGAMENTO DO PEDIDO SEJA A VISTA.");
                            }
                        }
                    }
                }
            }
            else
            {
                bRet = true;
            }

            return bRet;
        }
    }
}
