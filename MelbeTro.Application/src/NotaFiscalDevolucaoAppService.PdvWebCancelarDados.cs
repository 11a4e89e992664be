/*
 * Loads a fiscal note with the item quantities still open for return, and removes the return
 * references recorded against a note. The listing path runs raw SQL through separate
 * RepositoryBase instances, each on a new MelbeTroContext. It reads one header row, then the open
 * items with the quantity already returned, then per-item grade attributes, then the payment
 * lines, which are summed into the note total. The cancel path works on the shared _contexto and
 * deletes NfeCteReferenciadaItem rows before their NfeCteReferenciada. Once those item rows are
 * gone, their quantities stop counting as returned in the listing query.
 */
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Data.Repositories;

namespace MelbeTro.Application
{
    public partial class NotaFiscalDevolucaoAppService : INotaFiscalDevolucaoAppService
    {
        /// <summary>
        /// Returns the note header with ItensNf and FormaPgto filled. The header query filters on
        /// both local and note id, while the item and payment queries filter on the note id alone.
        /// </summary>
        public NotaFiscalDTO ListarNotaFiscalDevolucaoPdvWeb(long codigoLocal, long codigoNotaFiscal)
        {
            RepositoryBase<NotaFiscalDTO> repositorioSimples = new RepositoryBase<NotaFiscalDTO>(new MelbeTroContext());
            // Left joins keep the header row when the person, CEP, series or operation is absent.
            // pef_cpf and pej_cnpj come from separate left-joined tables, so either can be null.
            string comandoSql = "SELECT NotaFiscal.*, pessoa.pes_id, pessoa.pes_nome, pessoa.pes_fisicajuridica, pessoafisica.pef_cpf, pessoajuridica.pej_cnpj,  SerieFiscal.ser_serie, SerieFiscal.ser_id, SerieFiscal.ser_emitentedocumento, SerieFiscal.ser_numero, OperacaoFiscal.ope_descricao, cep.cid_id, cliente.cli_regimetributariofiscal,fornecedor.for_regimetributariofiscal FROM NotaFiscal left join Pessoa on(Pessoa.pes_id = NotaFiscal.pes_id) left join PessoaFisica on(PessoaFisica.pes_id = Pessoa.pes_id) left join PessoaJuridica on(PessoaJuridica.pes_id = Pessoa.pes_id) left join cliente on(cliente.pes_id = Pessoa.pes_id) left join fornecedor on(fornecedor.pes_id = Pessoa.pes_id) left join Cep on(cep.cep_cep = NotaFiscal.ntf_cepdest)  left join SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id) left join OperacaoFiscal on (OperacaoFiscal.ope_id = NotaFiscal.ope_id) WHERE NotaFiscal.loc_id = " + codigoLocal + " AND NotaFiscal.ntf_id = " + codigoNotaFiscal;

            RepositoryBase<NotaFiscalItemDTO> repositorioItensSimples= new RepositoryBase<NotaFiscalItemDTO>(new MelbeTroContext());
            // qtdeDevolvida sums the quantity of every item, in notes whose ntf_status is not 2,
            // that NfeCteReferenciadaItem links back to this item through nfi_id_origem; coalesce
            // turns no links into 0. The same subquery in WHERE drops items already fully
            // returned: with nfi_qtde 10 and 10 returned the row is excluded, and with 4 returned
            // it stays. The left join on NfeCteReferenciada by ntf_id can repeat item rows, and
            // the GROUP BY over the item columns folds them back to one row per item.
            string comandoSqlItens = "select NotaFiscalItem.nfi_id, NotaFiscalItem.ntf_id, NotaFiscalItem.pre_id, NotaFiscalItem.cet_id as cet_codigo, NotaFiscalItem.nfi_numeroitem, NotaFiscalItem.nfi_ean, nfi_ncm,  NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, NotaFiscalItem.nfi_unidademedida, NotaFiscalItem.nfi_qtde, NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete,  NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto, NotaFiscalItem.nfi_valoroutros, NotaFiscalItem.nfi_compoevalornota,   NotaFiscalItem.nfi_fci, NotaFiscalItem.nfi_informacaoadicional, NotaFiscalItem.pro_id,Produto.pro_codigo,NotaFiscalItem.prg_id, NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, Produto.pro_descricao,  nfitemicms.nig_cst, nfitemipi.npi_valorbcipi, nfitemipi.npi_percaliquotaipi, nfitemipi.npi_percaliquotaipi, nfitemipi.npi_valoripi, nfitemissqn.nfs_valorbc, nfitemissqn.nfs_percissqn, nfitemissqn.nfs_valorissqn, nfitemicms.nig_valorbc, nfitemicms.nig_percicms, nfitemicms.nig_valoricms, nfitemicms.nig_valoricmsst, nfitemicms.nig_valorbcst,  NfItemIcmsSimples.nis_csosn, NfItemIcmsSimples.nis_perccreditosn,NfItemIcmsSimples.nis_valorcreditoicmssn,NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicmsst,  NfItemIcmsSimples.nis_percmvast,NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percmvast,NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percreducaobcst, NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,NfItemIcmsSimples.nis_valoricms,NfItemIcmsSimples.nis_valoricmsst, nfitempis.nps_cstpis, nfitempis.nps_valorbcpis, NfItemPis.nps_percpis, NfItemPis.nps_valorpis, NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins,  nfitemcofins.nco_perccofins, NfItemCofins.nco_valorcofins,  NotaFiscal.ntf_chavenfe, " +
                    "coalesce((select sum(nfi.nfi_qtde) from NotaFiscalItem as nfi " +
                    " inner join NotaFiscal as ntf on(ntf.ntf_id = nfi.ntf_id and ntf.ntf_status<> " + 2 +") inner join NfeCteReferenciadaItem on(nfi.nfi_id = NfeCteReferenciadaItem.nfi_id) " +
                    "where NotaFiscalItem.nfi_id = NfeCteReferenciadaItem.nfi_id_origem),0) as qtdeDevolvida " +
                    " from NotaFiscalItem inner join NotaFiscal on(NotaFiscal.ntf_id = NotaFiscalitem.ntf_id) inner join Produto on(produto.pro_id = NotaFiscalItem.pro_id) left join nfitemicms on(nfitemicms.nfi_id = NotaFiscalItem.nfi_id) left join NfItemIcmsSimples on(NfItemIcmsSimples.nfi_id = NotaFiscalItem.nfi_id) left join nfitempis on(nfitempis.nfi_id = NotaFiscalItem.nfi_id) left join NfItemCofins on(NfItemCofins.nfi_id = NotaFiscalItem.nfi_id)  left join nfitemipi on(nfitemipi.nfi_id = NotaFiscalItem.nfi_id) left join nfitemissqn on(nfitemissqn.nfi_id = NotaFiscalItem.nfi_id) left join NfeCteReferenciada on(NfeCteReferenciada.ntf_id = NotaFiscalItem.ntf_id) WHERE NotaFiscalItem.ntf_id = " + codigoNotaFiscal +  " AND NotaFiscalItem.nfi_qtde >  "+
                    " coalesce((select sum(nfi.nfi_qtde) from NotaFiscalItem as nfi "+
                    " inner join NotaFiscal as ntf on(ntf.ntf_id = nfi.ntf_id and ntf.ntf_status<> " + 2 + ") inner join NfeCteReferenciadaItem on(nfi.nfi_id = NfeCteReferenciadaItem.nfi_id) "+
                    "where NotaFiscalItem.nfi_id = NfeCteReferenciadaItem.nfi_id_origem),0)" +

                    "  GROUP BY NotaFiscalItem.nfi_id, NotaFiscalItem.ntf_id, NotaFiscalItem.pre_id, NotaFiscalItem.cet_id, NotaFiscalItem.nfi_numeroitem, NotaFiscalItem.nfi_ean, nfi_ncm,NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, NotaFiscalItem.nfi_unidademedida, NotaFiscalItem.nfi_qtde,  NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete, NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto, NotaFiscalItem.nfi_valoroutros, NotaFiscalItem.nfi_compoevalornota, NotaFiscalItem.nfi_numeropedidocompra, NotaFiscalItem.nfi_itempedidocompra,NotaFiscalItem.nfi_fci,  NotaFiscalItem.nfi_informacaoadicional, NotaFiscalItem.pro_id,Produto.pro_codigo,NotaFiscalItem.prg_id, NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, Produto.pro_descricao, nfitemicms.nig_cst, nfitemipi.npi_valorbcipi, nfitemipi.npi_percaliquotaipi, nfitemipi.npi_valoripi,nfitemissqn.nfs_valorbc, nfitemissqn.nfs_percissqn, nfitemissqn.nfs_valorissqn, nfitemicms.nig_valorbc, nfitemicms.nig_percicms, nfitemicms.nig_valoricms, nfitemicms.nig_valoricmsst, nfitemicms.nig_valorbcst, NfItemIcmsSimples.nis_csosn, NfItemIcmsSimples.nis_perccreditosn,NfItemIcmsSimples.nis_valorcreditoicmssn,NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicms,NfItemIcmsSimples.nis_percicmsst,  NfItemIcmsSimples.nis_percmvast,NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percmvast,NfItemIcmsSimples.nis_percreducaobcicms,NfItemIcmsSimples.nis_percreducaobcst, NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,NfItemIcmsSimples.nis_valorbcicms,NfItemIcmsSimples.nis_valorbcst,NfItemIcmsSimples.nis_valoricms,NfItemIcmsSimples.nis_valoricmsst, nfitempis.nps_cstpis, nfitempis.nps_valorbcpis, NfItemPis.nps_percpis,  NfItemPis.nps_valorpis, NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins,  NfItemCofins.nco_perccofins, NfItemCofins.nco_valorcofins, NotaFiscal.ntf_chavenfe";

            RepositoryBase<NotaFiscalFormaPgtoDTO> repositorioFormaPagamentoSimples = new RepositoryBase<NotaFiscalFormaPgtoDTO>(new MelbeTroContext());
            string comandoSqlFormaPagamento = "select NotaFiscalFormaPgto.nfp_id, NotaFiscalFormaPgto.ntf_id, NotaFiscalFormaPgto.fpg_id, FormaPagamento.fpg_descricao, NotaFiscalFormaPgto.cpg_id, CondicaoPagamento.cpg_descricao,NotaFiscalFormaPgto.nfp_valor, FormaPagamento.fpg_tipopagamento from NotaFiscalFormaPgto  left join FormaPagamento on(FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id)  left join CondicaoPagamento on(CondicaoPagamento.cpg_id = NotaFiscalFormaPgto.cpg_id)  where NotaFiscalFormaPgto.ntf_id = " + codigoNotaFiscal;
                                   
            // First throws when no note matches the local and id, so an unknown note raises an
            // exception instead of returning null.
            NotaFiscalDTO notaFiscal =  repositorioSimples.ComandoSql(comandoSql).First();
            foreach (NotaFiscalItemDTO item in repositorioItensSimples.ComandoSql(comandoSqlItens))
            {
                // The line total is quantity times unit price, less the discount when one is set:
                // 3 × 10.00 − 5.00 = 25.00, and with no discount it is 30.00.
                if(item.nfi_valordesconto.HasValue)
                {
                    item.total = (item.nfi_qtde * item.nfi_valorunitario) - (item.nfi_valordesconto.Value);
                }
                else
                {
                    item.total = (item.nfi_qtde * item.nfi_valorunitario);
                }
                // This is above zero for every row returned, because the query keeps only items
                // whose nfi_qtde exceeds the returned quantity: 10 − 4 = 6.
                item.qtdeRestante = item.nfi_qtde - item.qtdeDevolvida;
                // cst_id takes the ICMS CST from the nfitemicms left join, so an item without a
                // row there gets no CST from it.
                item.cst_id = item.nig_cst;
                // Only graded items get an attribute list; the rest keep atributos as the DTO left
                // it.
                if (item.prg_id != null)
                {
                    item.atributos = new List<AtributosGradeProdutoDTO>();
                    // Each graded item runs its own query on a new context, so a note with n
                    // graded items issues n extra queries.
                    RepositoryBase<AtributosGradeProdutoDTO> repositorioAtributositem = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());
                    string comandoSqlAtributosItem = "select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) where produto_modalidadegrade.prg_id =" + item.prg_id; 
                    foreach (AtributosGradeProdutoDTO atributo in repositorioAtributositem.ComandoSql(comandoSqlAtributosItem).ToList())
                    {
                        // Each attribute is copied into a new DTO that carries only its id and
                        // description.
                        AtributosGradeProdutoDTO atributodto = new AtributosGradeProdutoDTO();
                        atributodto.mgp_id = atributo.mgp_id;
                        atributodto.mgp_descricao = atributo.mgp_descricao;
                        item.atributos.Add(atributodto);
                    }
                }
                // This relies on ItensNf already being a list on the DTO returned by the header
                // query.
                notaFiscal.ItensNf.Add(item);
            }

