/*
 * Keeps the PDV's local SQLite database in step with the ERP API in both directions. Downloads run
 * through DownloadDadosService inside a BancoDados transaction. Sincronizar pulls the entities in
 * a fixed order. AtualizarDados and its grouped callers pull one entity at a time from that
 * entity's last sync date, then relink local foreign keys and remove PDV-made rows that downloaded
 * rows replace. Uploads go through the SincronizacaoDadosPendentes queue: Incluir adds entries,
 * and Enviar posts or deletes them in Id order, copies the server's ids into local rows and
 * removes each entry it sends. The remaining queue methods list, unblock, reset, edit or remove
 * entries, and a static flag and a static lock serialize people syncs and entity updates across
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Web.Script.Serialization;
using MelbeTro.Helpers;
using System.Threading;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Per-instance state is limited to Entidade and the queue repository. The people-sync flag and
    /// the update lock are static and shared by every instance. Enviar locks on the instance
    /// itself, so its exclusion holds per instance.
    /// </summary>
    public class SincronizaDadosAppService
    {
        /// <summary>
        /// Queue repository built with its own BancoDados when the instance is created. Enviar,
        /// Incluir and the two pending-data checks use it. ListarDadosPendentes, the unblock,
        /// status, content and removal methods each open a fresh repository instead.
        /// </summary>
        private RepositorioBase<SincronizacaoDadosPendentes> _repositorioSincronizacaoDadosPendentes = new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados());
        /// <summary>
        /// Holds 0 while no people sync runs and 1 while AtualizarDadosPessoas is inside its try
        /// block. It is an int because Interlocked.CompareExchange and Volatile.Read work on int
        /// fields.
        /// </summary>
        private static int _sincronizandoPessoas = 0;
        /// <summary>
        /// Monitor taken by AtualizarDados around each single-entity update. Because it is static,
        /// two instances of this service cannot update entities at the same moment.
        /// </summary>
        private static readonly object _lockAtualizarDados = new object();
        /// <summary>
        /// Sincronizar sets this to the entity it is about to download, so the catch can name it.
        /// Sincronizar(string) overwrites it with a success text, so its meaning depends on which
        /// method ran last.
        /// </summary>
        public String Entidade { get; set; }

        /// <summary>
        /// Full download pass for the whole local database, returning a "kind|message" string for
        /// the UI. Inside one transaction it first downloads the customer and financial block, but
        /// only when no unblocked upload is pending and no recent contingency invoice exists. It
        /// then downloads the reference, catalog, order, quote and parameter entities, commits, and
        /// runs the follow-up steps. The result is a success text, a partial-download warning when
        /// the guarded block was skipped, a no-connection warning, or a failure warning naming the
        /// entity that threw.
        /// </summary>
        public string Sincronizar()
        {
            // Prefix of the failure message. The catch appends the upper-cased name of the entity
            // in progress and a retry hint after it.
            string retorno = "warning|Download de dados não realizado corretamente, Possível queda de Internet/Conexão com API ao atualizar os dados do ";
            // Declared outside the try so the catch can reach it. It stays null when the
            // connection check fails before any handle is created, which is why the catch uses
            // null-conditional calls.
            BancoDados bancoDados = null;
            try
            {

                // Starts as the partial-download warning and is replaced by the success text only
                // at the end of the guarded block. When that block is skipped, the rest of the
                // pass still runs but reports a partial download.
                string retorno2 = "warning|Download de dados realizado parcialmente, pois o PDV possui notas em contingência não aprovadas ou dados pendentes de sincronização, Tente novamente dentro de alguns minutos, ou entre em contato com o Suporte!";
                // Both the Internet probe and the application-wide API flag must be true.
                // Otherwise no handle is opened and the no-connection warning below is returned.
                if (Internet.Conectado() && Program.connectionApi == true)
                {
                    // One handle owns the transaction for the whole pass, and DownloadDadosService
                    // receives the same handle so its writes happen inside that transaction.
                    bancoDados = new BancoDados();

                    // The transaction starts before the first download, so everything up to Commit
                    // is kept or undone as one unit.
                    bancoDados.BeginTransaction();
                    // Download<T>() is called here without a date. The single-entity path in
                    // AtualizarDadosEntidade passes the last sync date to an overload instead.
                    var downloadDados = new DownloadDadosService(bancoDados);
                    // These app services are created up front and reused. Each one's id-relinking
                    // calls run only right after the downloads they depend on.
                    VendaCondicionalAppService vendaCondicionalAppService = new VendaCondicionalAppService();
                    ClienteAppService clienteAppService = new ClienteAppService();
                    ContaPagarReceberAppService contaPagarReceberAppService = new ContaPagarReceberAppService();
                    PedidoAppService pedidoAppService = new PedidoAppService();
                    OrcamentoAppService orcamentoAppService = new OrcamentoAppService();

                    // Customer and financial data are downloaded only when no unblocked pending
                    // upload and no recent contingency invoice exist, so local changes that are
                    // not yet sent are not overwritten. Both checks also try to send what they
                    // find.
                    if (PossuiDadosPendentesDesbloqueados() == false && PossuiNotasContingencia() == false)
                    {
                        // Every step in this method follows the same pattern: Entidade is set
                        // first, then the matching download runs. This way a throw inside the
                        // download leaves that entity's name for the catch.
                        Entidade = "Cheque";
                        downloadDados.Download<Cheque>();

                        Entidade = "Cliente";
                        // Cliente comes before addresses, phones, extra fields and authorized
                        // people, so their relinks and the later cleanup find the parent customer
                        // rows.
                        downloadDados.Download<Cliente>();
                        Entidade = "ClienteEndereco";
                        downloadDados.Download<ClienteEndereco>();
                        Entidade = "ClienteTelefone";
                        downloadDados.Download<ClienteTelefone>();
                        Entidade = "CampoAdicional";
                        downloadDados.Download<CampoAdicional>();
                        Entidade = "CampoAdicionalCliente";
                        downloadDados.Download<CampoAdicionalCliente>();
                        Entidade = "ClienteCampoAdicional";
                        downloadDados.Download<ClienteCampoAdicional>();
                        Entidade = "PessoaAutorizada";
                        downloadDados.Download<PessoaAutorizada>();
                        // Local customer ids are refreshed right after the customer-related
                        // downloads, before accounts and conditional sales that reference them are
                        // downloaded.
                        clienteAppService.AtualizarIdCliente();
                        // Removes PDV-made addresses, phones, extra fields and authorized people
                        // only after the server's rows for the same customers have arrived. The
                        // exact condition for each table is in LinhasFeitasNoPdvJaBaixadas.
                        ApagarLinhasFeitasNoPdvJaBaixadas(bancoDados, "ClienteEndereco", "ClienteTelefone", "ClienteCampoAdicional", "PessoaAutorizada");

                        Entidade = "ContaPagarReceber";
                        // Accounts download, then their customer link is refreshed, and only then
                        // are installments downloaded.
                        downloadDados.Download<ContaPagarReceber>();
                        contaPagarReceberAppService.AtualizarIdCliente();
                        Entidade = "Parcela";
                        // The installments' links to customers and accounts are refreshed later,
                        // after the commit, by ParcelaAppService.
                        downloadDados.Download<Parcela>();
                        
                        Entidade = "SerieFiscal";
                        downloadDados.Download<SerieFiscal>();
                        Entidade = "VendaCondicional";
                        // Conditional sale headers are relinked to customers before their items
                        // download. Items are relinked to headers right after their own download,
                        // so each fix-up runs on rows that already exist.
                        downloadDados.Download<VendaCondicional>();
                        vendaCondicionalAppService.AtualizarIdCliente();
                        Entidade = "VendaCondicionalItem";
                        downloadDados.Download<VendaCondicionalItem>();
                        vendaCondicionalAppService.AtualizarIdCondicional();

                        Entidade = "AntecipacaoClienteFornecedor";
                        // AntecipacaoClienteFornecedor is downloaded before AntecipacaoMovimento,
                        // which references it.
                        downloadDados.Download<AntecipacaoClienteFornecedor>();

                        Entidade = "AntecipacaoMovimento";
                        downloadDados.Download<AntecipacaoMovimento>();
                        //Antecipacoes e Movimento

                        Entidade = "RecebimentoCartao";
                        // Card receipts come before their installments, and they are the last
                        // entity of the guarded block.
                        downloadDados.Download<RecebimentoCartao>();
                        Entidade = "RecebimentoCartaoParcela";
                        downloadDados.Download<RecebimentoCartaoParcela>();

                        // Reached only when every download in the guarded block completed. A throw
                        // jumps to the catch, so this text is never returned after a partial
                        // block.
                        retorno2 = "success|Download de Dados Realizado com Sucesso!";
                    }


                    // From here on the entities download on every call, including when the guarded
                    // block was skipped because uploads or contingency invoices were pending.
                    Entidade = "AnaliseCredito";
                    downloadDados.Download<AnaliseCredito>();
                    // Credit analyses created on the PDV carry anc_id 0. They are deleted once the
                    // server has sent analyses for the same customer.
                    ApagarLinhasFeitasNoPdvJaBaixadas(bancoDados, "AnaliseCredito");
                    
                    Entidade = "Banco";
                    // Reference tables from Banco through FormaPgtoCondicaoPgto download in this
                    // order and have no relink step in this method.
                    downloadDados.Download<Banco>();
                    
                    Entidade = "AdquirenteCartao";
                    downloadDados.Download<AdquirenteCartao>();
                    Entidade = "BoletoCarteira";
                    downloadDados.Download<BoletoCarteira>();
                    Entidade = "BoletoConvenio";
                    downloadDados.Download<BoletoConvenio>();
                    Entidade = "BoletoEspecie";
                    downloadDados.Download<BoletoEspecie>();
                    Entidade = "Cbo";
                    downloadDados.Download<Cbo>();
                    Entidade = "CestNcm";
                    downloadDados.Download<CestNcm>();
                    Entidade = "CfopCupomFiscal";
                    downloadDados.Download<CfopCupomFiscal>();
                    Entidade = "CondicaoPagamento";
                    // CondicaoPagamento and FormaPagamento both come before FormaPgtoCondicaoPgto,
                    // which combines the two.
                    downloadDados.Download<CondicaoPagamento>();
                    Entidade = "ContaCorrente";
                    downloadDados.Download<ContaCorrente>();
                    Entidade = "CorrelacaoCfop";
                    downloadDados.Download<CorrelacaoCfop>();
                    Entidade = "DefinicaoBoleto";
                    downloadDados.Download<DefinicaoBoleto>();
                    Entidade = "Empresa";
                    downloadDados.Download<Empresa>();
                    Entidade = "Estado";
                    downloadDados.Download<Estado>();
                    Entidade = "EstadoCivil";
                    downloadDados.Download<EstadoCivil>();
                    Entidade = "FormaPagamento";
                    downloadDados.Download<FormaPagamento>();
                    Entidade = "FormaPgtoCondicaoPgto";
                    downloadDados.Download<FormaPgtoCondicaoPgto>();

                    Entidade = "GrupoProduto";
                    // Catalog, tax and pricing tables. ListaPreco comes before its items and
                    // before the lists assigned to customers and sellers.
                    downloadDados.Download<GrupoProduto>();
                    Entidade = "IcmsOrigemDestino";
                    downloadDados.Download<IcmsOrigemDestino>();
                    Entidade = "IcmsUfProduto";
                    downloadDados.Download<IcmsUfProduto>();
                    Entidade = "ListaPreco";
                    downloadDados.Download<ListaPreco>();
                    Entidade = "ListaPrecoItem";
                    downloadDados.Download<ListaPrecoItem>();
                    Entidade = "ListaPrecoCliente";
                    downloadDados.Download<ListaPrecoCliente>();
                    Entidade = "ListaPrecoVendedor";
                    downloadDados.Download<ListaPrecoVendedor>();
                    Entidade = "LocaisEmpresa";
                    downloadDados.Download<LocaisEmpresa>();
                    Entidade = "LocalConfigNfe";
                    downloadDados.Download<LocalConfigNFe>();
                    Entidade = "Marca";
                    downloadDados.Download<Marca>();
                    Entidade = "ModalidadeGrade";
                    downloadDados.Download<ModalidadeGrade>();
                    Entidade = "ModeloDocFiscal";
                    downloadDados.Download<ModeloDocFiscal>();
                    Entidade = "Ncm";
                    // Ncm follows CestNcm in this pass. AtualizarDadosProdutos uses a different
                    // order for these two.
                    downloadDados.Download<Ncm>();
                    Entidade = "OcorrenciaCheque";
                    downloadDados.Download<OcorrenciaCheque>();
                    Entidade = "Pais";
                    downloadDados.Download<Pais>();
                    Entidade = "Parcelamento";
                    downloadDados.Download<Parcelamento>();
                    Entidade = "Pedido";
                    // Orders download first, then their customer link is refreshed, then payments
                    // and items, and finally AtualizarIdPedido runs once for both child tables.
                    downloadDados.Download<Pedido>();
                    pedidoAppService.AtualizarIdCliente();
                    Entidade = "PedidoFormaPgto";
                    downloadDados.Download<PedidoFormaPgto>();
                    Entidade = "PedidoItem";
                    downloadDados.Download<PedidoItem>();
                    // Runs after both PedidoFormaPgto and PedidoItem have downloaded. Child rows
                    // downloaded after this call would not be linked in this pass.
                    pedidoAppService.AtualizarIdPedido();
                    Entidade = "Produto";
                    // Produto comes before its grade, lot, kit composition and grid-modality
                    // tables.
                    downloadDados.Download<Produto>();
                    Entidade = "ProdutoGrade";
                    downloadDados.Download<ProdutoGrade>();
                    Entidade = "ProdutoLote";
                    downloadDados.Download<ProdutoLote>();
                    Entidade = "ProdutoKitComposicao";
                    downloadDados.Download<ProdutoKitComposicao>();
                    Entidade = "ProdutoModalidadeGrade";
                    downloadDados.Download<ProdutoModalidadeGrade>();
                    Entidade = "QuestaoLimiteCredito";
                    downloadDados.Download<QuestaoLimiteCredito>();
                    Entidade = "RespostaLimiteCredito";
                    downloadDados.Download<RespostaLimiteCredito>();
                    Entidade = "ServicosLc116";
                    downloadDados.Download<ServicosLc116>();
                    Entidade = "StatusPedido";
                    downloadDados.Download<StatusPedido>();
                    Entidade = "SubgrupoProduto";
                    downloadDados.Download<SubgrupoProduto>();
                    Entidade = "TipoEndereco";
                    downloadDados.Download<TipoEndereco>();
                    Entidade = "TipoTelefone";
                    downloadDados.Download<TipoTelefone>();
                    Entidade = "TributacaoIcms";
                    downloadDados.Download<TributacaoIcms>();
                    Entidade = "TributacaoPisCofins";
                    downloadDados.Download<TributacaoPisCofins>();
                    Entidade = "UnidadeMedida";
                    downloadDados.Download<UnidadeMedida>();
                    Entidade = "Usuario";
                    // Usuario and Vendedor download after the catalog tables, near the end of the
                    // pass.
                    downloadDados.Download<Usuario>();
                    Entidade = "Vendedor";
                    downloadDados.Download<Vendedor>();
                    //mesas abertas
                    Entidade = "Orcamento";
                    // Open quotes come with their items and payments. The PDV-made children are
                    // cleared first, and then three relinks map the customer, quote and payment
                    // ids.
                    downloadDados.Download<Orcamento>();
                    Entidade = "OrcamentoItem";
                    downloadDados.Download<OrcamentoItem>();
                    Entidade = "OrcamentoFormaPagamento";
                    downloadDados.Download<OrcamentoFormaPagamento>();
                    // The cleanup runs before the relinks, so only the surviving child rows are
                    // remapped.
                    ApagarLinhasFeitasNoPdvJaBaixadas(bancoDados, "OrcamentoItem", "OrcamentoFormaPagamento");
                    orcamentoAppService.AtualizarIdCliente();
                    orcamentoAppService.AtualizarIdOrcamento();
                    orcamentoAppService.AtualizarIdOrcamentoPgto();
                    //parametros
                    Entidade = "ParametrosEmpresa";
                    // Company and location parameters download late in the pass. Nothing here
                    // depends on them being earlier.
                    downloadDados.Download<ParametrosEmpresa>();
                    Entidade = "ParametrosLocal";
                    downloadDados.Download<ParametrosLocal>();
                    //conta Gerencial
                    Entidade = "ContaGerencial";
                    // Management accounts, suppliers, history entries and account categories have
                    // no relink step here.
                    downloadDados.Download<ContaGerencial>();
                    //Fornecedor
                    Entidade = "Fornecedor";
                    downloadDados.Download<Fornecedor>();
                    //Historico
                    Entidade = "Historico";
                    downloadDados.Download<Historico>();
                    //Categoria CGerencial
                    Entidade = "CategoriaContaGerencial";
                    downloadDados.Download<CategoriaContaGerencial>();
                    Entidade = "GrauParentesco";
                    downloadDados.Download<GrauParentesco>();
                    Entidade = "BandeiraCartao";
                    // The card-flag tables download in the order flag, company link, integration.
                    downloadDados.Download<BandeiraCartao>();
                    Entidade = "BandeiraCartaoEmpresa";
                    downloadDados.Download<BandeiraCartaoEmpresa>();
                    Entidade = "BandeiraCartaoIntegracao";
                    downloadDados.Download<BandeiraCartaoIntegracao>();
                    //Modelo Etiquetas
                    Entidade = "ModeloEtiqueta";
                    // Label models, purchase orders and their items follow.
                    downloadDados.Download<ModeloEtiqueta>();

                    //Download Ordem Compra
                    Entidade = "OrdemCompra";
                    // The purchase order header downloads before OrdemCompraItem.
                    downloadDados.Download<OrdemCompra>();

                    //Download Ordem Compra
                    Entidade = "OrdemCompraItem";
                    downloadDados.Download<OrdemCompraItem>();

                    //Download NormaTecnica 
                    Entidade = "NormaTecnicaSefaz";
                    // NormaTecnicaSefaz also downloads at login through AtualizarDadosNoLogin.
                    downloadDados.Download<NormaTecnicaSefaz>();
                    Entidade = "TefConfig";
                    // TefConfig is the last entity before the tax classification tables.
                    downloadDados.Download<TefConfig>();

                    Entidade = "CstIbsCbs";
                    // CstIbsCbs and ClasseTributaria come before TributacaoIbsCbs and
                    // TabelaAliquotasReferencia. AtualizarDadosProdutos uses the same order for
                    // these four.
                    downloadDados.Download<CstIbsCbs>();
                    Entidade = "ClasseTributaria";
                    downloadDados.Download<ClasseTributaria>();
                    Entidade = "TributacaoIbsCbs";
                    downloadDados.Download<TributacaoIbsCbs>();
                    Entidade = "TabelaAliquotasReferencia";
                    downloadDados.Download<TabelaAliquotasReferencia>();

                    // One transaction covers every download above. A failure anywhere skips the
                    // commit, and the catch reports the entity named in Entidade.
                    bancoDados.Commit();
                    // The IBPT table refresh, the installment relinks and the compaction run after
                    // Commit, so their work is outside the download transaction.
                    var atualizarTabelaIbpt = new IbptAppService();
                    atualizarTabelaIbpt.AtualizarDadosTabela();

                    ParcelaAppService parcelaAppService = new ParcelaAppService();
                    // Installments are relinked to customer and account ids only once all the
                    // downloads are committed.
                    parcelaAppService.AtualizarClienteId();
                    parcelaAppService.AtualizarContaPagarId();

                    // Compaction is the last step before returning either the success text or the
                    // partial-download warning.
                    bancoDados.CompactarBanco();
                    return retorno2;

                }

                // Returned when the Internet probe or the API flag is false. No database handle is
                // opened on this path.
                return "warning|Sem Conexão com a API, Tente novamente dentro de alguns minutos!";

            }
            catch (Exception ex)
            {
                // Rollback undoes every download of this pass, including the entities that
                // completed before the failing one.
                bancoDados?.Rollback();
                // The handle is released here after the rollback.
                bancoDados?.Dispose();
                // Entidade still holds the name of the entity being downloaded when the exception
                // was thrown, so the message names that entity.
                return retorno + Entidade?.ToUpper() + "Tente novamente dentro de alguns minutos!";
            }
        }

        /// <summary>
        /// Light refresh run at login. Inside one transaction it downloads NormaTecnicaSefaz
        /// without a date and then lets SetupPdvAppService refresh the PDV's released or blocked
        /// flags. Without a connection nothing runs. Any exception rolls the transaction back and
        /// is not passed on, so login continues with the local data.
        /// </summary>
        public void AtualizarDadosNoLogin()
        {
            if (Internet.Conectado()==true &&  Program.connectionApi == true)
            {
                var bancoDados = new BancoDados();

                // The transaction starts before the try, so the catch always has a started
                // transaction to roll back.
                bancoDados.BeginTransaction();
                try
                {
                    var downloadDados = new DownloadDadosService(bancoDados);

                    downloadDados.Download<NormaTecnicaSefaz>();

                    // Atualiza Flags de PDV Liberado/Bloqueado
                    SetupPdvAppService setupPdvAppService = new SetupPdvAppService();
                    setupPdvAppService.VerificaPdvLiberado();

                    // Commit comes after both steps, so an exception from VerificaPdvLiberado also
                    // discards the NormaTecnicaSefaz download.
                    bancoDados.Commit();
                }
                catch (Exception)
                {
                    // Sem resposta do ERP o login segue com os dados locais, como quando o PDV abriu sem a API.
                    bancoDados.Rollback();
                }
            }
        }

        /// <summary>
        /// Single-entity full download that recognizes only the name "Empresa", compared exactly
        /// and case-sensitively. Any other name still opens and commits a transaction with nothing
        /// in it. There is no catch, so exceptions reach the caller. Without a connection the
        /// method returns at once and leaves Entidade unchanged.
        /// </summary>
        public void Sincronizar(string _entidade)
        {
            if (Internet.Conectado() && Program.connectionApi == true)
            {
                var bancoDados = new BancoDados();

                bancoDados.BeginTransaction();
                var downloadDados = new DownloadDadosService(bancoDados);

                if (_entidade == "Empresa")
                {
                    Entidade = _entidade;
                    downloadDados.Download<Empresa>();
                }

                // Reached only when the download did not throw.
                bancoDados.Commit();

                // On success the property holds a status message, not an entity name.
                Entidade = "Download de Dados Realizado com Sucesso!";
            }
        }

        /// <summary>
        /// Refreshes the product catalog and its tax tables one entity at a time. Each entity goes
        /// through AtualizarDados with its own transaction and its own last sync date. Marca, the
        /// groups, units and tax codes come before Produto. Produto comes before its grade, kit and
        /// modality tables, and ListaPreco before its items. Entities finished before a failure
        /// stay committed. Without a connection AtualizarDados skips every entity, and the success
        /// text is still returned.
        /// </summary>
        public string AtualizarDadosProdutos()
        {
            try
            {

                // AtualizarDadosEntidade rethrows after logging, so the first failing entity jumps
                // to the catch and none after it run.
                AtualizarDados("Marca");
                AtualizarDados("GrupoProduto");
                AtualizarDados("SubgrupoProduto");
                AtualizarDados("UnidadeMedida");
                AtualizarDados("ModalidadeGrade");
                AtualizarDados("TributacaoIcms");
                AtualizarDados("Ncm");
                AtualizarDados("CestNcm");
                AtualizarDados("TributacaoPisCofins");
                AtualizarDados("Produto");
                AtualizarDados("ProdutoGrade");
                AtualizarDados("ProdutoKitComposicao");
                AtualizarDados("ProdutoModalidadeGrade");
                AtualizarDados("IcmsOrigemDestino");
                AtualizarDados("IcmsUfProduto");
                AtualizarDados("ListaPreco");
                AtualizarDados("ListaPrecoItem");
                AtualizarDados("ProdutoLote");

                AtualizarDados("CstIbsCbs");
                AtualizarDados("ClasseTributaria");
                AtualizarDados("TributacaoIbsCbs");
                AtualizarDados("TabelaAliquotasReferencia");

                return "success|Download de Dados Realizado com Sucesso!";
            }
            catch (Exception ex)
            {
                // The exception is not logged again here, because AtualizarDadosEntidade already
                // recorded it through RegistrarErroSincronizacao.
                return "warning|Falha ao atualizar dados dos produtos!";
            }

        }

        /// <summary>
        /// Refreshes conditional sale headers and then their items, so the items' header links
        /// resolve. Every exception is caught and the caller gets no result.
        /// </summary>
        public void AtualizarVendaCondicional()
        {
            try
            {
                if (Internet.Conectado() && Program.connectionApi == true)
                {
                    AtualizarDados("VendaCondicional");
                    AtualizarDados("VendaCondicionalItem");

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Refreshes advances and then their movements. Returns false only when one of them throws.
        /// Without a connection nothing is downloaded and true is returned.
        /// </summary>
        public bool AtualizarAnteciapacao()
        {
            try
            {
                if (Internet.Conectado() && Program.connectionApi == true)
                {
                    this.AtualizarDados("AntecipacaoClienteFornecedor");
                    this.AtualizarDados("AntecipacaoMovimento");
                }

                return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Volatile read, so a caller on another thread sees the flag that AtualizarDadosPessoas
        /// sets and clears through Interlocked.
        /// </summary>
        public bool SincronizandoPessoas() => Volatile.Read(ref _sincronizandoPessoas) == 1;

        /// <summary>
        /// Refreshes customers and the related address, phone, credit-analysis, authorized-person
        /// and advance tables, returning a "kind|message" string. Cliente goes first because the
        /// address and phone cases relink to Cliente rows by pes_id. Each entity takes the static
        /// update lock separately, so an AtualizarDados call from another thread can run between
        /// two of these entities.
        /// </summary>
        public string AtualizarDadosPessoas()
        {
            // Only one people sync runs at a time across all instances, because the flag is
            // static. A second caller is logged and turned away instead of waiting.
            if (Interlocked.CompareExchange(ref _sincronizandoPessoas, 1, 0) != 0)
            {
                // The refused call is recorded through RegistrarErroSincronizacao, which never
                // throws, and then the caller gets the "already running" warning.
                RegistrarErroSincronizacao("AtualizarDadosPessoas ignorado: sincronização de pessoas já em andamento");
                return "warning|Atualização de Pessoas já está em andamento!";
            }

            try
            {
                if (Internet.Conectado() && Program.connectionApi == true)
                {
                    AtualizarDados("Cliente");
                    AtualizarDados("ClienteEndereco");
                    AtualizarDados("ClienteTelefone");
                    AtualizarDados("AnaliseCredito");
                    AtualizarDados("PessoaAutorizada");
                    AtualizarDados("AntecipacaoClienteFornecedor");
                    AtualizarDados("AntecipacaoMovimento");
                    // Reached only when all seven entities completed.
                    return "success|Download de Dados Realizado com Sucesso!";
                }

                // Returned when the Internet probe or the API flag is false. No entity is touched,
                // and the finally still clears the flag.
                return "warning|Sem conexão com a API ou sem Internet!";
            }
            catch (Exception ex)
            {
                // Unlike AtualizarDadosProdutos, this method logs the exception again through
                // RegistrarLogErro, in addition to the record AtualizarDadosEntidade already
                // wrote.
                RegistrarLogErro.RegistrarErro(ex);
                return "warning|Falha ao atualizar dados de Pessoas!";
            }
            finally
            {
                // The flag is always cleared, including after an exception or when there is no
                // connection, so the next call is not refused forever.
                Interlocked.Exchange(ref _sincronizandoPessoas, 0);
            }
        }

        /// <summary>
        /// Grava o erro de sincronização em ErroGravacaoDados, sem propagar falhas da gravação.
        /// </summary>
        private void RegistrarErroSincronizacao(string mensagem, Exception ex = null)
        {
            // Any failure while composing or saving the record is swallowed, so callers inside
            // catch blocks keep their own exception flow.
            try
            {
                // When an exception is given, its full ToString output (type, message and stack
                // trace) is appended after " => ".
                string conteudo = ex == null ? mensagem : mensagem + " => " + ex.ToString();
                // The source name is always this class's name, and the final argument is always
                // false.
                new ErroGravacaoDadosAppService().IncluirDadosErro(
                    "SincronizaDadosAppService",
                    conteudo,
                    DateTime.Now,
                    false
                );
            }
            catch
            {
                // Fail-safe: logging nunca pode derrubar a operação chamadora
            }
        }

        /// <summary>
        /// Public entry for one entity. It checks the connection and runs the update under the
        /// static lock. Without a connection it returns without doing anything. With one,
        /// exceptions from AtualizarDadosEntidade reach the caller after being logged.
        /// </summary>
        public void AtualizarDados(string _entidade)
        {
            if (Internet.Conectado() && Program.connectionApi == true)
            {
                // The static lock runs entity updates one at a time across all instances, so two
                // transactions never interleave on the local database.
                lock (_lockAtualizarDados)
                {
                    AtualizarDadosEntidade(_entidade);
                }
            }
        }

        /// <summary>
        /// Downloads one entity incrementally from its last sync date, in its own transaction. It
        /// then runs that entity's relink SQL and the generic cleanup of PDV-made rows, and
        /// commits. A name that matches no case downloads nothing, but the cleanup and the commit
        /// still run.
        /// </summary>
        private void AtualizarDadosEntidade(string _entidade)
        {
            // A fresh handle per call, shared by the sync-date lookup, the download service and
            // every command below.
            var bancoDados = new BancoDados();
            var repositorioSincronizacao = new RepositorioBase<Sincronizacao>(bancoDados);

            // The name is compared in lower case on both sides, so "cliente" and "Cliente" read
            // the same Sincronizacao record.
            Sincronizacao dadosSincronizacao = repositorioSincronizacao.Buscar(s => s.entidade.ToLower() == _entidade.ToLower());
            // With no sync record the date falls back to 1900-01-01, so the first incremental
            // download asks for everything.
            var dataDados = dadosSincronizacao == null ? new DateTime(1900, 01, 01) : dadosSincronizacao.ultimaSincronizacao;

            // The date is read before the transaction starts; the download and every fix-up below
            // are committed together or rolled back together.
            bancoDados.BeginTransaction();
            try
            {

                var downloadDados = new DownloadDadosService(bancoDados);

                switch (_entidade)
                {
                    case "AnaliseCredito":
                        // DownloadAtualizacaoDados returns a task. .Result blocks until the task
                        // finishes and yields the downloaded rows. Some cases loop over them for
                        // relinks, and others ignore them.
                        var analisesCredito = downloadDados.DownloadAtualizacaoDados<AnaliseCredito>(dataDados).Result;
                        break;
                    case "Banco":
                        // The dated Download<T> overload is used for entities that need no relink
                        // step in this method.
                        downloadDados.Download<Banco>(dataDados);
                        break;
                    case "AdquirenteCartao":
                        downloadDados.Download<AdquirenteCartao>(dataDados);
                        break;
                    case "BoletoCarteira":
                        downloadDados.Download<BoletoCarteira>(dataDados);
                        break;
                    case "BoletoConvenio":
                        // This entity is downloaded in full and does not use the last sync date.
                        downloadDados.Download<BoletoConvenio>();
                        break;
                    case "BoletoEspecie":
                        downloadDados.Download<BoletoEspecie>(dataDados);
                        break;
                    case "Cbo":
                        downloadDados.Download<Cbo>(dataDados);
                        break;
                    case "CfopCupomFiscal":
                        downloadDados.Download<CfopCupomFiscal>(dataDados);
                        break;
                    case "Cheque":
                        downloadDados.Download<Cheque>(dataDados);
                        break;
                    case "Cliente":
                        // Cliente has no relink step of its own, because the address, phone,
                        // conditional sale and authorized-person cases relink to it.
                        var clientes = downloadDados.DownloadAtualizacaoDados<Cliente>(dataDados).Result;
                        break;
                    case "ClienteEndereco":
                        var clienteEnderecos = downloadDados.DownloadAtualizacaoDados<ClienteEndereco>(dataDados).Result;
                        // The UPDATE runs once per downloaded address. If two addresses with
                        // pes_id 10 arrive, the statement for pes_id 10 runs twice with the same
                        // effect.
                        foreach (var clienteEndereco in clienteEnderecos)
                        {
                            // Each downloaded address is linked to its local customer through
                            // pes_id. Orphan rows without a server id are then removed, but only
                            // when something was downloaded.
                            bancoDados.ExecutaComando($"UPDATE ClienteEndereco SET ClienteId = (SELECT Cliente.Id FROM Cliente WHERE Cliente.pes_id = ClienteEndereco.pes_id) WHERE ClienteEndereco.pes_id =  {clienteEndereco.pes_id}");
                        }

                        if (clienteEnderecos.Count > 0)
                        {
                            // A row counts as orphaned when its ClienteId matches no Cliente.Id.
                            // That includes a ClienteId set to null because no customer had the
                            // row's pes_id.
                            bancoDados.ExecutaComando("DELETE FROM ClienteEndereco WHERE pee_id IS NULL AND NOT EXISTS( SELECT 1 FROM Cliente WHERE Cliente.Id = ClienteEndereco.ClienteId)");
                        }


                        break;
                    case "ClienteTelefone":
                        // Phones follow the same pattern as addresses: relink by pes_id, then
                        // remove phones without a psc_id whose customer no longer resolves.
                        var clienteTelefones = downloadDados.DownloadAtualizacaoDados<ClienteTelefone>(dataDados).Result;
                        foreach (var telefone in clienteTelefones)
                        {
                            bancoDados.ExecutaComando($"UPDATE ClienteTelefone SET ClienteId = (SELECT Cliente.Id FROM Cliente WHERE Cliente.pes_id = ClienteTelefone.pes_id) WHERE ClienteTelefone.pes_id =  {telefone.pes_id}");
                        }

                        if (clienteTelefones.Count > 0)
                        {
                            bancoDados.ExecutaComando("DELETE FROM ClienteTelefone WHERE psc_id IS NULL AND NOT EXISTS( SELECT 1 FROM Cliente WHERE Cliente.Id = ClienteTelefone.ClienteId)");
                        }
                        break;
                    case "CondicaoPagamento":
                        downloadDados.Download<CondicaoPagamento>(dataDados);
                        break;
                    case "ContaCorrente":
                        downloadDados.Download<ContaCorrente>(dataDados);
                        break;
                    case "ContaPagarReceber":
                        // In this single-entity path, ContaPagarReceber downloads without the
                        // AtualizarIdCliente step that the full pass runs after it.
                        downloadDados.Download<ContaPagarReceber>(dataDados);
                        break;
                    case "CorrelacaoCfop":
                        downloadDados.Download<CorrelacaoCfop>(dataDados);
                        break;
                    case "DefinicaoBoleto":
                        downloadDados.Download<DefinicaoBoleto>(dataDados);
                        break;
                    case "Empresa":
                        downloadDados.Download<Empresa>(dataDados);
                        break;
                    case "Estado":
                        downloadDados.Download<Estado>(dataDados);
                        break;
                    case "EstadoCivil":
                        downloadDados.Download<EstadoCivil>(dataDados);
                        break;
                    case "FormaPagamento":
                        downloadDados.Download<FormaPagamento>(dataDados);
                        break;
                    case "FormaPgtoCondicaoPgto":
                        downloadDados.Download<FormaPgtoCondicaoPgto>(dataDados);
                        break;
                    case "LocaisEmpresa":
                        downloadDados.Download<LocaisEmpresa>(dataDados);
                        break;
                    case "LocalConfigNfe":
                        downloadDados.Download<LocalConfigNFe>(dataDados);
                        break;
                    case "Marca":
                        // The product-side entities use DownloadAtualizacaoDados but need no
                        // relink here. The result is kept only as the awaited value.
                        var marcas = downloadDados.DownloadAtualizacaoDados<Marca>(dataDados).Result;
                        break;
                    case "GrupoProduto":
                        var grupos = downloadDados.DownloadAtualizacaoDados<GrupoProduto>(dataDados).Result;
                        break;
                    case "SubgrupoProduto":
                        var subgrupos = downloadDados.DownloadAtualizacaoDados<SubgrupoProduto>(dataDados).Result;
                        break;
                    case "UnidadeMedida":
                        var unidadesMedida = downloadDados.DownloadAtualizacaoDados<UnidadeMedida>(dataDados).Result;
                        break;
                    case "ModalidadeGrade":
                        var modalidadesGrades = downloadDados.DownloadAtualizacaoDados<ModalidadeGrade>(dataDados).Result;
                        break;
                    case "TributacaoIcms":
                        var tributacoesIcms = downloadDados.DownloadAtualizacaoDados<TributacaoIcms>(dataDados).Result;
                        break;
                    case "Ncm":
                        var ncms = downloadDados.DownloadAtualizacaoDados<Ncm>(dataDados).Result;
                        break;
                    case "CestNcm":
                        var cestNcms = downloadDados.DownloadAtualizacaoDados<CestNcm>(dataDados).Result;
                        break;
                    case "TributacaoPisCofins":
                        var tributacoesPisCofins = downloadDados.DownloadAtualizacaoDados<TributacaoPisCofins>(dataDados).Result;
                        break;
                    case "Produto":
                        var produtos = downloadDados.DownloadAtualizacaoDados<Produto>(dataDados).Result;
                        break;
                    case "ProdutoGrade":
                        var produtosGrades = downloadDados.DownloadAtualizacaoDados<ProdutoGrade>(dataDados).Result;
                        break;
                    case "ProdutoLote":
                        var produtosLotes = downloadDados.DownloadAtualizacaoDados<ProdutoLote>(dataDados).Result;
                        break;
                    case "ProdutoKitComposicao":
                        var produtosKitComposicao = downloadDados.DownloadAtualizacaoDados<ProdutoKitComposicao>(dataDados).Result;
                        break;
                    case "ProdutoModalidadeGrade":
                        // Grid modality links are cleared before the download, so the local table
                        // ends up with only what this download returns; with an old sync date that
                        // may be just the recent changes.
                        bancoDados.ExecutaComando("DELETE FROM PRODUTOMODALIDADEGRADE");
                        var produtosModalidadeGrade = downloadDados.DownloadAtualizacaoDados<ProdutoModalidadeGrade>(dataDados).Result;
                        break;
                    case "IcmsOrigemDestino":
                        var icmsOrigemDestino = downloadDados.DownloadAtualizacaoDados<IcmsOrigemDestino>(dataDados).Result;
                        break;
                    case "IcmsUfProduto":
                        var icmsUfProduto = downloadDados.DownloadAtualizacaoDados<IcmsUfProduto>(dataDados).Result;
                        break;
                    case "ListaPreco":
                        var listasPreco = downloadDados.DownloadAtualizacaoDados<ListaPreco>(dataDados).Result;
                        break;
                    case "ListaPrecoItem":
                        var listasPrecoItens = downloadDados.DownloadAtualizacaoDados<ListaPrecoItem>(dataDados).Result;
                        break;
                    case "ListaPrecoCliente":
                        downloadDados.Download<ListaPrecoCliente>(dataDados);
                        break;
                    case "ListaPrecoVendedor":
                        downloadDados.Download<ListaPrecoVendedor>(dataDados);
                        break;
                    case "ModeloDocFiscal":
                        downloadDados.Download<ModeloDocFiscal>(dataDados);
                        break;
                    case "OcorrenciaCheque":
                        downloadDados.Download<OcorrenciaCheque>(dataDados);
                        break;
                    case "Pais":
                        downloadDados.Download<Pais>(dataDados);
                        break;
                    case "Parcela":
                        // Parcela also gets no account or customer relink in this path. The full
                        // pass does that after its commit.
                        downloadDados.Download<Parcela>(dataDados);
                        break;
                    case "Parcelamento":
                        downloadDados.Download<Parcelamento>(dataDados);
                        break;
                    case "Pedido":
                        var pedidos = downloadDados.DownloadAtualizacaoDados<Pedido>(dataDados).Result;
                        foreach (Pedido pedido in pedidos)
                        {
                            // Items and payments of each downloaded order are deleted so the later
                            // PedidoItem and PedidoFormaPgto downloads replace them, not add to
                            // them; those two must run after Pedido.
                            bancoDados.ExecutaComando($"DELETE from PedidoItem where pedidoitem.ped_id =  {pedido.ped_id}");
                            bancoDados.ExecutaComando($"DELETE from PedidoFormaPgto where PedidoFormaPgto.ped_id =  {pedido.ped_id}");
                        }
                        // Customer ids on the downloaded orders are refreshed after their child
                        // rows have been cleared.
                        new PedidoAppService().AtualizarIdCliente();
                        break;
                    case "PedidoFormaPgto":
                        var pedidosFormaPgto = downloadDados.DownloadAtualizacaoDados<PedidoFormaPgto>(dataDados).Result;
                        // PedidoFormaPgto and PedidoItem each call AtualizarIdPedido after their
                        // own download, so each is linked whichever of the two runs first.
                        new PedidoAppService().AtualizarIdPedido();
                        break;
                    case "PedidoItem":
                        var pedidosItens = downloadDados.DownloadAtualizacaoDados<PedidoItem>(dataDados).Result;
                        new PedidoAppService().AtualizarIdPedido();
                        break;
                    case "QuestaoLimiteCredito":
                        downloadDados.Download<QuestaoLimiteCredito>(dataDados);
                        break;
                    case "RespostaLimiteCredito":
                        downloadDados.Download<RespostaLimiteCredito>(dataDados);
                        break;
                    case "SerieFiscal":
                        downloadDados.Download<SerieFiscal>(dataDados);
                        break;
                    case "ServicosLc116":
                        downloadDados.Download<ServicosLc116>(dataDados);
                        break;
                    case "StatusPedido":
                        downloadDados.Download<StatusPedido>(dataDados);
                        break;
                    case "TipoEndereco":
                        downloadDados.Download<TipoEndereco>(dataDados);
                        break;
                    case "TipoTelefone":
                        downloadDados.Download<TipoTelefone>(dataDados);
                        break;
                    case "Usuario":
                        downloadDados.Download<Usuario>(dataDados);
                        break;
                    case "VendaCondicional":
                        var vendasCondicional = downloadDados.DownloadAtualizacaoDados<VendaCondicional>(dataDados).Result;
                        foreach (var vendaCondicional in vendasCondicional)
                        {
                            // Conditional sale headers link to customers through cli_id, whereas
                            // addresses and phones link through pes_id.
                            bancoDados.ExecutaComando($"UPDATE VendaCondicional SET ClienteId = (SELECT Id FROM Cliente where Cliente.cli_id = VendaCondicional.cli_id) WHERE vnc_id = {vendaCondicional.vnc_id}");
                        }
                        break;
                    case "VendaCondicionalItem":
                        var vendasCondicionalItens = downloadDados.DownloadAtualizacaoDados<VendaCondicionalItem>(dataDados).Result;
                        foreach (var vendaCondicionalItem in vendasCondicionalItens)
                        {
                            // Items link to their header's local Id through vnc_id.
                            // VendaCondicional must have been downloaded earlier for the subquery
                            // to find the header.
                            bancoDados.ExecutaComando($"UPDATE VendaCondicionalItem SET VendaCondicionalId = (SELECT VendaCondicional.Id FROM VendaCondicional WHERE VendaCondicional.vnc_id = VendaCondicionalItem.vnc_id) WHERE VendaCondicionalItem.vnc_id =  {vendaCondicionalItem.vnc_id}");
                        }
                        break;
                    case "Vendedor":
                        downloadDados.Download<Vendedor>(dataDados);
                        break;
                    case "Orcamento":
                        // Orcamento uses the dated Download overload and then refreshes the
                        // customer link through OrcamentoAppService.
                        downloadDados.Download<Orcamento>(dataDados);
                        new OrcamentoAppService().AtualizarIdCliente();
                        break;
                    case "OrcamentoItem":
                        downloadDados.Download<OrcamentoItem>(dataDados);
                        // Removes PDV-made quote items before AtualizarIdOrcamento remaps the
                        // survivors. The generic cleanup after the switch runs again for this
                        // entity.
                        ApagarLinhasFeitasNoPdvJaBaixadas(bancoDados, _entidade);
                        new OrcamentoAppService().AtualizarIdOrcamento();
                        break;
                    case "OrcamentoFormaPagamento":
                        downloadDados.Download<OrcamentoFormaPagamento>(dataDados);
                        ApagarLinhasFeitasNoPdvJaBaixadas(bancoDados, _entidade);
                        new OrcamentoAppService().AtualizarIdOrcamentoPgto();
                        break;
                    case "ParametrosEmpresa":
                        // Parameters use the dated overload like the other reference tables and
                        // have no relink.
                        downloadDados.Download<ParametrosEmpresa>(dataDados);
                        break;
                    case "ParametrosLocal":
                        downloadDados.Download<ParametrosLocal>(dataDados);
                        break;
                    case "CampoAdicional":
                        downloadDados.Download<CampoAdicional>(dataDados);
                        break;
                    case "CampoAdicionalCliente":
                        downloadDados.Download<CampoAdicionalCliente>(dataDados);
                        break;
                    case "ClienteCampoAdicional":
                        downloadDados.Download<ClienteCampoAdicional>(dataDados);
                        break;
                    case "AntecipacaoClienteFornecedor":
                        // Advances need no relink here. Their movements are relinked to them in
                        // the AntecipacaoMovimento case.
                        var antecipacao = downloadDados.DownloadAtualizacaoDados<AntecipacaoClienteFornecedor>(dataDados).Result;
                        break;
                    case "AntecipacaoMovimento":
                        var antecipacaoMovimento = downloadDados.DownloadAtualizacaoDados<AntecipacaoMovimento>(dataDados).Result;
                        foreach (var movimento in antecipacaoMovimento)
                        {
                            // Movements are relinked to the local advance through acf_id, and
                            // local rows without a server anm_id for that advance are dropped as
                            // replaced by the download.
                            bancoDados.ExecutaComando($"UPDATE AntecipacaoMovimento SET Id_Antecipacao = (SELECT AntecipacaoClienteFornecedor.Id FROM AntecipacaoClienteFornecedor WHERE AntecipacaoClienteFornecedor.acf_id = AntecipacaoMovimento.acf_id) WHERE AntecipacaoMovimento.acf_id = {movimento.acf_id}");
                            bancoDados.ExecutaComando($"DELETE FROM AntecipacaoMovimento WHERE anm_id is null and acf_id  = {movimento.acf_id}");
                        }
                        break;
                    case "ContaGerencial":
                        downloadDados.Download<ContaGerencial>(dataDados);
                        break;

                    case "Fornecedor":
                        downloadDados.Download<Fornecedor>(dataDados);
                        break;

                    case "Historico":
                        downloadDados.Download<Historico>(dataDados);
                        break;

                    case "CategoriaContaGerencial":
                        downloadDados.Download<CategoriaContaGerencial>(dataDados);
                        break;
                    case "PessoaAutorizada":
                        var pessoasAutorizadas = downloadDados.DownloadAtualizacaoDados<PessoaAutorizada>(dataDados).Result;
                        if (pessoasAutorizadas.Count > 0)
                        {
                            // The customer link is recomputed for the whole table, not only for
                            // downloaded rows, whenever anything came back.
                            bancoDados.ExecutaComando("UPDATE PessoaAutorizada SET ClienteId = (SELECT Cliente.Id FROM Cliente WHERE Cliente.cli_id = PessoaAutorizada.cli_id )");
                            bancoDados.ExecutaComando("DELETE FROM PessoaAutorizada WHERE cli_id IS NULL AND NOT EXISTS( SELECT 1 FROM Cliente WHERE Cliente.Id = PessoaAutorizada.ClienteId)");
                        }
                        foreach (var pessoaAutorizada in pessoasAutorizadas)
                        {
                            // For each downloaded person, PDV-made rows (no pea_id) with the same
                            // cli_id are deleted. After the switch, the generic cleanup also
                            // removes the ones matched through ClienteId.
                            bancoDados.ExecutaComando($"DELETE FROM PessoaAutorizada WHERE pea_id is null and cli_id  = {pessoaAutorizada.cli_id}");
                        }
                        break;
                    case "GrauParentesco":
                        downloadDados.Download<GrauParentesco>(dataDados);
                        break;
                    case "BandeiraCartao":
                        downloadDados.Download<BandeiraCartao>(dataDados);
                        break;
                    case "BandeiraCartaoEmpresa":
                        downloadDados.Download<BandeiraCartaoEmpresa>(dataDados);
                        break;
                    case "RecebimentoCartao":
                        downloadDados.Download<RecebimentoCartao>(dataDados);
                        break;
                    case "RecebimentoCartaoParcela":
                        downloadDados.Download<RecebimentoCartaoParcela>(dataDados);
                        break;

                    case "ModeloEtiqueta":
                        downloadDados.Download<ModeloEtiqueta>(dataDados);
                        break;

                    case "OrdemCompra":
                        downloadDados.Download<OrdemCompra>(dataDados);
                        break;

                    case "OrdemCompraItem":
                        downloadDados.Download<OrdemCompraItem>(dataDados);
                        break;

                    case "NormaTecnicaSefaz":
                        downloadDados.Download<NormaTecnicaSefaz>(dataDados);
                        break;

                    case "TefConfig":
                        downloadDados.Download<TefConfig>(dataDados);
                        break;

                    case "CstIbsCbs":
                        var cstIbsCbs = downloadDados.DownloadAtualizacaoDados<CstIbsCbs>(dataDados).Result;
                        break;
                    case "ClasseTributaria":
                        var classeTributaria = downloadDados.DownloadAtualizacaoDados<ClasseTributaria>(dataDados).Result;
                        break;
                    case "TributacaoIbsCbs":
                        var tributacaoIbsCbs = downloadDados.DownloadAtualizacaoDados<TributacaoIbsCbs>(dataDados).Result;
                        break;
                    case "TabelaAliquotasReferencia":
                        var tabelaAliquotasReferencia = downloadDados.DownloadAtualizacaoDados<TabelaAliquotasReferencia>(dataDados).Result;
                        break;
                }
                // Generic cleanup for the entities listed in LinhasFeitasNoPdvJaBaixadas. For any
                // other name it does nothing.
                ApagarLinhasFeitasNoPdvJaBaixadas(bancoDados, _entidade);

                // Commit happens only after the download, the relinks and the cleanup have all
                // succeeded.
                bancoDados.Commit();
            }
            catch (Exception ex)
            {
                // Receives the rollback's failure message, if there is one, so the log text can
                // report whether the rollback worked.
                string traceErro = null;
                // The rollback failure is only recorded so that the original exception is logged
                // and rethrown unchanged.
                try { bancoDados.Rollback(); }
                catch (Exception rbEx) { traceErro = rbEx.Message; }

                // Example: a failed Produto download logs "Falha no download da entidade Produto
                // (rollback ok)", followed by " => " and the exception text.
                RegistrarErroSincronizacao(
                    $"Falha no download da entidade {_entidade} (rollback {(traceErro != null ? "falhou: " + traceErro : "ok")})",
                    ex
                );

                // The exception is rethrown so that callers such as AtualizarDadosProdutos stop at
                // the first failing entity.
                throw;
            }
        }

        /// <summary>
        /// Uploads queued changes. A general pass picks unblocked entries queued at least five
        /// minutes ago; a call with an id picks only that unblocked entry. Each entry is claimed
        /// with statusEnvio 1, and its JSON is adjusted for a few entities. It is then posted, or
        /// deleted by URL. On success the server's ids are written into local rows and the entry is
        /// removed. On failure the error is stored, attempts are counted, the entry may be blocked,
        /// and one support ticket is opened. The fixed success text is returned whenever the
        /// connection check passes, even if some entries failed.
        /// </summary>
        public string Enviar(int? idSincronizacao = null)
        {
            // The instance is locked for the whole pass, so a second pass on the same instance
            // from another thread waits until this one ends.
            lock (this)
            {
                if (Internet.Conectado() == true && Program.connectionApi == true)
                {
                    // This handle is used only for its arquivoBancoDados path, which the raw
                    // SQLiteConnection below opens.
                    var bancoDados = new BancoDados();
                    // Enviar writes through its own connections: a BancoDados opened while it runs (a ticket's
                    // error record, a queued ticket) keeps out of a transaction open on this thread (Sincronizar's),
                    // whose lock those connections would wait on.
                    using (BancoDados.ForaDaTransacao())
                    using (var conexao = new SQLite.SQLiteConnection(bancoDados.arquivoBancoDados, false))
                    {
                        // Only entries queued at least five minutes ago are picked up in a general
                        // pass, leaving time for the operation that queued them to finish. A
                        // targeted call by id ignores this delay.
                        var dataAtual = DateTime.Now.AddMinutes(-5   );

                        // Blocked entries are never sent here, not even by explicit id;
                        // DesbloqueioDadosSinronizacao must clear the block first.
                        var dadosPendentes = idSincronizacao == null ? _repositorioSincronizacaoDadosPendentes.Consultar<SincronizacaoDadosPendentes>(s => s.bloquearsincronizacao != true && s.datainclusao <= dataAtual)
                        .ToList() : _repositorioSincronizacaoDadosPendentes.Consultar<SincronizacaoDadosPendentes>(s => s.Id == idSincronizacao && s.bloquearsincronizacao != true).ToList();

                        // One Http client serves every request in this pass.
                        var http = new Http();

                        // Entries are sent in insertion order (ascending Id), so parents queued
                        // first reach the server before the children that reference them.
                        foreach (var item in dadosPendentes.OrderBy(o => o.Id))
                        {
                            // The queue row is re-read from the database instead of trusting the
                            // copy in the list, because a nested Enviar call (contingency or
                            // invoice pairing) may already have claimed or sent it; statusEnvio 1
                            // means the row is currently being sent and is skipped, as is a row
                            // already sent and removed.
                            if ((_repositorioSincronizacaoDadosPendentes.BuscarPorId(item.Id)?.statusEnvio ?? 1) != 1)
                            {
                                // The row is marked as being sent and saved before any HTTP call,
                                // so a concurrent or reentrant pass sees it as claimed. If the
                                // process dies mid-send, the row stays at 1 and is skipped until
                                // AlterarStatus resets it.
                                item.statusEnvio = 1;
                                // The claim is saved through the queue repository before the
                                // method check, so DELETE entries are claimed the same way as POST
                                // entries.
                                _repositorioSincronizacaoDadosPendentes.Editar(item);

                                // Method names compare case-insensitively. An entry whose method
                                // is neither POST nor DELETE stays claimed at statusEnvio 1, so
                                // later passes skip it.
                                if (item.metodo.ToUpper() == "POST")
                                {
                                    try
                                    {
                                        // An entry without an entity name skips the payload
                                        // adjustments and the id mapping, and is simply removed on
                                        // HTTP 200.
                                        if (!String.IsNullOrEmpty(item.entidade))
                                        {
                                            if (item.entidade.ToLower() == "vendacondicional")
                                            {
                                                // JToken.HasValues is false for every scalar value,
                                                // so the lookup branch below runs whenever cli_id
                                                // holds null or any plain value, including a number.
                                                var cliId = JObject.Parse(item.conteudo)["cli_id"];
                                                // A conditional sale sent without a server customer
                                                // id gets one through the local customer found by
                                                // CPF, or else by CNPJ, in the payload.
                                                if (!cliId.HasValues)
                                                {
                                                    var bancoLocal = new BancoDados();
                                                    var repositorio = new RepositorioBase<VendaCondicional>(bancoLocal);

                                                    // The payload is parsed again into a separate
                                                    // object. That object receives the found cli_id and
                                                    // is serialized back into item.conteudo, which is
                                                    // what gets posted.
                                                    var json = JObject.Parse(item.conteudo);
                                                    var repositorioCliente = new RepositorioBase<Cliente>(new BancoDados());
                                                    Cliente cliente = null;

                                                    // CPF takes precedence. CNPJ is looked up only when
                                                    // the CPF field is missing or empty.
                                                    if (!string.IsNullOrEmpty((string)json["pef_cpf"]))
                                                    {
                                                        var cpf = json["pef_cpf"].ToString();
                                                        cliente = repositorioCliente.Buscar(c => c.pef_cpf == cpf);
                                                        json["cli_id"] = cliente.cli_id;
                                                        item.conteudo = JsonConvert.SerializeObject(json);
                                                    }
                                                    else if (!String.IsNullOrEmpty((string)json["pej_cnpj"]))
                                                    {
                                                        var cnpj = json["pej_cnpj"].ToString();
                                                        cliente = repositorioCliente.Buscar(c => c.pej_cnpj == cnpj);
                                                        json["cli_id"] = cliente.cli_id;
                                                        item.conteudo = JsonConvert.SerializeObject(json);
                                                    }
                                                }
                                            }
                                            //Sincronizar Notfiscal caso exista uma NotaFiscalcontingencia pendente
                                            else if (item.entidade.ToLower() == "notafiscalcontingencia")
                                            {
                                                // The matching invoice entry is found by entity name
                                                // and the same valorentidadepk. The nested send by
                                                // its Id does not apply the five-minute delay.
                                                var dadosSincronizacaoNotaFiscal = _repositorioSincronizacaoDadosPendentes.Buscar(s => s.entidade.ToLower() == "notafiscal" && s.valorentidadepk == item.valorentidadepk);
                                                if (dadosSincronizacaoNotaFiscal != null)
                                                {
                                                    // A contingency entry first forces the send of the
                                                    // normal invoice entry with the same key. The lock
                                                    // on this object is reentrant on the same thread, so
                                                    // the nested call does not deadlock.
                                                    this.Enviar(dadosSincronizacaoNotaFiscal.Id);
                                                }
                                            }
                                            else if (item.entidade.ToLower() == "orcamento" && item.url == "Orcamento/EditarOrcamento")
                                            {
                                                // An edit queued before the insert's answer carries orc_id 0: the
                                                // ERP's id is taken from the PDV's quote at send time.
                                                var conteudoJson = JObject.Parse(item.conteudo);
                                                // Example: local quote Id 7, whose row now has
                                                // orc_id 345, sends 345. If the query returns null,
                                                // the payload's own orc_id is kept.
                                                conteudoJson["orc_id"] = conexao.ExecuteScalar<long?>("SELECT orc_id FROM Orcamento WHERE Id = ?", item.valorentidadepk) ?? (long)conteudoJson["orc_id"];
                                                item.conteudo = JsonConvert.SerializeObject(conteudoJson);
                                            }
                                            else if (item.entidade.ToLower() == "notafiscal")
                                            {
                                                // The invoice payload and the local invoice row are
                                                // read together. The row decides whether emission is
                                                // switched off, and which local customer supplies
                                                // the recipient's server id.
                                                var conteudoJson = JObject.Parse(item.conteudo);

                                                var repositorioNfe = new RepositorioBase<NotaFiscal>(new BancoDados());
                                                // Loaded by the entry's valorentidadepk. A null
                                                // result leaves both the emission flag and the
                                                // recipient untouched.
                                                var nfe = repositorioNfe.BuscarPorId(item.valorentidadepk);

                                                // When the invoice is still awaiting send and is a
                                                // fiscal document, the emission flag is turned off
                                                // in the payload, so the server stores the data
                                                // without issuing the document again.
                                                if (nfe != null && (bool)conteudoJson["emitirNfe"] == true)
                                                {
                                                    // Both conditions must hold: the status is
                                                    // Aguardando_Envio and ntf_docfiscal is true.
                                                    // Otherwise emitirNfe goes to the server unchanged.
                                                    if ((nfe.ntf_status == (int)eStatusNotaFiscal.Aguardando_Envio && nfe.ntf_docfiscal == true))
                                                    {
                                                        conteudoJson["emitirNfe"] = false;
                                                        item.conteudo = Newtonsoft.Json.JsonConvert.SerializeObject(conteudoJson);
                                                    }
                                                }

                                                var dadosDestinatario = conteudoJson["dadosDestinatario"];

                                                // dadosPessoa is the token stored under
                                                // dadosDestinatario's pes_id key. The checks below
                                                // look for a nested pes_id key inside that token.
                                                var dadosPessoa = dadosDestinatario["pes_id"];
                                                // The recipient's server person id is filled only
                                                // when the payload has the key with an empty value.
                                                // The local customer's pes_id comes first, then a
                                                // lookup by CPF, then by CNPJ.
                                                if (dadosPessoa["pes_id"] != null && !dadosPessoa["pes_id"].HasValues)
                                                {
                                                    // Without a local invoice, or when the invoice has
                                                    // no customer, the recipient's pes_id is left as it
                                                    // is in the payload.
                                                    if (nfe != null && nfe.ClienteId.HasValue)
                                                    {
                                                        var repositorioCliente = new RepositorioBase<Cliente>(new BancoDados());
                                                        var cliDest = repositorioCliente.BuscarPorId(nfe.ClienteId.Value);

                                                        if (cliDest != null)
                                                        {
                                                            // Once the local customer is found, its own pes_id
                                                            // wins. The CPF and CNPJ lookups run only when that
                                                            // customer has no pes_id.
                                                            if (cliDest.pes_id != null)
                                                            {
                                                                dadosPessoa["pes_id"] = cliDest.pes_id;
                                                                dadosDestinatario["pes_id"] = dadosPessoa;
                                                                conteudoJson["dadosDestinatario"] = dadosDestinatario;
                                                                item.conteudo = JsonConvert.SerializeObject(conteudoJson);
                                                            }
                                                            else if (!string.IsNullOrEmpty((string)dadosPessoa["pef_cpf"]))
                                                            {
                                                                var cpf = dadosPessoa["pef_cpf"].ToString();
                                                                // The CPF lookup replaces cliDest. If it finds no
                                                                // customer, or one without a pes_id, the payload is
                                                                // left unchanged.
                                                                cliDest = repositorioCliente.Buscar(c => c.pef_cpf == cpf);
                                                                if (cliDest != null && cliDest.pes_id != null)
                                                                {
                                                                    dadosPessoa["pes_id"] = cliDest.pes_id;
                                                                    dadosDestinatario["pes_id"] = dadosPessoa;
                                                                    conteudoJson["dadosDestinatario"] = dadosDestinatario;
                                                                    item.conteudo = JsonConvert.SerializeObject(conteudoJson);
                                                                }
                                                            }
                                                            else if (!string.IsNullOrEmpty((string)dadosPessoa["pej_cnpj"]))
                                                            {
                                                                var cnpj = dadosPessoa["pej_cnpj"].ToString();
                                                                // The CNPJ lookup is tried only when the payload has
                                                                // no CPF, and it follows the same rule: the payload
                                                                // changes only on a customer with a pes_id.
                                                                cliDest = repositorioCliente.Buscar(c => c.pej_cnpj == cnpj);
                                                                if (cliDest != null && cliDest.pes_id != null)
                                                                {
                                                                    dadosPessoa["pes_id"] = cliDest.pes_id;
                                                                    dadosDestinatario["pes_id"] = dadosPessoa;
                                                                    conteudoJson["dadosDestinatario"] = dadosDestinatario;
                                                                    item.conteudo = JsonConvert.SerializeObject(conteudoJson);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The payload, possibly rewritten above, is sent as UTF-8
                                        // JSON to the API base address joined with the entry's
                                        // relative url.
                                        var content = new StringContent(item.conteudo, Encoding.UTF8, "application/json");

                                        // The result is a pair: Item1 is the HTTP status and Item2
                                        // the response body, which the mapping below parses as a
                                        // JSON object.
                                        var resultPost = http.Post(Program.ApiMelbeTro + item.url, content, addAutorization: true);

                                        // Only 200 counts as success. Any other status, including
                                        // other 2xx codes, goes to the failure branch.
                                        if (resultPost.Item1 == HttpStatusCode.OK)
                                        {
                                            if (!String.IsNullOrEmpty(item.entidade))
                                            {
                                                // The body is parsed once here for the
                                                // entity-specific mappings, and the generic mapping
                                                // at the end parses it again.
                                                var json = JObject.Parse(resultPost.Item2);
                                                if (item.entidade.ToLower() == "bandeiracartaoempresa")
                                                {
                                                    // Card-flag company rows are located by bce_id,
                                                    // compared with valorentidadepk, rather than by the
                                                    // local Id.
                                                    conexao.Execute(" UPDATE " + item.entidade + " SET " + item.campoid + " = ? WHERE bce_id = " + item.valorentidadepk, ValorJson(json.GetValue(item.campoid)));
                                                }
                                                else if (item.entidade.ToLower() == "notafiscalcontingencia")
                                                {
                                                }
                                                else if (item.entidade.ToLower() == "cliente")
                                                {
                                                    // A new customer receives its server pes_id and
                                                    // code. Its authorized people, found by the local
                                                    // ClienteId, receive the server cli_id from the same
                                                    // response.
                                                    conexao.Execute(" UPDATE Cliente SET pes_id = ?, cli_codigo = ? WHERE Id = " + item.valorentidadepk, ValorJson(json.GetValue("pes_id")), ValorJson(json.GetValue("cli_codigo")));
                                                    conexao.Execute(" UPDATE PessoaAutorizada SET cli_id = ? WHERE ClienteId = " + item.valorentidadepk, ValorJson(json.GetValue("cli_id")));
                                                }
                                                else if (item.entidade.ToLower() == "adquirentecartao")
                                                {
                                                    // A missing adq_cnpj in the response is stored as an
                                                    // empty string, not as null.
                                                    conexao.Execute(" UPDATE AdquirenteCartao SET adq_cnpj = ? WHERE Id = " + item.valorentidadepk, json.GetValue("adq_cnpj")?.ToString() ?? "");
                                                }
                                                else if (item.entidade.ToLower() == "antecipacaoclientefornecedor")
                                                {
                                                    // The advance response carries the server ids of
                                                    // several related records. Each block below copies
                                                    // one of them into the matching local row.
                                                    var repositorioAntecipacao = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
                                                    var antecipacao = repositorioAntecipacao.BuscarPorId(item.valorentidadepk);

                                                    var repMovimentoCaixa = new RepositorioBase<MovimentoCaixa>(new BancoDados());
                                                    // The cash movement and the advance movement are
                                                    // found by the local advance Id; if the advance is
                                                    // not found locally, antecipacao is null and these
                                                    // lookups throw into the failure handling below.
                                                    var movimento = repMovimentoCaixa.Buscar(mvx => mvx.id_valepresente == antecipacao.Id);
                                                    // The cash movement is updated by its own Id, and
                                                    // the advance movements are updated by the advance's
                                                    // local Id. Each update is skipped when no matching
                                                    // row exists.
                                                    if (movimento != null)
                                                    {
                                                        conexao.Execute(" UPDATE movimentocaixa SET mcc_id = ? WHERE Id = " + movimento.Id, ValorJson(json.GetValue("mcc_id")));
                                                    }

                                                    var repAntecipacaoMovimento = new RepositorioBase<AntecipacaoMovimento>(new BancoDados());
                                                    var movimentoAcf = repAntecipacaoMovimento.Buscar(a => a.id_Antecipacao == antecipacao.Id);
                                                    if (movimentoAcf != null)
                                                    {
                                                        conexao.Execute(" UPDATE AntecipacaoMovimento SET acf_id = ? WHERE id_Antecipacao = " + antecipacao.Id, ValorJson(json.GetValue("acf_id")));
                                                    }

                                                    //Atualiza chaves inseridas
                                                    var integraPgto = json.GetValue("integrapgto");
                                                    var lstActions = json.GetValue("recebimentoCartao");
                                                    var jRecibo = json.GetValue("recibo");
                                                    var controleDocumentoEletronico = json.GetValue("controleDocumentoEletronico");
                                                    var notaFiscalFormaPgto = json.GetValue("notaFiscalFormaPgto");

                                                    // Each related object is mapped only when the
                                                    // response carries both its server id and its local
                                                    // id. The local id in the response picks the row to
                                                    // update.
                                                    if (integraPgto != null && integraPgto.HasValues == true && integraPgto["imp_id"] != null && integraPgto["id"] != null)
                                                    {
                                                        conexao.Execute("update IntegraPagto set imp_id = ? where Id = ?", ValorJson(integraPgto["imp_id"]), ValorJson(integraPgto["id"]));
                                                    }
                                                    if (jRecibo != null && jRecibo.HasValues == true && jRecibo["rec_id"] != null && jRecibo["id"] != null)
                                                    {
                                                        conexao.Execute("update Recibo set rec_id = ? where Id = ?", ValorJson(jRecibo["rec_id"]), ValorJson(jRecibo["id"]));
                                                    }
                                                    if (controleDocumentoEletronico != null && controleDocumentoEletronico.HasValues == true && controleDocumentoEletronico["cde_id"] != null && controleDocumentoEletronico["id"] != null)
                                                    {
                                                        conexao.Execute("update ControleDocumentoEletronico set cde_id = ? where Id = ?", ValorJson(controleDocumentoEletronico["cde_id"]), ValorJson(controleDocumentoEletronico["id"]));
                                                    }
                                                    if (notaFiscalFormaPgto != null && notaFiscalFormaPgto.HasValues == true && notaFiscalFormaPgto["nfp_id"] != null && notaFiscalFormaPgto["id"] != null)
                                                    {
                                                        conexao.Execute("update NotaFiscalFormaPgto set nfp_id = ? where Id = ?", ValorJson(notaFiscalFormaPgto["nfp_id"]), ValorJson(notaFiscalFormaPgto["id"]));
                                                    }

                                                    // Card receipts are deserialized with
                                                    // JavaScriptSerializer. Each row is updated by its
                                                    // local id with the server's rcc_id and nfp_id.
                                                    if (lstActions != null && lstActions.HasValues == true)
                                                    {
                                                        var jss = new JavaScriptSerializer();
                                                        var listaRecebimentos = jss.Deserialize<List<RecebimentoCartao>>(lstActions.ToString());

                                                        foreach (var recebimentoCartao in listaRecebimentos)
                                                        {
                                                            conexao.Execute(string.Format("UPDATE RecebimentoCartao SET rcc_id = {0},nfp_id= {1} WHERE id = {2}", recebimentoCartao.rcc_id, recebimentoCartao.nfp_id, recebimentoCartao.Id));
                                                        }
                                                    }
                                                }
                                                else if (item.entidade.ToLower() == "vendacondicional")
                                                {
                                                    var retorno = JsonConvert.DeserializeObject<VendaCondicional>(resultPost.Item2);
                                                    // The server value for campoid is copied onto every
                                                    // item of this local sale, selected by
                                                    // VendaCondicionalId.
                                                    conexao.Execute(" UPDATE VendaCondicionalItem SET " + item.campoid + " = ? WHERE VendaCondicionalId = " + item.valorentidadepk, ValorJson(json.GetValue(item.campoid)));

                                                    // Items are then mapped one by one, only when the
                                                    // response lists them.
                                                    if (json.GetValue("vendaCondicionalItens").HasValues)
                                                    {
                                                        var vendaCondicionalItens = json.GetValue("vendaCondicionalItens");

                                                        foreach (var x in new JavaScriptSerializer().Deserialize<List<VendaCondicionalItem>>(vendaCondicionalItens.ToString()))
                                                        {
                                                            // Items are matched by parent, sequence, product
                                                            // and, when present, grid. Only rows still without
                                                            // vci_id are updated, so a repeated response does
                                                            // not overwrite items that are already mapped.
                                                            var query = "UPDATE VendaCondicionalItem SET vci_id =" + x.vci_id + " where VendaCondicionalId=" + item.valorentidadepk +
                                                                        " and vci_id is null and vci_sequencia =" + x.vci_sequencia +
                                                                        " and pro_id =  " + x.pro_id;
                                                            // Example: an item returned with vci_id 55, sequence
                                                            // 2, pro_id 9 and prg_id 4 updates this sale's local
                                                            // item with sequence 2, product 9, grid 4 and no
                                                            // vci_id yet. Without prg_id, the grid is not
                                                            // compared.
                                                            if (x.prg_id != null)
                                                                query += " and prg_id = " + x.prg_id;

                                                            conexao.Execute(query);
                                                        }
                                                    }
                                                }
                                                else if (item.entidade.ToLower() == "notafiscal")
                                                {

                                                    // The response carries the server invoice id, the
                                                    // accounts and the card receipts. ntf_id is cast
                                                    // straight to long, so the response must contain it.
                                                    var ContaPagarReceber = json.GetValue("contaPagarReceber");
                                                    var recebimentosCartao = json.GetValue("recebimentosCartao");
                                                    long ntfIdRetorno = (long)json.GetValue("ntf_id");
                                                    if (ContaPagarReceber.HasValues)
                                                    {
                                                        // Only the first account returned is mapped; the
                                                        // server account id is copied to every local account
                                                        // of this invoice, and then to the installments of
                                                        // the account that now carries it.
                                                        long cardIdRetorno = (long)ContaPagarReceber[0]["cpr_id"];
                                                        if (ContaPagarReceber.HasValues)
                                                        {
                                                            conexao.Execute(string.Format("UPDATE ContaPagarReceber SET cpr_id = {0},ntf_id= {1} WHERE NotaFiscalId = {2}", cardIdRetorno, ntfIdRetorno, item.valorentidadepk));
                                                            // Installments find their account through the cpr_id
                                                            // written just above, so this statement must follow
                                                            // the account update.
                                                            conexao.Execute(string.Format("UPDATE parcela SET cpr_id = {0} where ContaPagarReceberId = (SELECT Id from ContaPagarReceber where cpr_id ={1}) ", cardIdRetorno, cardIdRetorno));
                                                        }

                                                        var jss = new JavaScriptSerializer();
                                                        // Installment ids are taken only from the first
                                                        // account's parcelas list.
                                                        var listaParcelas = jss.Deserialize<List<Parcela>>(ContaPagarReceber[0]["parcelas"].ToString());
                                                        foreach (var parcela in listaParcelas)
                                                        {
                                                            var prcid = parcela.prc_id;
                                                            var prcbarras = parcela.prc_codigobarras;
                                                            // Installments are matched by barcode. A null
                                                            // barcode is compared as an empty string, so it only
                                                            // matches installments whose barcode is stored as
                                                            // empty.
                                                            conexao.Execute(string.Format("UPDATE Parcela set prc_id={0} where Parcela.prc_codigobarras=?", prcid), prcbarras ?? "");
                                                        }
                                                    }

                                                    if (recebimentosCartao.HasValues)
                                                    {
                                                        var jss = new JavaScriptSerializer();
                                                        var listaRecebimentos = jss.Deserialize<List<RecebimentoCartao>>(recebimentosCartao.ToString());

                                                        foreach (var recebimentoCartao in listaRecebimentos)
                                                        {
                                                            // Card receipts are matched by local invoice and
                                                            // installment number, since the local rows have no
                                                            // server id yet.
                                                            conexao.Execute(string.Format("UPDATE RecebimentoCartao SET rcc_id = {0},ntf_id= {1} WHERE NotaFiscalId = {2} and RecebimentoCartao.rcc_parcelarecebimento ={3} ", recebimentoCartao.rcc_id, ntfIdRetorno, item.valorentidadepk, recebimentoCartao.rcc_parcelarecebimento));
                                                        }
                                                    }
                                                    // Busca o item de contingência pendente na sincronização
                                                    var dadosSincronizacaoNotaFiscalContingencia = _repositorioSincronizacaoDadosPendentes.Buscar(s => s.entidade.ToLower() == "notafiscalcontingencia" && s.Id == item.valorentidadepk);

                                                    //Envia o item de contingência pendente
                                                    if (dadosSincronizacaoNotaFiscalContingencia != null)
                                                    {
                                                        // After the invoice is mapped, the pending
                                                        // contingency entry is sent right away. Its re-read
                                                        // status check keeps it from being sent twice when
                                                        // the outer loop reaches it.
                                                        this.Enviar(dadosSincronizacaoNotaFiscalContingencia.Id);
                                                    }

                                                }
                                                else if (item.entidade.ToLower() == "movimentocaixa")
                                                {
                                                    // reciboId in the response names the local receipt.
                                                    // Its server rec_id is written only when both the id
                                                    // and a local receipt row exist. Both values are
                                                    // read as int? and then widened.
                                                    int? IdRecibo = (int?)json.GetValue("reciboId");
                                                    if (IdRecibo != null)
                                                    {
                                                        Recibo recibo = null;
                                                        long? recidRetorno = (int?)json.GetValue("rec_id");
                                                        if (recidRetorno != null)
                                                        {
                                                            var repositorioRecibo = new RepositorioBase<Recibo>(new BancoDados());
                                                            recibo = repositorioRecibo.Buscar(r => r.Id == IdRecibo);
                                                        }
                                                        if (recidRetorno != null && recibo != null)
                                                        {
                                                            conexao.Execute("UPDATE Recibo SET rec_id = " + recidRetorno.Value + " WHERE Id = " + IdRecibo.Value);
                                                            long? cdeidRetorno = (int?)json.GetValue("cde_id");
                                                            // The receipt's electronic-document control row
                                                            // receives the server cde_id only when the receipt
                                                            // points to a row that still exists locally and the
                                                            // response has a cde_id.
                                                            if (recibo.ControleDocEletronicoId != null && cdeidRetorno != null)
                                                            {
                                                                var repositorioControle = new RepositorioBase<ControleDocumentoEletronico>(new BancoDados());
                                                                if (repositorioControle.Buscar(c => c.Id == recibo.ControleDocEletronicoId.Value) != null)
                                                                    conexao.Execute("UPDATE ControleDocumentoEletronico SET cde_id = " + cdeidRetorno.Value + " WHERE Id = " + recibo.ControleDocEletronicoId.Value);
                                                            }

                                                        }
                                                    }

                                                    // Each element of movimentacaoCaixa pairs a local
                                                    // MovimentoCaixa Id with its server mcc_id. Elements
                                                    // missing either value are skipped.
                                                    var jMovsimentacaoCaixa = json.GetValue("movimentacaoCaixa");
                                                    if (jMovsimentacaoCaixa != null)
                                                    {
                                                        foreach (dynamic mov in jMovsimentacaoCaixa)
                                                        {
                                                            long? movimentoCaixaId = (long?)mov["movimentoCaixaId"];
                                                            long? mccId = (long?)mov["mcc_id"];
                                                            if (mccId != null && movimentoCaixaId != null)
                                                            {
                                                                conexao.Execute("UPDATE MovimentoCaixa SET mcc_id = " + mccId.Value + " WHERE Id = " + movimentoCaixaId.Value);
                                                            }
                                                        }
                                                    }

                                                }
                                                else if (item.entidade.ToLower() == "recebimentocartao")
                                                {
                                                    // The receipt handling repeats the cash-movement
                                                    // case: rec_id and cde_id are written only when the
                                                    // local rows exist.
                                                    int? IdRecibo = (int?)json.GetValue("reciboId");
                                                    if (IdRecibo != null)
                                                    {
                                                        Recibo recibo = null;
                                                        long? recidRetorno = (int?)json.GetValue("rec_id");
                                                        if (recidRetorno != null)
                                                        {
                                                            var repositorioRecibo = new RepositorioBase<Recibo>(new BancoDados());
                                                            recibo = repositorioRecibo.Buscar(r => r.Id == IdRecibo);
                                                        }
                                                        if (recidRetorno != null && recibo != null)
                                                        {
                                                            conexao.Execute("UPDATE Recibo SET rec_id = " + recidRetorno.Value + " WHERE Id = " + IdRecibo.Value);
                                                            long? cdeidRetorno = (int?)json.GetValue("cde_id");
                                                            if (recibo.ControleDocEletronicoId != null && cdeidRetorno != null)
                                                            {
                                                                var repositorioControle = new RepositorioBase<ControleDocumentoEletronico>(new BancoDados());
                                                                if (repositorioControle.Buscar(c => c.Id == recibo.ControleDocEletronicoId.Value) != null)
                                                                    conexao.Execute("UPDATE ControleDocumentoEletronico SET cde_id = " + cdeidRetorno.Value + " WHERE Id = " + recibo.ControleDocEletronicoId.Value);
                                                            }

                                                        }
                                                    }

                                                    // Each element pairs a local RecebimentoCartao Id
                                                    // with its rcc_id and lists that receipt's
                                                    // installments, each with its own pair of ids.
                                                    var jRecebimentoCartao = json.GetValue("recebimentoCartao");
                                                    if (jRecebimentoCartao != null)
                                                    {
                                                        foreach (dynamic rec in jRecebimentoCartao)
                                                        {
                                                            long? recebimentoCartaoId = (long?)rec["recebimentoCartaoId"];
                                                            long? rccId = (long?)rec["rcc_id"];
                                                            if (rccId != null && recebimentoCartaoId != null)
                                                            {
                                                                conexao.Execute("UPDATE RecebimentoCartao SET rcc_id = " + rccId.Value + " WHERE Id = " + recebimentoCartaoId.Value);
                                                            }

                                                            // The installment rows take the parent's rcc_id from
                                                            // the same response element, which may be null when
                                                            // the parent id is missing.
                                                            foreach (dynamic rec2 in rec["recebimentoCartaoParcela"])
                                                            {
                                                                long? recebimentoCartaoParcelaId = (long?)rec2["recebimentoCartaoParcelaId"];
                                                                long? rcpId = (long?)rec2["rcp_id"];

                                                                if (rcpId != null && recebimentoCartaoParcelaId != null)
                                                                {
                                                                    // Example: an element with rcc_id 80 whose
                                                                    // installment has rcp_id 81 and local id 12 sets
                                                                    // rcc_id 80 and rcp_id 81 on installment 12.
                                                                    conexao.Execute("UPDATE RecebimentoCartaoParcela SET rcc_id = " + rccId + ",rcp_id = " + rcpId + " WHERE Id = " + recebimentoCartaoParcelaId.Value);
                                                                }
                                                            }

                                                        }
                                                    }
                                                }

                                                // Card-flag company rows were already mapped by
                                                // bce_id above and have no local Id match, so the
                                                // generic Id-based mapping is skipped only for them.
                                                if (item.entidade.ToLower() != "bandeiracartaoempresa")
                                                    if (!String.IsNullOrEmpty(item.entidade) && !String.IsNullOrEmpty(item.campoid) && item.valorentidadepk > 0)
                                                    {
                                                        // Generic mapping: the server's value for the
                                                        // configured id column is written to the local row
                                                        // with primary key valorentidadepk, for every entity
                                                        // that has campoid set and a positive key.
                                                        conexao.Execute(" UPDATE " + item.entidade + " SET " + item.campoid + " = ? WHERE Id = " + item.valorentidadepk, ValorJson(JObject.Parse(resultPost.Item2).GetValue(item.campoid)));
                                                    }
                                            }

                                            // The queue row is removed only after every id mapping
                                            // above has run; if a mapping throws, the catch below
                                            // counts a failed attempt even though the server
                                            // already accepted the data.
                                            _repositorioSincronizacaoDadosPendentes.Deletar(item);
                                        }
                                        else
                                        {
                                            // statusEnvio 3 marks a failed attempt; the row can be
                                            // picked up again on a later pass because only the
                                            // value 1 is skipped.
                                            item.erroapi = resultPost.Item2;
                                            // The counter grows by one per failed POST, and the
                                            // block and ticket checks below read the new value.
                                            item.numeroTentativasEnvio++;
                                            item.statusEnvio = 3;

                                            //ERRO 500 - controle de caixa nunca é bloqueado
                                            if (resultPost.Item1 == HttpStatusCode.InternalServerError)
                                            {
                                                // Example: a Cliente entry that gets HTTP 500 three
                                                // times counts 1, 2, 3. At 3 it is blocked, and
                                                // later general passes no longer pick it up.
                                                if (item.entidade.ToLower() != "controlecaixa")
                                                {
                                                    // On HTTP 500, an entry is blocked from the third
                                                    // failure on. Cash control entries are never
                                                    // blocked, so they keep retrying, and help desk
                                                    // entries are blocked on the first 500.
                                                    if (item.numeroTentativasEnvio > 2)
                                                    {
                                                        item.bloquearsincronizacao = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // Cash control entries are set to unblocked on every
                                                    // 500, whatever their count.
                                                    item.bloquearsincronizacao = false;
                                                }

                                                if (item.entidade.ToLower() == "helpdesk")
                                                {
                                                    item.bloquearsincronizacao = true;
                                                }
                                            }

                                            // A support ticket is opened once per entry, on the
                                            // third failed attempt of any status. The flag is also
                                            // written directly, so it is saved even if the Editar
                                            // call below fails.
                                            if (item.numeroTentativasEnvio > 2 && !item.ticketSuporteAberto)
                                            {
                                                item.ticketSuporteAberto = true;
                                                // The ticket receives the entry and an exception
                                                // naming the status enum, for example "Http status
                                                // BadRequest".
                                                RegistrarLogErro.RegistrarChamadoErroEnvioDados(item, new Exception("Http status " + resultPost.Item1.ToString()));
                                                conexao.Execute(" UPDATE SincronizacaoDadosPendentes SET ticketSuporteAberto = 1 WHERE Id = " + item.Id);
                                            }

                                            // The error text, the attempt count, status 3 and the
                                            // block flag are saved together in one edit.
                                            _repositorioSincronizacaoDadosPendentes.Editar(item);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // This catch covers network failures, parse errors in the
                                        // payload adjustments, and failures in the id mapping
                                        // after a 200.
                                        item.erroapi = ex.Message;
                                        item.numeroTentativasEnvio++;
                                        item.statusEnvio = 3;

                                        // An exception during send blocks the entry from the third
                                        // attempt on, whatever the entity; unlike HTTP errors,
                                        // cash control gets no exemption here.
                                        if (item.numeroTentativasEnvio > 2)
                                        {
                                            item.bloquearsincronizacao = true;
                                            if (!item.ticketSuporteAberto)
                                            {
                                                item.ticketSuporteAberto = true;
                                                RegistrarLogErro.RegistrarChamadoErroEnvioDados(item, ex);
                                                conexao.Execute(" UPDATE SincronizacaoDadosPendentes SET ticketSuporteAberto = 1 WHERE Id = " + item.Id);
                                            }
                                            // General error logging happens here only from the
                                            // third attempt on.
                                            RegistrarLogErro.RegistrarErro(ex);
                                        }

                                        _repositorioSincronizacaoDadosPendentes.Editar(item);
                                    }
                                }

                                // Checked separately from POST. After a POST, this check runs on
                                // the same item and matches only when the method is DELETE.
                                if (item.metodo.ToUpper() == "DELETE")
                                {
                                    try
                                    {
                                        // A DELETE sends the stored content as the value after "="
                                        // in the URL. Failures open a ticket at once and leave the
                                        // entry pending again (statusEnvio 3) without counting
                                        // attempts or blocking it.
                                        var resultDelete = http.Delete(Program.ApiMelbeTro + item.url + "=" + item.conteudo, addAutorization: true);

                                        // A 200 removes the entry. No local id mapping follows a
                                        // delete.
                                        if (resultDelete.Item1 == HttpStatusCode.OK)
                                        {
                                            _repositorioSincronizacaoDadosPendentes.Deletar(item);
                                        }
                                        else
                                        {
                                            item.erroapi = resultDelete.Item2;
                                            item.statusEnvio = 3;

                                            if (!item.ticketSuporteAberto)
                                            {
                                                item.ticketSuporteAberto = true;
                                                RegistrarLogErro.RegistrarChamadoErroEnvioDados(item, new Exception("Http status " + resultDelete.Item1.ToString()));
                                                conexao.Execute(" UPDATE SincronizacaoDadosPendentes SET ticketSuporteAberto = 1 WHERE Id = " + item.Id);
                                            }

                                            _repositorioSincronizacaoDadosPendentes.Editar(item);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        item.erroapi = ex.Message;
                                        item.statusEnvio = 3;

                                        if (!item.ticketSuporteAberto)
                                        {
                                            item.ticketSuporteAberto = true;
                                            RegistrarLogErro.RegistrarChamadoErroEnvioDados(item, ex);
                                            conexao.Execute(" UPDATE SincronizacaoDadosPendentes SET ticketSuporteAberto = 1 WHERE Id = " + item.Id);
                                        }

                                        RegistrarLogErro.RegistrarErro(ex);
                                        _repositorioSincronizacaoDadosPendentes.Editar(item);
                                    }
                                }
                            }
                        }
                        // The raw connection is closed before the using blocks dispose it and end
                        // the ForaDaTransacao scope.
                        conexao.Close();
                    }
                    // Returned whether or not individual entries failed. Failures show only in the
                    // queue rows and in the logs.
                    return "Dados sincronizados com Sucesso!";
                }
                else
                {
                    return "No momento não foi possível sincronizar os dados, Sem conexão com a API. Tente novamente mais tarde!";
                }
            }
        }

        /// <summary>
        /// As linhas de um cliente (ou de um orçamento) feitas neste PDV não têm a chave do ERP: o ERP responde à inclusão ou
        /// edição só com as chaves do cliente (do orçamento), e as suas linhas chegam pelo download, com as suas chaves.
        /// Quando o cliente (o orçamento) já tem as do ERP, elas ficam no lugar das feitas aqui.
        /// </summary>
        private static readonly Dictionary<string, string> LinhasFeitasNoPdvJaBaixadas = new Dictionary<string, string>
        {
            { "ClienteEndereco", "pee_id IS NULL AND ClienteId IN (SELECT ClienteId FROM ClienteEndereco WHERE pee_id IS NOT NULL)" },
            { "ClienteTelefone", "psc_id IS NULL AND ClienteId IN (SELECT ClienteId FROM ClienteTelefone WHERE psc_id IS NOT NULL)" },
            { "ClienteCampoAdicional", "cca_id IS NULL AND ClienteId IN (SELECT ClienteId FROM ClienteCampoAdicional WHERE cca_id IS NOT NULL)" },
            { "PessoaAutorizada", "pea_id IS NULL AND ClienteId IN (SELECT ClienteId FROM PessoaAutorizada WHERE pea_id IS NOT NULL)" },
            { "AnaliseCredito", "anc_id = 0 AND ClienteId IN (SELECT Cliente.Id FROM Cliente INNER JOIN AnaliseCredito a ON a.cli_id = Cliente.cli_id)" },
            { "OrcamentoItem", "oit_id IS NULL AND idOrcamento IN (SELECT Orcamento.Id FROM Orcamento INNER JOIN OrcamentoItem i ON i.orc_id = Orcamento.orc_id WHERE i.oit_id IS NOT NULL)" },
            { "OrcamentoFormaPagamento", "orf_id IS NULL AND idOrcamento IN (SELECT Orcamento.Id FROM Orcamento INNER JOIN OrcamentoFormaPagamento f ON f.orc_id = Orcamento.orc_id WHERE f.orf_id IS NOT NULL)" },
        };

        /// <summary>
        /// For each named entity that has an entry in LinhasFeitasNoPdvJaBaixadas, deletes the rows
        /// its condition selects. Other names are ignored, so any entity name can be passed.
        /// Example: for ClienteTelefone, phones with a null psc_id are removed for every customer
        /// that already has a phone with a psc_id.
        /// </summary>
        private static void ApagarLinhasFeitasNoPdvJaBaixadas(BancoDados bancoDados, params string[] entidades)
        {
            foreach (var entidade in entidades.Where(LinhasFeitasNoPdvJaBaixadas.ContainsKey))
                bancoDados.ExecutaComando("DELETE FROM " + entidade + " WHERE " + LinhasFeitasNoPdvJaBaixadas[entidade]);
        }

        /// <summary>
        /// Plain JSON values are passed as their CLR value so SQLite binds the right type; objects
        /// and arrays become their JSON text, and a missing token becomes null.
        /// </summary>
        private static object ValorJson(JToken token)
        {
            // Example: a JSON number 15 binds as 15, a JSON null binds as null, and an object such
            // as {"a":1} binds as its JSON text.
            var valor = token as JValue;
            return valor != null ? valor.Value : token?.ToString();
        }

        /// <summary>
        /// Adds one queue entry and returns its Id after the insert. On failure the error is logged
        /// and null is returned, so the caller can tell the entry was not queued.
        /// </summary>
        public int? Incluir(SincronizacaoDadosPendentes dadosSincronizacao)
        {
            try
            {
                _repositorioSincronizacaoDadosPendentes.Incluir(dadosSincronizacao);

                return dadosSincronizacao.Id;
            }
            catch (Exception ex)
            {
                RegistrarLogErro.RegistrarErro(ex);

                return null;
            }
        }

        /// <summary>
        /// Counts every queue row, including blocked entries and HelpDesk entries.
        /// </summary>
        public string PossuiDadosPendentes()
        {
            // The answer is JSON text ("true" or "false") for the UI caller; blocked entries count
            // as pending here.
            if (_repositorioSincronizacaoDadosPendentes.ListarTodos().Count() > 0)
                return JsonConvert.SerializeObject(true);
            else
                return JsonConvert.SerializeObject(false);
        }

        /// <summary>
        /// Used by Sincronizar as a gate: true skips the customer and financial download block.
        /// Only rows whose bloquearsincronizacao equals false are counted.
        /// </summary>
        public bool PossuiDadosPendentesDesbloqueados()
        {
            var retorno = false;

            var sincronizacoesDesbloqueadas = _repositorioSincronizacaoDadosPendentes.ListarTodos().Where(c => c.bloquearsincronizacao == false).ToList();

            if (sincronizacoesDesbloqueadas.Count() > 0)
            {
                // Finding unblocked entries also triggers a send, and true is returned even if
                // that send clears them.
                this.Enviar();
                retorno = true;
            }
            return retorno;
        }

        /// <summary>
        /// The other gate for Sincronizar. When contingency invoices are found it also calls
        /// EnviarNfceEmContingencia, and it returns true whatever that call achieves.
        /// </summary>
        public bool PossuiNotasContingencia()
        {
            var retorno = false;
            // Only contingency invoices issued in the last 30 days count; older ones neither block
            // the download nor get resent here.
            var dataBusca = DateTime.Now.AddDays(-30);
            // Example: a contingency invoice issued 29 days ago counts, while one issued 31 days
            // ago does not.
            var notasContingencia = new RepositorioBase<NotaFiscal>(new BancoDados()).Consultar<NotaFiscal>(n => n.ntf_status == (int)eStatusNotaFiscal.Contingencia && n.ntf_dataemissao > dataBusca ).ToList();
            if (notasContingencia.Count() > 0)
            {
                NotaFiscalAppService notaFiscalAppService = new NotaFiscalAppService();
                notaFiscalAppService.EnviarNfceEmContingencia();
                retorno = true;
            }
            return retorno;
        }

        /// <summary>
        /// Lists queue rows as JSON for a screen. HelpDesk entries are excluded, the range is
        /// limited to whole days of datainclusao, and an optional text filter is applied to the
        /// content or the API error.
        /// </summary>
        public string ListarDadosPendentes(DateTime dataHoraInicial, DateTime dataHoraFinal, string filtro)
        {
            // The range covers whole days: the time parts of both arguments are dropped and the
            // end is set to 23:59:59.
            var dataInicialFormatada = Convert.ToDateTime(dataHoraInicial.Date).ToString("yyyy-MM-dd 00:00:00");
            // Example: arguments at 14:30 on two different days give a range from 00:00:00 on the
            // first day to 23:59:59 on the second.
            var dataFinalFormatada = Convert.ToDateTime(dataHoraFinal.Date).ToString("yyyy-MM-dd 23:59:59");

            var sql = "select * from SincronizacaoDadosPendentes";
            sql += $" where  SincronizacaoDadosPendentes.entidade != 'HelpDesk' and SincronizacaoDadosPendentes.datainclusao BETWEEN  '{dataInicialFormatada}' and '{dataFinalFormatada}' ";

            if (!String.IsNullOrEmpty(filtro))
            {
                // Single quotes are doubled because the filter is placed inside a SQL string
                // literal.
                var filtroSeguro = filtro.Replace("'", "''");
                // The filter matches anywhere inside conteudo or erroapi, with LIKE wildcards on
                // both sides.
                sql += $" and (SincronizacaoDadosPendentes.conteudo like '%{filtroSeguro}%' or SincronizacaoDadosPendentes.erroapi like '%{filtroSeguro}%')";
            }

            var repositorioSincronizacaoDadosPendentes = new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados());
            return JsonConvert.SerializeObject(repositorioSincronizacaoDadosPendentes.ComandoSql(sql));
        }

        /// <summary>
        /// Does nothing for a null Id or an Id with no matching row.
        /// </summary>
        public void DesbloqueioDadosSinronizacao(int? Id)
        {
            if (Id != null)
            {
                var repositorioSincronizacaoDadosPendentes = new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados());

                var dadosSincronizacao = repositorioSincronizacaoDadosPendentes.BuscarPorId(Id);
                if (dadosSincronizacao != null)
                {
                    dadosSincronizacao.bloquearsincronizacao = false;
                    repositorioSincronizacaoDadosPendentes.Editar(dadosSincronizacao);
                    // The entry is unblocked and then sent at once by id, without the five-minute
                    // delay.
                    this.Enviar(Id);
                }
            }
        }

        /// <summary>
        /// Sets one entry's statusEnvio to eStatusEnvio.Pendente and returns true, or false for a
        /// null or unknown Id. The block flag and the attempt count are left unchanged, so a
        /// blocked entry still needs DesbloqueioDadosSinronizacao before Enviar picks it.
        /// </summary>
        public bool AlterarStatus(int? Id)
        {
            if (Id != null)
            {
                var repositorioSincronizacaoDadosPendentes = new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados());

                var dadosSincronizacao = repositorioSincronizacaoDadosPendentes.BuscarPorId(Id);
                if (dadosSincronizacao != null)
                {
                    dadosSincronizacao.statusEnvio = (int)eStatusEnvio.Pendente;
                    repositorioSincronizacaoDadosPendentes.Editar(dadosSincronizacao);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces one entry's JSON payload. Returns false for a null Id, blank content,
        /// unparsable JSON or an unknown entry, and true after saving. The entry is not sent by
        /// this method.
        /// </summary>
        public bool AtualizarConteudo(int? Id, string conteudo)
        {
            if (Id is null || string.IsNullOrWhiteSpace(conteudo))
            {
                return false;
            }

            try
            {
                // Content that is not valid JSON is rejected, because Enviar parses it before
                // posting.
                JToken.Parse(conteudo);
            }
            catch (JsonReaderException)
            {
                return false;
            }

            var repositorio = new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados());
            var pendente = repositorio.BuscarPorId(Id);
            if (pendente is null)
            {
                return false;
            }

            pendente.conteudo = conteudo;
            repositorio.Editar(pendente);
            return true;
        }

        /// <summary>
        /// Removes every queue entry for one entity name and local key. The entity name is compared
        /// exactly as given. Nothing happens when no entry matches.
        /// </summary>
        public void RemoveDadosPendentesPkEntidade(string entidade, int pk)
        {
            var repositorioSincronizacaoDadosPendentes = new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados());
            var dadosSincronizacaoDados = repositorioSincronizacaoDadosPendentes.Consultar<SincronizacaoDadosPendentes>(s => s.entidade == entidade && s.valorentidadepk == pk);

            if (dadosSincronizacaoDados.Any())
            {
                foreach (var dadoTabelaLocal in dadosSincronizacaoDados)
                {
                    // Here the entry's content is the first argument and the text "Removido
                    // <entity> - <pk>" the second, the reverse of the argument order used in
                    // RegistrarErroSincronizacao.
                    ErroGravacaoDadosAppService erroGravacaoDados = new ErroGravacaoDadosAppService();
                    // A copy of each removed entry's content is logged before the entry is
                    // deleted.
                    erroGravacaoDados.IncluirDadosErro(dadoTabelaLocal.conteudo, "Removido " + entidade + " - " + pk.ToString(), DateTime.Now, false);
                   repositorioSincronizacaoDadosPendentes.Deletar(dadoTabelaLocal);
                                   }

            }
        }


        /// <summary>
        /// Compresses each stored invoice XML that is not yet marked as compressed, and marks it.
        /// Returns false at the first failure, and rows saved before the failure stay compressed.
        /// </summary>
        public bool ZipparXMLs()
        {
            try
            {
                var repositorioXmlNfe = new RepositorioBase<XmlNfe>(new BancoDados());
                // Rows whose flag is null are treated as uncompressed as well.
                var xmls = repositorioXmlNfe.Consultar<XmlNfe>(x => x.xml_compactado == null || x.xml_compactado == false);
                foreach (var xml in xmls)
                {
                    // The row is re-read by key and saved through the fresh copy; the content is
                    // compressed as UTF-8 text.
                    var _xml = repositorioXmlNfe.Buscar(x => x.xml_chave == xml.xml_chave);
                    _xml.xml_compactado = true;
                    // The stored bytes are decoded as UTF-8 text and passed to NFeHelper.Zip. Its
                    // result replaces xml_arquivo.
                    _xml.xml_arquivo = NFeHelper.Zip(Encoding.UTF8.GetString(xml.xml_arquivo));
                    repositorioXmlNfe.Editar(_xml);
                }

                return true;
            }
            catch (Exception)
            {

                return false;
            }
        }

    }
}
