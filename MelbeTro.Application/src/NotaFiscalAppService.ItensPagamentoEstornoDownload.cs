/*
 * Builds the items and payment rows of a reversal (estorno) invoice from the invoice being
 * reversed, and exports a location's invoices for PDV synchronisation. IncluirItensEstorno copies
 * each source item with a correlated CFOP, a new stock movement, a reference link and copies of
 * its PIS, COFINS, ICMS, Simples ICMS, ISSQN and DIFAL rows. IncluirFormaPagamentoEstorno copies
 * the payment rows and undoes each one's financial effect according to the payment type.
 * DownloadDados maps invoices to DTOs with their related collections loaded, and NfeRetornaNota
 * reads a stored draft from a MongoDB repository. In the item copy each repository gets its own
 * new context and each insert is committed before the next step runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using MelbeTro.Helpers;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.ValueObjects;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;
using System.Data.SqlTypes;
using System.Xml.Xsl;
using MelbeTro.Domain.DTO.PdvSincro;
using MongoDB.Driver.Linq;
using MelbeTro.Domain.Interfaces.Repositories;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {

        /// <summary>
        /// Copies every item of invoice codigoNotaFiscalEstornar onto invoice
        /// codigoNotaFiscalEstorno and returns the new items in the order they were inserted.
        /// tipoOperacaoNotaFiscal decides whether each item records a stock exit or a stock entry.
        /// numeroNota and serieNota are written into those stock records. notaReferenciadaId is
        /// stored on every link row.
        /// </summary>
        private List<NotaFiscalItem> IncluirItensEstorno(long codigoNotaFiscalEstornar, long codigoNotaFiscalEstorno,
            TipoNFe tipoOperacaoNotaFiscal, long codigoLocal, long numeroNota,
            string serieNota, long notaReferenciadaId)
        {
            var retorno = new List<NotaFiscalItem>();
            // Used only to read the source invoice, whose operation type drives the CFOP
            // correlation.
            var notaFiscalRepository = new NotaFiscalRepository(new MelbeTroContext());
            var nfeCteReferenciadaItemRepository = new NfeCteReferenciadaItemRepository(new MelbeTroContext());

            var notaFiscalValuesToEstornar = notaFiscalRepository.BuscarPorId(codigoNotaFiscalEstornar);
            // Loads all items of the source invoice; an invoice with no items returns an empty
            // list and inserts nothing.
            var itensTabPreco = new NotaFiscalItemRepository(new MelbeTroContext())
                .Consultar(i => i.ntf_id == codigoNotaFiscalEstornar);

            foreach (var item in itensTabPreco)
            {
                var correlacaoCFOP = new CorrelacaoCFOPAppService();
                // First asks for a correlation scoped to codigoLocal, passing the fixed argument 3
                // as given here.
                var novoCodigoCFOP = correlacaoCFOP.CorrelacaoCFOP(notaFiscalValuesToEstornar.ntf_tipooperacao, 3, item.nfi_cfop.CodigoCfop, codigoLocal);
                // When the location-specific lookup yields null or an empty string, it retries
                // without the location, so a global correlation is used as the fallback.
                if (string.IsNullOrEmpty(novoCodigoCFOP))
                {
                    novoCodigoCFOP = correlacaoCFOP.CorrelacaoCFOP(notaFiscalValuesToEstornar.ntf_tipooperacao, 3, item.nfi_cfop.CodigoCfop);
                }

                var cfop = new CFOP(novoCodigoCFOP);
                // Receives the id of the stock movement created below, so the new item is tied to
                // the movement that reverses the original quantity.
                long? codigoProdEstoque = null;

                var estoqueAppService = new EstoqueAppService();
                var prodEstoqueRepository = new ProdutoEstoqueRepository(new MelbeTroContext());

                // An exit invoice writes a stock exit and any other type writes an entry, both for
                // the item's full quantity. pro_id.Value requires the source item to have a
                // product.
                if (tipoOperacaoNotaFiscal == TipoNFe.tnSaida)
                {
                    //gravar registro saida
                    var produtoEstoqueSaida = estoqueAppService.IncluirRegistroSaida(codigoLocal, item.pro_id.Value,
                        item.nfi_qtde, null, null, numeroNota, serieNota, item.prg_id);
                    codigoProdEstoque = produtoEstoqueSaida.pre_id;
                }
                else
                {
                    //gravar registro entrada
                    var produtoEstoqueEntrada = estoqueAppService.IncluirRegistroEntrada(codigoLocal, item.pro_id.Value,
                        item.nfi_qtde, null, null, numeroNota, serieNota, 0, 0, 0, item.prg_id, null, null, null, true);
                    codigoProdEstoque = produtoEstoqueEntrada.pre_id;
                }

                // The new item keeps the source item's product, taxes, quantities and values; only
                // the invoice id, stock movement id and CFOP change, and the trailing optional
                // fields are left null, zero or empty.
                var notaFiscalItem = new NotaFiscalItem(
                   codigoNotaFiscalEstorno,
                    item.pro_id,
                    item.prg_id,
                    item.icm_id,
                    item.pis_id,
                    codigoProdEstoque,
                    item.cet_id,
                    item.nfi_numeroitem,
                    item.nfi_ean,
                    item.nfi_ncm,
                    item.nfi_extipi,
                    cfop,
                    item.nfi_unidademedida,
                    item.nfi_qtde,
                    item.nfi_valorunitario,
                    item.nfi_valorfrete,
                    item.nfi_valorseguro,
                    item.nfi_valordesconto,
                    item.nfi_valoroutros,
                    item.nfi_compoevalornota,
                    item.nfi_numeropedidocompra,
                    item.nfi_itempedidocompra,
                    item.nfi_fci,
                    item.nfi_informacaoadicional,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    0m,
                    0m,
                    "",
                    null,
                    null);

                var notaFiscalItemRepository = new NotaFiscalItemRepository(new MelbeTroContext());
                // The item is committed on its own so that its nfi_id can be used right after as
                // the foreign key for the link row and every tax row.
                notaFiscalItemRepository.Inserir(notaFiscalItem);
                notaFiscalItemRepository.Commit();
                retorno.Add(notaFiscalItem);

                // Links the reference, the reversal invoice, the new item and the source item, so
                // each reversal item can be traced back to the item it reverses.
                var nfeCteReferenciadaItem = new NfeCteReferenciadaItem(notaReferenciadaId, codigoNotaFiscalEstorno, notaFiscalItem.nfi_id, item.nfi_id);
                nfeCteReferenciadaItemRepository.Inserir(nfeCteReferenciadaItem);
                nfeCteReferenciadaItemRepository.Commit();

                var itemPisRepository = new NfItemPisRepository(new MelbeTroContext());
                // Each tax table is searched by the source item's id; when no row is found that
                // tax is simply not copied.
                var itemPis = itemPisRepository.Buscar(pis => pis.nfi_id == item.nfi_id);
                if (itemPis != null)
                {
                    // The PIS CST is remapped through the return-invoice mapping, while base,
                    // rate, amount and quantity are copied unchanged.
                    var cstPisCofins = NotaFiscalDevolucaoAppService.retornaCstPisCofins(itemPis.nps_cstpis);
                    var novoItemPis = new NfItemPis(notaFiscalItem.nfi_id, cstPisCofins, itemPis.nps_valorbcpis, itemPis.nps_percpis, itemPis.nps_valorpis, itemPis.nps_qtdevendida, itemPis.nps_valoraliquotapis);
                    itemPisRepository.Inserir(novoItemPis);
                    itemPisRepository.Commit();
                }

                var itemCofinsRepository = new NfItemCofinsRepository(new MelbeTroContext());
                var itemCofins = itemCofinsRepository.Buscar(cofins => cofins.nfi_id == item.nfi_id);
                if (itemCofins != null)
                {
                    // Same remapping as PIS, applied to the COFINS CST.
                    var cstPisCofins = NotaFiscalDevolucaoAppService.retornaCstPisCofins(itemCofins.nco_cstcofins);
                    var novoItemCofins = new NfItemCofins(notaFiscalItem.nfi_id, cstPisCofins, itemCofins.nco_valorbccofins, itemCofins.nco_perccofins, itemCofins.nco_valorcofins, itemCofins.nco_qtdevendida, itemCofins.nco_valoraliquotacofins);
                    itemCofinsRepository.Inserir(novoItemCofins);
                    itemCofinsRepository.Commit();
                }

                var itemIcmsRepository = new NfItemIcmsRepository(new MelbeTroContext());
                var itemIcms = itemIcmsRepository.Buscar(icms => icms.nfi_id == item.nfi_id);
                if (itemIcms != null)
                {
                    // The stored integer columns are cast back to their enums; the last two
                    // arguments are left null on the copy.
                    var novoItemIcms = new NfItemIcms(notaFiscalItem.nfi_id, (OrigemMercadoria)itemIcms.nig_origemmercadoria, itemIcms.nig_cst, (ModalidadeBaseCalculo?)itemIcms.nig_modalidadebc, itemIcms.nig_valorbc,
                        itemIcms.nig_percicms, itemIcms.nig_valoricms, (ModalidadeBaseCalculoST?)itemIcms.nig_modalidadebcst, itemIcms.nig_percmvast, itemIcms.nig_percreducaobcst, itemIcms.nig_valorbcst, itemIcms.nig_percicmsst, itemIcms.nig_valoricmsst, itemIcms.nig_percreducaobc,
                        itemIcms.nig_valoricmsdesonerado, (MotivoDesoneracao?)itemIcms.nig_motivodesoneracao, itemIcms.nig_valoricmsoperacao, itemIcms.nig_percicmsdiferimento, itemIcms.nig_valoricmsdiferimento, itemIcms.nig_valorbcicmsstretido, itemIcms.nig_valoricmsstretido, null, null);
                    itemIcmsRepository.Inserir(novoItemIcms);
                    itemIcmsRepository.Commit();
                }

                var itemIcmsSimplesRepository = new NfItemIcmsSimplesRepository(new MelbeTroContext());
                var itemIcmsSimples = itemIcmsSimplesRepository.Buscar(IcmsSimples => IcmsSimples.nfi_id == item.nfi_id);
                if (itemIcmsSimples != null)
                {
                    // The base-calculation modality must be set on the Simples Nacional row or the
                    // Value read throws.
                    var novoItemIcmsSimples = new NfItemIcmsSimples(notaFiscalItem.nfi_id, (OrigemMercadoria)itemIcmsSimples.nis_origemmercadoria, itemIcmsSimples.nis_csosn, itemIcmsSimples.nis_perccreditosn,
                        itemIcmsSimples.nis_valorcreditoicmssn, (ModalidadeBaseCalculoST?)itemIcmsSimples.nis_modalidadebcst, itemIcmsSimples.nis_percmvast, itemIcmsSimples.nis_percreducaobcst, itemIcmsSimples.nis_valorbcst, itemIcmsSimples.nis_percicmsst,
                        itemIcmsSimples.nis_valoricmsst, itemIcmsSimples.nis_valoricmsstretido, itemIcmsSimples.nis_valorbcstretido, ((ModalidadeBaseCalculo)itemIcmsSimples.nis_modalidadebc.Value), itemIcmsSimples.nis_valorbcicms, itemIcmsSimples.nis_percreducaobcicms, itemIcmsSimples.nis_percicms,
                        itemIcmsSimples.nis_valoricms, null, null);
                    itemIcmsSimplesRepository.Inserir(novoItemIcmsSimples);
                    itemIcmsSimplesRepository.Commit();
                }

                var itemIssqnRepository = new NfItemIssqnRepository(new MelbeTroContext());
                var itemIssqn = itemIssqnRepository.Buscar(issqn => issqn.nfi_id == item.nfi_id);
                if (itemIssqn != null)
                {
                    // nfs_exigibilidadeissqn.Value requires that column to be set on the source
                    // ISSQN row.
                    var novoItemIssqn = new NfItemIssqn(notaFiscalItem.nfi_id, itemIssqn.nfs_valorbc, itemIssqn.nfs_percissqn, itemIssqn.nfs_valorissqn, itemIssqn.nfs_codigomunicipiofatogerador, itemIssqn.nfs_codigolistaservico,
                        itemIssqn.nfs_valordeducao, itemIssqn.nfs_valoroutrasretencoes, itemIssqn.nfs_descontoincondicionado, itemIssqn.nfs_descontocondicionado, itemIssqn.nfs_valorretencaoissqn, ((ExigibilidadeIssqn)itemIssqn.nfs_exigibilidadeissqn.Value), itemIssqn.nfs_codigoservico, itemIssqn.nfs_codigomunicipioincidencia,
                        itemIssqn.nfs_codigopais, itemIssqn.nfs_numeroprocesso, itemIssqn.nfs_incentivofiscal);
                    itemIssqnRepository.Inserir(novoItemIssqn);
                    itemIssqnRepository.Commit();
                }

                var itemDifalRepository = new NfItemDifalRepository(new MelbeTroContext());
                var itemDifal = itemDifalRepository.Buscar(difal => difal.nfi_id == item.nfi_id);
                if (itemDifal != null)
                {
                    // DIFAL values are copied unchanged onto the new item.
                    var novoItemDifal = new NfItemDifal(notaFiscalItem.nfi_id, itemDifal.nid_bcufdestino, itemDifal.nid_percfcp, itemDifal.nid_aliqinternaufdestino, itemDifal.nid_aliqinterestadual,
                    itemDifal.nid_percprovisoriopartilha, itemDifal.nid_valorfcp, itemDifal.nid_valoricmufdestino, itemDifal.nid_valoricmuforigem);
                    itemDifalRepository.Inserir(novoItemDifal);
                    itemDifalRepository.Commit();
                }
            }
            return retorno;
        }

        /// <summary>
        /// Copies each payment row of the source invoice onto the reversal invoice and reverses its
        /// financial effect, choosing the action by fpg_tipopagamento. The branches are checked in
        /// order and only the first match runs, so a form of type 1 that also has
        /// fpg_quitacaoantecipacao set only reverses the current-account entry. Returns the new
        /// rows in source order.
        /// </summary>
        private List<NotaFiscalFormaPgto> IncluirFormaPagamentoEstorno(long codigoNotaFiscalEstornar, long codigoNotaFiscalEstorno)
        {
            var notaFiscalFormaPgtoRepository = new NotaFiscalFormaPgtoRepository(new MelbeTroContext());
            var movContaCorrenteRepository =
                new MovimentoContaCorrenteRepository(new MelbeTroContext());
            var contasPagarReceberAppService = new ContasPagarReceberAppService(new MelbeTroContext());
            var recebimentoCartaoAppService = new RecebimentoCartaoAppService(new MelbeTroContext());
            var movContaCorrenteAppService = new MovimentoContaCorrenteAppService(new MelbeTroContext());

            var formasPgtoNota = notaFiscalFormaPgtoRepository.Consultar(f => f.ntf_id == codigoNotaFiscalEstornar);
            var listaIncluidos = new List<NotaFiscalFormaPgto>();

            foreach (var formaPgto in formasPgtoNota)
            {
                // Payment form, condition, value and gift-voucher code are copied; the last two
                // fields are left null.
                var novoNotaFiscalFormaPgto = new NotaFiscalFormaPgto(codigoNotaFiscalEstorno, formaPgto.fpg_id, formaPgto.cpg_id,
                    formaPgto.nfp_valor, formaPgto.nfp_codigovalepresente, null, null);

                notaFiscalFormaPgtoRepository.Inserir(novoNotaFiscalFormaPgto);
                listaIncluidos.Add(novoNotaFiscalFormaPgto);

                // Unlike the other repositories here, this one uses the service's _contexto field
                // instead of a new context.
                var formaPagamentoRepository = new FormaPagamentoRepository(_contexto);
                var formaPagamento = formaPagamentoRepository.BuscarPorId(novoNotaFiscalFormaPgto.fpg_id);
                //if pagamento é dinheiro ou cartao ou ticket então estomar 
                if (formaPagamento.fpg_tipopagamento == 1 || formaPagamento.fpg_tipopagamento == 20
                    || formaPagamento.fpg_tipopagamento == 17 || formaPagamento.fpg_tipopagamento == 16
                    || formaPagamento.fpg_tipopagamento == 18 || formaPagamento.fpg_tipopagamento == 2)
                {
                    //if conta corrente então estornar lancamento cc
                    var mvtContaCorrente =
                        movContaCorrenteRepository.Consultar(m => m.ntf_id == formaPgto.ntf_id).DefaultIfEmpty().FirstOrDefault();
                    // The movement is searched by the source invoice id, not by the payment row,
                    // and only the first match is reversed; DefaultIfEmpty().FirstOrDefault()
                    // gives null when there is none, and the reversal is then skipped.
                    if (mvtContaCorrente != null) movContaCorrenteAppService.EstornarLancamento(mvtContaCorrente.mcc_id);
                }
                else if (formaPagamento.fpg_tipopagamento == 5)
                { //if convenio nota fiscal Então excluir ou cancelar
                    // Type 5 cancels the payable/receivable entries of the source invoice;
                    // ntf_id.Value requires the source row to have its invoice id set.
                    contasPagarReceberAppService.CancelarContaPagarReceber(formaPgto.ntf_id.Value);
                }
                else if (formaPagamento.fpg_tipopagamento == 3 || formaPagamento.fpg_tipopagamento == 4) //if cartao
                {
                    // Types 3 and 4 remove the card receipts recorded for the source invoice.
                    recebimentoCartaoAppService.ExcluirPorNota(formaPgto.ntf_id.Value);
                }
                else if (formaPagamento.fpg_tipopagamento == 12 || formaPagamento.fpg_quitacaoantecipacao)
                {
                    //if antecipacao entao estornar baixa antecipacao
                    var antecipacaoMovRepository = new AntecipacaoMovimentoRepository(new MelbeTroContext());
                    // Type 12, or any form flagged fpg_quitacaoantecipacao, marks every advance
                    // movement of the source invoice as reversed instead of deleting it,
                    // committing each edit one at a time.
                    var listaRemover = antecipacaoMovRepository.Consultar(mov => mov.ntf_id == formaPgto.ntf_id).ToList();
                    if (listaRemover.Count > 0)
                    {
                        foreach (var movAntecipacao in listaRemover)
                        {
                            movAntecipacao.anm_estornado = true;
                            antecipacaoMovRepository.Editar(movAntecipacao);
                            antecipacaoMovRepository.Commit();
                        }
                    }
                }
            }
            // The new payment rows are committed once, after the loop, whereas the reversals in
            // each branch were already committed through their own services and repositories.
            notaFiscalFormaPgtoRepository.Commit();
            return listaIncluidos;
        }

        /// <summary>
        /// Returns the invoices of codigoLocal as PDV DTOs. With no dataSincro it returns all of
        /// them; otherwise it returns only those whose data_sincro is later than it, so the
        /// caller's last sync time bounds an incremental download.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null,
            int pagina = 0, int nroRegistros = 0)
        {
            // Both repositories share this one context, the same one the invoices are queried
            // through, so the related loads below apply to the entities it tracks.
            var contexto = new MelbeTroContext();
            var notaFiscalRepository = new RepositoryBase<NotaFiscal>(contexto);
            var nfTransporteRepository = new RepositoryBase<NfTransporte>(contexto);

            // An empty placeholder that both branches below replace.
            IQueryable<NotaFiscal> consulta = new List<NotaFiscal>().AsQueryable();
            var lista = new List<NotaFiscalPdvDTO>();

            if (dataSincro == null)
            {
                consulta = notaFiscalRepository.Consultar(f => f.loc_id == codigoLocal);
            }
            else
            {
                consulta = notaFiscalRepository.Consultar(f => f.loc_id == codigoLocal && f.data_sincro > dataSincro);
            }

            var notaDto = new NotaFiscalPdvDTO();
            foreach (var notaFiscal in consulta)
            {
                // A fresh DTO for each invoice keeps the list entries from pointing at the same
                // instance.
                notaDto = new NotaFiscalPdvDTO();
                notaDto.loc_id = notaFiscal.loc_id;
                notaDto.ntf_id = notaFiscal.ntf_id;
                notaDto.loc_id = notaFiscal.loc_id;
                notaDto.pes_id = notaFiscal.pes_id;
                notaDto.ven_id = notaFiscal.ven_id;
                notaDto.ope_id = notaFiscal.ope_id;
                notaDto.ser_id = notaFiscal.ser_id;
                notaDto.ntf_serie = notaFiscal.ntf_serie;
                notaDto.ntf_ambiente = notaFiscal.ntf_ambiente;
                notaDto.ntf_status = notaFiscal.ntf_status;
                notaDto.ntf_dataemissao = notaFiscal.ntf_dataemissao;
                notaDto.ntf_datainclusao = notaFiscal.ntf_datainclusao;
                // When the exit/entry date is missing, the inclusion date is sent in its place, so
                // the DTO always carries a value.
                notaDto.ntf_dhsaient = notaFiscal.ntf_dhsaient.HasValue ? notaFiscal.ntf_dhsaient.GetValueOrDefault() : notaFiscal.ntf_datainclusao;
                notaDto.ntf_tipooperacao = notaFiscal.ntf_tipooperacao;
                notaDto.ntf_numero = notaFiscal.ntf_numero;
                notaDto.ntf_chavenfe = notaFiscal.ntf_chavenfe;
                notaDto.ntf_identificadordestino = notaFiscal.ntf_identificadordestino;
                notaDto.ntf_tipoemissao = notaFiscal.ntf_tipoemissao;
                notaDto.ntf_cnpjcpfdest = notaFiscal.ntf_cnpjcpfdest;
                notaDto.ntf_idestrangeirodest = notaFiscal.ntf_idestrangeirodest;
                notaDto.ntf_nomedest = notaFiscal.ntf_nomedest;
                // Reading Endereco requires the invoice's e-mail value object to be present.
                notaDto.ntf_emaildest = notaFiscal.ntf_emaildest.Endereco;
                notaDto.ntf_modalidadefrete = notaFiscal.ntf_modalidadefrete;
                notaDto.ntf_infadicionalfisco = notaFiscal.ntf_infadicionalfisco;
                notaDto.ntf_infcomplementar = notaFiscal.ntf_infcomplementar;
                notaDto.ntf_modelo = notaFiscal.ntf_modelo;
                notaDto.ntf_finalidade = notaFiscal.ntf_finalidade;
                notaDto.ntf_protocolonfe = notaFiscal.ntf_protocolonfe;
                notaDto.ntf_tiponota = notaFiscal.ntf_tiponota;

                // Collections are loaded by navigation name, so these strings must match the
                // entity's property names.
                notaFiscalRepository.carregarDadosRelacionados(notaFiscal, "NotasFiscaisEntregas");
                notaFiscalRepository.carregarDadosRelacionados(notaFiscal, "NotasFiscaisFormasPgtos");
                notaFiscalRepository.carregarDadosRelacionados(notaFiscal, "NotasFiscaisItens");
                notaFiscalRepository.carregarDadosRelacionados(notaFiscal, "NotasFiscaisRetiradas");
                notaFiscalRepository.carregarDadosRelacionados(notaFiscal, "NfTransportes");
                // Loads each transport's volumes so they go with the transport in the DTO.
                foreach (var nfTransporte in notaFiscal.NfTransportes)
                {
                    nfTransporteRepository.carregarDadosRelacionados(nfTransporte, "NfTransportesVolumes");
                }

                notaDto.NotasFiscaisFormasPgtos = notaFiscal.NotasFiscaisFormasPgtos;
                notaDto.NotasFiscaisItens = notaFiscal.NotasFiscaisItens;
                notaDto.NfTransportes = notaFiscal.NfTransportes;
                
                lista.Add(notaDto);
            }
            
            // Wraps the list as a queryable inside the sync envelope.
            return new RetornoSincroDTO
            {
                dados = lista.AsQueryable(), total = 1
            };
        }
        /// <summary>
        /// Looks up the MongoDB draft for invoice idNota and returns its stored nota text, or an
        /// empty string when no draft exists; only the first match is used.
        /// </summary>
        public string NfeRetornaNota(long idNota)
        {
            var notaFiscal = new MongoDbRepository<NfeRascunho>();
            var nota = notaFiscal.BuscarPor(x => x.ntf_id == idNota).FirstOrDefault();
            if(nota is null)
                return string.Empty;
            return nota.nota;
        }
    }
}
