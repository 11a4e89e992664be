/*
 * Builds the data for returning goods from a fiscal note (devolução) and returns it as JSON. It
 * loads the note by ntf_id and copies recipient, header and series fields into a
 * NfcePdvDevolucaoDTO. Recipient data comes from the note first, then is overwritten by a local
 * client record or by client, address and phone data fetched through ClienteAppService. Item rows
 * come from raw SQL that sums the quantities already returned on non-cancelled notes, drops items
 * with nothing left to return and prorates the item's extra values over the remainder. BuscaCidade
 * stands alone and looks up city data for a postal code from two HTTP sources in turn.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class NotaFiscalDevolucaoAppService
    {
         /// <summary>
         /// Returns the raw response body (the second item of the tuple from Http.Get) from the
         /// first source that answers, leaving parsing to the caller. The program's own API counts
         /// as empty when it returns "" or the literal text "null". The fallback endpoint is
         /// checked only against "". The method returns null when both sources are empty.
         /// </summary>
         public string BuscaCidade(string cep)
        {
            var http = new Http();


            // The cep is appended exactly as received, with no formatting or encoding.
            var url = Program.ApiMelbeTro + "Cidade/retornaDadosCidade?cep=" + cep;
            var response = http.Get(url);

            if (response.Item2 != "" && response.Item2 != "null")
            {
                return response.Item2;
            }


             // Fallback used only when the program's API gave nothing usable. It goes to an
             // external public postal-code endpoint.
             url = "http://api.postmon.com.br/v1/cep/" + cep;
            response = http.Get(url);

            if (response.Item2 != "")
            {
                return response.Item2;
            }

            return null;
        }
        /// <summary>
        /// Takes the note's ntf_id, not its local Id. The local Id (buscarNf.Id) keys the item and
        /// payment queries below, so both identifiers are in play in this method.
        /// </summary>
        public string ListarNotaFiscalDevolucao(long ntfId)
        {
            var par = new List<object>();

            par.Add(ntfId);

            var ClienteAppService = new ClienteAppService();

            var repNotaFiscalPdv = new RepositorioBase<NotaFiscal>(new BancoDados());
            var repClientePdv = new RepositorioBase<Cliente>(new BancoDados());

            var buscarNf = repNotaFiscalPdv.Buscar(nf => nf.ntf_id == ntfId);

            par.Add((long)buscarNf.Id);

            var notaDTO = new NfcePdvDevolucaoDTO();

            // The conditional keeps an absent client link as null instead of casting it.
            notaDTO.ClienteId = buscarNf.ClienteId != null ? (long)buscarNf.ClienteId : (long?)null;
            notaDTO.pes_id = buscarNf.pes_id;
            notaDTO.ntf_cnpjcpfdest = buscarNf.ntf_cnpjcpfdest;
            notaDTO.ntf_nomedest = buscarNf.ntf_nomedest;
            notaDTO.ntf_emaildest = buscarNf.ntf_emaildest;
            notaDTO.ntf_cepdest = buscarNf.ntf_cepdest;
            notaDTO.ntf_municipiodest = buscarNf.ntf_municipiodest;
            notaDTO.ntf_bairrodest = buscarNf.ntf_bairrodest;
            notaDTO.ntf_logradourodest = buscarNf.ntf_logradourodest;
            notaDTO.ntf_numeroenderecodest = buscarNf.ntf_numeroenderecodest;
            notaDTO.ntf_ufdest = buscarNf.ntf_ufdest;
            notaDTO.ntf_codigoibgemundest = buscarNf.ntf_codigoibgemundest;
            notaDTO.ntf_paisdest = buscarNf.ntf_paisdest;

            Cliente cliente = null;

            // When the note is linked to a client, pes_id wins over ClienteId. Only the name and
            // document are replaced here. The CPF is preferred, and the CNPJ is used when the CPF
            // is null.
            if (notaDTO.ClienteId != null || notaDTO.pes_id != null)
            {
                if (notaDTO.pes_id != null)
                {
                    cliente = repClientePdv.Buscar(c => c.pes_id == notaDTO.pes_id);
                }
                else if (notaDTO.ClienteId != null)
                {
                    cliente = repClientePdv.Buscar(c => c.Id == notaDTO.ClienteId);
                }

                if (cliente != null)
                {
                    notaDTO.ntf_nomedest = cliente.pes_nome;
                    notaDTO.ntf_cnpjcpfdest = cliente.pef_cpf != null ? cliente.pef_cpf : cliente.pej_cnpj;
                }
            }
            else
            {
                // With no link, the client is searched by the document printed on the note. In
                // this path only the name is overwritten, so the note's CPF/CNPJ stays. The
                // returned JSON is deserialized straight into a Cliente, and a "null" body yields
                // a null client.
                if (!string.IsNullOrEmpty(notaDTO.ntf_cnpjcpfdest))
                {
                    cliente = JsonConvert.DeserializeObject<Cliente>(ClienteAppService.BuscaDadosCliente(buscarNf.ntf_cnpjcpfdest));
                    if (cliente != null)
                    {
                        buscarNf.ClienteId = cliente.Id;

                        if (cliente != null)
                        {
                            notaDTO.ntf_nomedest = cliente.pes_nome;
                        }
                    }
                }
            }

            // Runs for whichever path found a client. Address and phone fetched by client Id
            // replace the note's values, but only when those lookups return an object.
            // ntf_codigoibgemundest is never replaced, so it keeps the note's municipality code
            // even when the city changes.
            if (cliente != null)
            {
                var clienteEnd = JsonConvert.DeserializeObject<ClienteEndereco>(ClienteAppService.BuscaDadosEndereco((long)cliente.Id));

                if (clienteEnd != null)
                {
                    notaDTO.ntf_cepdest = clienteEnd.pee_cep;
                    notaDTO.ntf_municipiodest = clienteEnd.pee_cidade;
                    notaDTO.ntf_bairrodest = clienteEnd.pee_bairro;
                    notaDTO.ntf_logradourodest = clienteEnd.pee_endereco;
                    notaDTO.ntf_numeroenderecodest = clienteEnd.pee_numero;
                    notaDTO.ntf_ufdest = clienteEnd.pee_uf;

                    // The country name comes from the local Pais table via the address's pse_id.
                    // If no row matches, the note's country is kept.
                    var repPais = new RepositorioBase<Pais>(new BancoDados());
                    var buscaPais = repPais.BuscarPorId(clienteEnd.pse_id);

                    if (buscaPais != null)
                    {
                        notaDTO.ntf_paisdest = buscaPais.pse_nome;
                    }
                }

                var clienteTel = JsonConvert.DeserializeObject<ClienteTelefone>(ClienteAppService.BuscaDadosTelefone((long)cliente.Id));

                if (clienteTel != null)
                {
                    notaDTO.ntf_telefonedest = clienteTel.psc_numero;
                }
            }

            // Header fields are copied from the note no matter how the recipient was resolved.
            // total_vnf is the original note total, not the remaining returnable value computed
            // per item below.
            notaDTO.ntf_ambiente = buscarNf.ntf_ambiente;
            notaDTO.ntf_numero = buscarNf.ntf_numero;
            notaDTO.ntf_dataemissao = buscarNf.ntf_dataemissao;
            notaDTO.ntf_datainclusao = buscarNf.ntf_datainclusao;
            notaDTO.ntf_dhsaient = buscarNf.ntf_dhsaient;
            notaDTO.ntf_finalidade = buscarNf.ntf_finalidade;
            notaDTO.ntf_numero = buscarNf.ntf_numero;
            notaDTO.ntf_protocolonfe = buscarNf.ntf_protocolonfe;
            notaDTO.ntf_serie = buscarNf.ntf_serie;
            notaDTO.ntf_status = buscarNf.ntf_status;
            notaDTO.ntf_tipoemissao = buscarNf.ntf_tipoemissao;
            notaDTO.ntf_tipooperacao = buscarNf.ntf_tipooperacao;
            notaDTO.ven_id = buscarNf.ven_id;
            notaDTO.ntf_modalidadefrete = buscarNf.ntf_modalidadefrete;
            notaDTO.ntf_infcomplementar = buscarNf.ntf_infcomplementar;
            notaDTO.ntf_idestrangeirodest = buscarNf.ntf_idestrangeirodest;
            notaDTO.ntf_chavenfe = buscarNf.ntf_chavenfe;
            notaDTO.ntf_docfiscal = buscarNf.ntf_docfiscal;
            notaDTO.total_vnf = buscarNf.ntf_valortotal;

            // Series details are filled only when the note references a series.
            if (buscarNf.ser_id != null)
            {
                var repSerie = new RepositorioBase<SerieFiscal>(new BancoDados());
                var buscaSerie = repSerie.BuscarPorId((int)buscarNf.ser_id);

                notaDTO.ser_id = buscaSerie.ser_id;
                notaDTO.ser_numero = buscaSerie.ser_numero;
                notaDTO.ser_serie = buscaSerie.ser_serie;
            }

            var repNfItem = new RepositorioBase<NotaFiscalPdvDevolucaoItemDTO>(new BancoDados());

            // One row per item of this note, and only while that note is not cancelled. Each row
            // joins the product and the optional tax rows (ICMS, Simples, PIS, COFINS, ISSQN).
            // qtdeDevolvida sums item quantities on non-cancelled notes that reference this item
            // through NfeCteReferenciadaItem. The reference's NotaFiscalItemId is the original
            // item and nfi_id_origem is the returning item. coalesce turns "no returns yet" into
            // 0. Because cancelled return notes are excluded, cancelling a return makes its
            // quantity returnable again.
            var sqlNfItem = @"select NotaFiscalItem.id, NotaFiscalItem.NotaFiscalId, NotaFiscalItem.pre_id, NotaFiscalItem.cet_id, NotaFiscalItem.nfi_numeroitem, 
                    NotaFiscalItem.nfi_ean, nfi_ncm, NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, NotaFiscalItem.nfi_unidademedida, NotaFiscalItem.nfi_qtde,
                    NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete,  NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto,
                    NotaFiscalItem.nfi_valoroutros, NotaFiscalItem.nfi_compoevalornota,NotaFiscalItem.nfi_fci, NotaFiscalItem.nfi_informacaoadicional,NotaFiscalItem.pro_id, NotaFiscalItem.prg_id,
                    NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, Produto.pro_descricao, Produto.pro_codigo, NfItemIcms.nig_cst, NfItemIcmsSimples.nis_csosn, NfItemIcmsSimples.nis_modalidadebc,
                    NfItemIcmsSimples.nis_perccreditosn, NfItemIcmsSimples.nis_valorcreditoicmssn, NfItemIssqn.nfs_valorbc, NfItemIssqn.nfs_percissqn, NfItemIssqn.nfs_valorissqn, 
                    NfItemIcms.nig_percicms, NfItemIcms.nig_valoricms, NfItemPis.nps_cstpis, NfItemPis.nps_valorbcpis, NfItemPis.nps_percpis,nfitemicms.nig_valorbc,
                    NfItemPis.nps_valorpis, NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins,  NfItemCofins.nco_perccofins, NfItemCofins.nco_valorcofins, NfItemCofins.nco_qtdevendida, NfItemCofins.nco_valoraliquotacofins,

                    coalesce((select sum(NotaFiscalItemDev.nfi_qtde) from NotaFiscalItem as NotaFiscalItemDev
                    inner join NotaFiscal as NotaFiscalDev on (NotaFiscalDev.Id = NotaFiscalItemDev.NotaFiscalId and NotaFiscalDev.ntf_status <>  " + (int)StatusNotaFiscalPdv.Cancelada + ") inner join NfeCteReferenciadaItem on(NotaFiscalItemDev.Id = NfeCteReferenciadaItem.nfi_id_origem)" +
                    @"
                    where NotaFiscalItem.Id = NfeCteReferenciadaItem.NotaFiscalItemId),0) as qtdeDevolvida


                    from NotaFiscalItem
                    inner join NotaFiscal on(NotaFiscal.Id = NotaFiscalItem.NotaFiscalId and NotaFiscal.ntf_status <> " + (int)StatusNotaFiscalPdv.Cancelada + @") left join NfeCteReferenciadaItem on(NotaFiscalItem.Id = NfeCteReferenciadaItem.nfi_id)
                    inner join Produto on(Produto.pro_id = NotaFiscalItem.pro_id)
                    left join NfItemIcms on(NfItemIcms.NotaFiscalItemId = NotaFiscalItem.Id)
                    left join NfItemIcmsSimples on(NfItemIcmsSimples.NotaFiscalItemId = NotaFiscalItem.Id)
                    left join NfItemPis on(NfItemPis.NotaFiscalItemId = NotaFiscalItem.Id)
                    left join NfItemCofins on(NfItemCofins.NotaFiscalItemId = NotaFiscalItem.Id) 
                    left join NfItemIssqn on(NfItemIssqn.NotaFiscalItemId = NotaFiscalItem.Id)
                    left join NfeCteReferenciada on(NfeCteReferenciada.ntf_id = NotaFiscal.ntf_id)
                    
                    WHERE NotaFiscalItem.NotaFiscalId = " + "" + buscarNf.Id;

            // Repeats the same subquery as a filter so that only items with quantity still
            // available are listed. For example, an item sold 5 with 2 returned stays, while one
            // with 5 returned is left out.
            sqlNfItem += " AND NotaFiscalItem.nfi_qtde > coalesce((select sum(NotaFiscalItemDev.nfi_qtde) from NotaFiscalItem as NotaFiscalItemDev" +
                    @"
                    inner join NotaFiscal as NotaFiscalDev on (NotaFiscalDev.Id = NotaFiscalItemDev.NotaFiscalId and NotaFiscalDev.ntf_status <> " + (int)StatusNotaFiscalPdv.Cancelada + ") inner join NfeCteReferenciadaItem on(NotaFiscalItemDev.Id = NfeCteReferenciadaItem.nfi_id_origem)" +
                    @"
                    where NotaFiscalItem.Id = NfeCteReferenciadaItem.NotaFiscalItemId),0)";

            // Grouping by the item columns collapses rows that the left joins to the reference
            // tables can repeat for one item.
            sqlNfItem += @"
                    GROUP BY NotaFiscalItem.id, NotaFiscalItem.NotaFiscalId, NotaFiscalItem.pre_id, NotaFiscalItem.cet_id, NotaFiscalItem.nfi_numeroitem,
                    NotaFiscalItem.nfi_ean, nfi_ncm,NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, NotaFiscalItem.nfi_unidademedida, NotaFiscalItem.nfi_qtde,
                    NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete, NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto, 
                    NotaFiscalItem.nfi_valoroutros, NotaFiscalItem.nfi_compoevalornota, NotaFiscalItem.nfi_numeropedidocompra, NotaFiscalItem.nfi_itempedidocompra, 
                    NotaFiscalItem.nfi_fci, NotaFiscalItem.nfi_informacaoadicional, NotaFiscalItem.pro_id, NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, 
                    Produto.pro_descricao, NfItemIcms.nig_cst, NfItemIssqn.nfs_valorbc,NfItemIssqn.nfs_percissqn, NfItemIssqn.nfs_valorissqn,NfItemIcms.nig_valorbc,
                    NfItemIcms.nig_percicms, NfItemIcms.nig_valoricms, NfItemPis.nps_cstpis,NfItemPis.nps_valorbcpis, NfItemPis.nps_percpis, NfItemPis.nps_valorpis,
                    NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins, NfItemCofins.nco_perccofins, NfItemCofins.nco_valorcofins";

            var repNfFormaPgtoPdv = new RepositorioBase<NotaFiscalPdvDevolucaoFormaPagtoDTO>(new BancoDados());

            // Payment lines of the note, with left joins so that a line whose form or condition
            // has no matching row still appears, with a null description.
            var sqlNfFormaPgto = @"select NotaFiscalFormaPgto.NotaFiscalId, NotaFiscalFormaPgto.fpg_id, FormaPagamento.fpg_descricao, 
                 NotaFiscalFormaPgto.cpg_id, CondicaoPagamento.cpg_descricao,NotaFiscalFormaPgto.nfp_valor
                 from NotaFiscalFormaPgto
                 left join FormaPagamento on(FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id)
                 left join CondicaoPagamento on(CondicaoPagamento.cpg_id = NotaFiscalFormaPgto.cpg_id)
                 where NotaFiscalFormaPgto.NotaFiscalId = " + buscarNf.Id;

            var repPrdMov = new RepositorioBase<ProdutoLoteMovimento>(new BancoDados());
            // Runs the item query, then derives totals per row before adding each row to the DTO.
            foreach (var item in repNfItem.ComandoSql(sqlNfItem))
            {
                var vlFrete = item.nfi_valorfrete != null ? item.nfi_valorfrete.Value : 0;
                var vlOutros = item.nfi_valoroutros != null ? item.nfi_valoroutros.Value : 0;
                var vlSeguro = item.nfi_valorseguro != null ? item.nfi_valorseguro.Value : 0;
                var vlDesconto = item.nfi_valordesconto != null ? item.nfi_valordesconto.Value : 0;

                // The full line value is quantity × unit price plus freight, other costs and
                // insurance, minus discount, with missing values taken as 0. For example, 4 × 10 +
                // 2 freight − 4 discount = 38.
                item.total = (item.nfi_qtde * item.nfi_valorunitario) + (vlFrete + vlOutros + vlSeguro) - vlDesconto;

                item.qtdeRestante = item.nfi_qtde - item.qtdeDevolvida;

                // When part of the item was already returned, each extra value is split per unit
                // and multiplied by the remaining quantity. The row's fields are overwritten so
                // the DTO carries prorated amounts. For example, with quantity 4, 1 returned,
                // discount 4 and freight 2, the discount becomes 3 and the freight 1.5, so the
                // total is 3 × 10 + 1.5 − 3 = 28.5.
                if (item.qtdeRestante != item.nfi_qtde)
                {
                    vlDesconto = (vlDesconto / item.nfi_qtde) * (item.nfi_qtde - item.qtdeDevolvida);
                    item.nfi_valordesconto = vlDesconto;

                    vlOutros = (vlOutros / item.nfi_qtde) * (item.nfi_qtde - item.qtdeDevolvida);
                    item.nfi_valoroutros = vlOutros;

                    vlFrete = (vlFrete / item.nfi_qtde) * (item.nfi_qtde - item.qtdeDevolvida);
                    item.nfi_valorfrete = vlFrete;

                    vlSeguro = (vlSeguro / item.nfi_qtde) * (item.nfi_qtde - item.qtdeDevolvida);
                    item.nfi_valorseguro = vlSeguro;

                    item.total = (item.qtdeRestante * item.nfi_valorunitario) + (vlFrete + vlOutros + vlSeguro) - vlDesconto;
                }

                // Lot movements for the item are loaded with one query per item. They carry the
                // lot details the return needs.
                item.ProdutoLoteMovimento = repPrdMov.Consultar<ProdutoLoteMovimento>(x => x.NotaFiscalItemId == item.Id, null).ToList();
                // The CST comes from the regular ICMS row. It is null for items without one, such
                // as those taxed only under Simples.
                item.cst_id = item.nig_cst;
                notaDTO.ItensNf.Add(item);
            }

            // Payment forms are added in the order the query returns them.
            foreach (var item in repNfFormaPgtoPdv.ComandoSql(sqlNfFormaPgto))
            {
                notaDTO.FormaPgto.Add(item);
            }

            // The caller receives the DTO as a JSON string rather than the object.
            return JsonConvert.SerializeObject(notaDTO);



        }

    }
}