            foreach (NotaFiscalFormaPgtoDTO formapagamento in repositorioFormaPagamentoSimples.ComandoSql(comandoSqlFormaPagamento))
            {
                // FormaPgto must likewise already be a list on the header DTO.
                notaFiscal.FormaPgto.Add(formapagamento);
                // Each payment value is added to whatever total_vnf the header row carried:
                // payments of 40 and 60 added to 0 give 100.
                notaFiscal.total_vnf = notaFiscal.total_vnf + formapagamento.nfp_valor;
            }
            return notaFiscal;
        }
        /// <summary>
        /// Deletes every NfeCteReferenciada tied to notaFiscalId together with its items. It
        /// returns the list as loaded before deletion, so the entities handed back no longer exist
        /// in the database.
        /// </summary>
        public List<NfeCteReferenciada> CancelarDadosDevolucao(long codigoLocal, long notaFiscalId)
        {

            NfeCteReferenciadaRepository repositorio = new NfeCteReferenciadaRepository(_contexto);
            List<NfeCteReferenciada> listaNfr = new List<NfeCteReferenciada>();
            // ToList fixes the set of references before the loop starts deleting rows.
            listaNfr = repositorio.Consultar(n => n.ntf_id == notaFiscalId).ToList();
            foreach (NfeCteReferenciada nfr in listaNfr)
            {
                NfeCteReferenciadaRepository repositorioNfr = new NfeCteReferenciadaRepository(_contexto);
                // The reference is reloaded by dfr_id to get the instance passed to Deletar.
                NfeCteReferenciada objetoNfr = repositorioNfr.BuscarPorId(nfr.dfr_id);
                NfeCteReferenciadaItemRepository repositorioItensNfr = new NfeCteReferenciadaItemRepository(_contexto);
                foreach (NfeCteReferenciadaItem item in repositorioItensNfr.Consultar(i => i.dfr_id == nfr.dfr_id).ToList())
                {
                    // Each item is deleted and committed on its own. A failure midway leaves the
                    // items already removed deleted, while the reference and its remaining items
                    // stay.
                    NfeCteReferenciadaItem itemNfr = repositorioItensNfr.BuscarPorId(item.nri_id);
                    repositorioItensNfr.Deletar(itemNfr);
                    repositorioItensNfr.Commit();
                }
                // The reference is deleted only after all its items, so no item row is left
                // pointing at it. Removing those items also stops their quantities from counting
                // in qtdeDevolvida when the original note is listed again.
                repositorio.Deletar(objetoNfr);
                repositorio.Commit();
            }
            return listaNfr;  
        }
    }
}
