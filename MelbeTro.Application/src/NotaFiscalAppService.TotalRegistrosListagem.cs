/*
 * Counts and loads fiscal notes (NotaFiscal rows) for one location using raw SQL run through
 * RepositoryBase.ComandoSql. TotalRegistros starts from a base count query and appends a clause
 * for each optional filter given. Bound values go into a list, and each value's index in that list
 * becomes its {n} placeholder, so every clause reads param.Count right after its own Add.
 * ListarNotaFiscal fetches one note header, then fills its items (with grade attributes) and its
 * payment rows (with installments and the authorized person's name) through separate queries. Each
 * repository is given its own new context instance.
 */
using Newtonsoft.Json;
using MelbeTro.Agents;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using System.Linq.Expressions;
using System.Web;
using MelbeTro.Data;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Context;
using System.Data.Entity;


namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService,INotaFiscalAppService
	{
		
		/// <summary>
		/// Comma-separated arguments (status, finalidade, tipoNota, modeloNota, produtos) are lists
		/// whose values are written into the SQL text. Single-id arguments go through
		/// Convert.ToInt64, which throws FormatException on non-numeric text.
		/// </summary>
		public int TotalRegistros(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null, string status = null, string finalidade = null, string tipoNota = null, string vendedor = null, string operacaoFiscal = null, string filtro = null, string formaPagamento = null, string condicaoPagamento = null, string modeloNota = null, string produtos = null)
        {
            // This context serves only the LocalConfigNFe lookup; the count query runs on the
            // separate context passed to repository.
            var contexto = new Data.Context.MelbeTroContext();
            var repository = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            var localConfigNfeRepository = new LocalConfigNFeRepository(contexto);
            var localConfig = localConfigNfeRepository.Buscar(c => c.loc_id == codigoLocal);

            var param = new List<object>();
            // The date range always takes slots {0} and {1}, so these two Adds must stay first. A
            // null start becomes the minimum DateTime shifted by ToLocalTime, a null end the maximum date.
            param.Add(dataInicial ?? default(DateTime).ToLocalTime());
            param.Add(dataFinal ?? DateTime.MaxValue.Date);

            // The count is over distinct ntf_id because the NotaFiscalFormaPgto and
            // NfeCteReferenciada joins can yield several rows for one note.
            var sql = @"SELECT count(distinct NotaFiscal.ntf_id) as TotalRegistros
                 FROM NotaFiscal
                 left join SerieFiscal on(SerieFiscal.ser_id = NotaFiscal.ser_id)
                 left join modelodocfiscal on(NotaFiscal.ntf_modelo = modelodocfiscal.mdf_id)
                 left join Pessoa on(Pessoa.pes_id = NotaFiscal.pes_id)
                 left join PessoaFisica on(PessoaFisica.pes_id = NotaFiscal.pes_id)
                 left join PessoaJuridica on(PessoaJuridica.pes_id = NotaFiscal.pes_id)
                 left join OperacaoFiscal on(OperacaoFiscal.ope_id = NotaFiscal.ope_id)
                 left join TipoOperacao on(TipoOperacao.tip_id = OperacaoFiscal.tip_id)
                 left join NotaFiscalTransferencia on(NotaFiscalTransferencia.ntf_id = NotaFiscal.ntf_id)
                 left join NfeCteReferenciada on(NfeCteReferenciada.dfr_chave = NotaFiscal.ntf_chavenfe)
                 left join NotaFiscalFormaPgto on(NotaFiscalFormaPgto.ntf_id = NotaFiscal.ntf_id)
                 WHERE NotaFiscal.loc_id = " + codigoLocal;

            // Casting to Date compares whole days, so a note included at any time on the dataFinal
            // day is still counted.
            sql += " AND cast(NotaFiscal.ntf_datainclusao as Date) between {0} and {1}";

            // The environment filter applies only when the location has a config row with a
            // positive lcn_ambienteemissao; otherwise notes from every environment are counted.
            if (localConfig != null && localConfig.lcn_ambienteemissao > 0)
            {
                param.Add(localConfig.lcn_ambienteemissao);
                // The placeholder index is the slot just added: with only the two dates before it,
                // this becomes {2}.
                sql += " and NotaFiscal.ntf_ambiente = {" + (param.Count - 1) + "}";
            }

            if (!string.IsNullOrEmpty(status))
            {

                // Each comma-separated item is replaced by what TextoHelper.RetornaNumeros returns
                // for it, plus a comma, and empty items are skipped, so "a,,b" yields "A,B," and
                // the Substring below drops the trailing comma. If every item is empty the string
                // is empty and Substring(0, -1) throws ArgumentOutOfRangeException.
                var _status = new string(status.Split(',').SelectMany(
                                    c => !string.IsNullOrEmpty(c) ? TextoHelper.RetornaNumeros(c) + ',' : "").ToArray());

                sql += " and NotaFiscal.ntf_status in(" + _status.Substring(0, _status.Length - 1) + ")";
            }

            if (!string.IsNullOrEmpty(finalidade))
            {
                var _finalidade = new string(finalidade.Split(',').SelectMany(
                    c => !string.IsNullOrEmpty(c) ? TextoHelper.RetornaNumeros(c) + ',' : "").ToArray());

                // Same list building as for status, here applied to ntf_finalidade; the values are
                // inlined unquoted.
                sql += " and NotaFiscal.ntf_finalidade in(" + _finalidade.Substring(0, _finalidade.Length - 1) + ")";
            }

            if (!string.IsNullOrEmpty(tipoNota))
            {
                var _tipoNota = new string(tipoNota.Split(',').SelectMany(
                    c => !string.IsNullOrEmpty(c) ? TextoHelper.RetornaNumeros(c) + ',' : "").ToArray());

                // Same pattern for ntf_tiponota, with the same exception when the list has no
                // non-empty item.
                sql += " and NotaFiscal.ntf_tiponota in(" + _tipoNota.Substring(0, _tipoNota.Length - 1) + ")";
            }

            if (!string.IsNullOrEmpty(vendedor))
            {
                param.Add(Convert.ToInt64(vendedor));
                sql += " and NotaFiscal.ven_id = {" + (param.Count - 1) + "}";
            }

            if (!string.IsNullOrEmpty(operacaoFiscal))
            {
                param.Add(Convert.ToInt64(operacaoFiscal));
                sql += " and NotaFiscal.ope_id = {" + (param.Count - 1) + "}";
            }

            if (!string.IsNullOrEmpty(formaPagamento))
            {
                param.Add(Convert.ToInt64(formaPagamento));
                // Payment filters test the joined NotaFiscalFormaPgto rows, so a note matches if
                // any one of its payment rows matches, and the distinct count keeps it counted
                // once.
                sql += " and NotaFiscalFormaPgto.fpg_id = {" + (param.Count - 1) + "}";
            }

            if (!string.IsNullOrEmpty(condicaoPagamento))
            {
                param.Add(Convert.ToInt64(condicaoPagamento));
                sql += " and NotaFiscalFormaPgto.cpg_id = {" + (param.Count - 1) + "}";
            }

            if (!string.IsNullOrEmpty(modeloNota))
            {
                // Unlike the lists above, each item is wrapped in single quotes, so "x,y" becomes
                // 'X','Y' and ntf_modelo is compared as text.
                var _modeloNota = new string(modeloNota.Split(',').SelectMany(
                                    c => !string.IsNullOrEmpty(c) ? "'" + TextoHelper.RetornaNumeros(c) + "'" + ',' : "").ToArray());

                sql += " and NotaFiscal.ntf_modelo in(" + _modeloNota.Substring(0, _modeloNota.Length - 1) + ")";
            }

            if (!string.IsNullOrEmpty(produtos))
            {
                var _produtos = new string(produtos.Split(',').SelectMany(
                                    c => !string.IsNullOrEmpty(c) ? "'" + TextoHelper.RetornaNumeros(c) + "'" + ',' : "").ToArray());

                // The exists subquery counts a note once no matter how many of its items match the
                // product list.
                sql += " and exists (select 1 from NotaFiscalItem where Notafiscal.ntf_id = NotaFiscalItem.ntf_id and NotaFiscalItem.pro_id in (" + _produtos.Substring(0, _produtos.Length - 1) + "))";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // Two slots are added: the first holds the RetornaNumeros result with a trailing %
                // (or an empty string when that result is empty), the second holds filtro wrapped
                // in % on both sides.
                param.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                param.Add("%" + filtro + "%");

                // With only the dates bound, Count-2 and Count-1 are {2} and {3}. The note number
                // uses the first slot with % stripped and cut to 37 characters, so it must match
                // in full. CNPJ, CPF and RG use the first slot as a prefix pattern, and the name,
                // access key, trade name, nickname and seller-name checks use the second slot as a
                // contains pattern. ilike makes every comparison case-insensitive.
                sql += @" and (cast(NotaFiscal.ntf_numero as text) ilike (substring(replace({" + (param.Count - 2) + "},'%',''),1,37)) or NotaFiscal.ntf_chavenfe ilike {" + (param.Count - 1) + "} or NotaFiscal.ntf_nomedest ilike {" + (param.Count - 1) + "} or Pessoa.pes_nome ilike {" + (param.Count - 1) + "} " +
                           " or PessoaJuridica.pej_nomefantasia ilike {" + (param.Count - 1) + "} or PessoaJuridica.pej_cnpj ilike {" + (param.Count - 2) + "} or PessoaFisica.pef_cpf ilike {" + (param.Count - 2) + "} or PessoaFisica.pef_rg ilike {" + (param.Count - 2) + "} or PessoaFisica.pef_apelido ilike {" + (param.Count - 1) + "} " +
                           " or (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = NotaFiscal.loc_id and Vendedor.ven_id = NotaFiscal.ven_id and Pessoa.pes_id = Vendedor.pes_id) ilike {" + (param.Count - 1) + "}) ";
            }


            // The query returns one row aliased TotalRegistros, which maps onto NroRegistrosDTO;
            // First reads it.
            return repository.ComandoSql(sql, param).First().TotalRegistros;
        }
       
        /// <summary>
        /// Returns a list with either one note or none: it is empty when no note with this id
        /// exists at this location.
        /// </summary>
        public IEnumerable<NotaFiscalDTO> ListarNotaFiscal(long codigoLocal, long codigoNotaFiscal)
		{
			var repository = new RepositoryBase<NotaFiscalDTO>(new Data.Context.MelbeTroContext());
			// The header query also pulls person, series and operation columns; coalesce gives
			// cid_id 0 when the destination CEP has no Cep row.
			var sql = "SELECT NotaFiscal.*, pessoa.pes_id, pessoa.pes_nome, pessoa.pes_fisicajuridica, "
				+ "pessoafisica.pef_cpf, pessoajuridica.pej_cnpj, "
				+ " SerieFiscal.ser_serie, SerieFiscal.ser_id, SerieFiscal.ser_numero, SerieFiscal.ser_emitentedocumento,"
				+ " OperacaoFiscal.ope_descricao, OperacaoFiscal.ope_calculaicmsst, coalesce(cep.cid_id, 0) as cid_id "
				+ " FROM NotaFiscal "
				+ " left join Pessoa on(Pessoa.pes_id = NotaFiscal.pes_id) "
				+ " left join PessoaFisica on(PessoaFisica.pes_id = Pessoa.pes_id) "
				+ " left join PessoaJuridica on(PessoaJuridica.pes_id = Pessoa.pes_id)"
				+ " left join Cep on(cep.cep_cep = NotaFiscal.ntf_cepdest) "
				+ " left join SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id)"
				+ " left join OperacaoFiscal on (OperacaoFiscal.ope_id = NotaFiscal.ope_id)";
			sql += " WHERE NotaFiscal.loc_id = " + codigoLocal;
			sql += " AND NotaFiscal.ntf_id = " + codigoNotaFiscal;

			var repositoryItens = new RepositoryBase<NotaFiscalItemDTO>(new Data.Context.MelbeTroContext());
			// cet_id is aliased cet_codigo to fit the DTO. The inner join on Produto leaves out
			// any item whose product row is absent, while the tax tables are left-joined and may
			// come back null.
			var sqlItens = "select NotaFiscalItem.nfi_id, NotaFiscalItem.ntf_id, NotaFiscalItem.pre_id, NotaFiscalItem.cet_id as cet_codigo,"
			+ "NotaFiscalItem.nfi_numeroitem, NotaFiscalItem.nfi_ean, NotaFiscalItem.nfi_ncm, "
			+ " NotaFiscalItem.nfi_extipi, NotaFiscalItem.nfi_cfop, NotaFiscalItem.nfi_unidademedida, "
			+ "NotaFiscalItem.nfi_qtde, NotaFiscalItem.nfi_valorunitario, NotaFiscalItem.nfi_valorfrete, "
			+ " NotaFiscalItem.nfi_valorseguro, NotaFiscalItem.nfi_valordesconto, NotaFiscalItem.nfi_valoroutros, "
			+ "NotaFiscalItem.nfi_compoevalornota, NotaFiscalItem.nfi_numeropedidocompra, NotaFiscalItem.nfi_itempedidocompra, "
			+ " NotaFiscalItem.nfi_fci, NotaFiscalItem.nfi_informacaoadicional, NotaFiscalItem.pro_id, NotaFiscalItem.prg_id,"
			+ " NotaFiscalItem.pis_id, NotaFiscalItem.icm_id, Produto.pro_descricao, "
			+ "Produto.pro_codigo, nfitemicms.nig_cst, nfitemipi.npi_valorbcipi, nfitemipi.npi_percaliquotaipi, "
			+ "nfitemipi.npi_valoripi, nfitemissqn.nfs_valorbc, nfitemissqn.nfs_percissqn, nfitemissqn.nfs_valorissqn, "
			+ "nfitemicms.nig_valorbc, nfitemicms.nig_percicms, nfitemicms.nig_valoricms, "
			+ " nfitempis.nps_cstpis, nfitempis.nps_valorbcpis, NfItemPis.nps_percpis, NfItemPis.nps_valorpis, "
			+ "NfItemCofins.nco_cstcofins, NfItemCofins.nco_valorbccofins, "
			+ " nfitemcofins.nco_perccofins, NfItemCofins.nco_valorcofins, NfItemIcmsSimples.nis_csosn"
			+ " from NotaFiscalItem "
			+ "inner join Produto on(produto.pro_id = NotaFiscalItem.pro_id) "
			+ "left join nfitemicms on(nfitemicms.nfi_id = NotaFiscalItem.nfi_id) "
			+ "left join nfitempis on(nfitempis.nfi_id = NotaFiscalItem.nfi_id) "
			+ "left join NfItemCofins on(NfItemCofins.nfi_id = NotaFiscalItem.nfi_id) "
			+ " left join nfitemipi on(nfitemipi.nfi_id = NotaFiscalItem.nfi_id) "
			+ "left join nfitemissqn on(nfitemissqn.nfi_id = NotaFiscalItem.nfi_id) "
			+ "left join NfItemIcmsSimples on(NfItemIcmsSimples.nfi_id = NotaFiscalItem.nfi_id) "
			+ "where NotaFiscalItem.ntf_id = " + codigoNotaFiscal;

			var repositoryFormaPgto = new RepositoryBase<NotaFiscalFormaPgtoDTO>(new Data.Context.MelbeTroContext());
			var sqlFormaPgto = "select NotaFiscalFormaPgto.nfp_id, NotaFiscalFormaPgto.ntf_id, NotaFiscalFormaPgto.fpg_id,"
			+ " FormaPagamento.fpg_descricao, NotaFiscalFormaPgto.cpg_id, CondicaoPagamento.cpg_descricao,"
			+ "NotaFiscalFormaPgto.nfp_valor,FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_quitacaoantecipacao "
			+ " from NotaFiscalFormaPgto "
			+ " left join FormaPagamento on(FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id) "
			+ " left join CondicaoPagamento on(CondicaoPagamento.cpg_id = NotaFiscalFormaPgto.cpg_id) "
			+ " where NotaFiscalFormaPgto.ntf_id = " + codigoNotaFiscal;


			var _lNotaFiscalDTO = new List<NotaFiscalDTO>();
			// DefaultIfEmpty(null) makes First return null instead of throwing when the header
			// query finds no row.
			var _notaFiscalDTO = repository.ComandoSql(sql).DefaultIfEmpty(null).First();

			if (_notaFiscalDTO != null)
			{
				foreach (var i in repositoryItens.ComandoSql(sqlItens))
				{
					if (i.nfi_valordesconto.HasValue)
					{
						// Line total is quantity times unit price minus the discount, e.g. 3 ×
						// 10.00 − 5.00 = 25.00; freight, insurance and other values are not added.
						i.total = i.nfi_qtde * i.nfi_valorunitario - i.nfi_valordesconto.Value;
					}
					else
					{
						i.total = i.nfi_qtde * i.nfi_valorunitario;
					}
					// Copies the CST from the ICMS join and the CSOSN from the Simples join into
					// the fields the DTO exposes as cst_id and cso_id.
					i.cst_id = i.nig_cst;
					i.cso_id = i.nis_csosn;

					// Grade attributes are fetched only for items that have a prg_id, with one
					// extra query per such item.
					if (i.prg_id != null)
					{
						i.atributos = new List<AtributosGradeProdutoDTO>();
						var repositoryAtributosGradeProduto = new RepositoryBase<AtributosGradeProdutoDTO>(new Data.Context.MelbeTroContext());
						var sqlAtributosGradeProduto = @"select ModalidadeGrade.mgp_id, ModalidadeGrade.mgp_descricao from ModalidadeGrade 
																 inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) 
																 where produto_modalidadegrade.prg_id =" + i.prg_id;

						foreach (var a in repositoryAtributosGradeProduto.ComandoSql(sqlAtributosGradeProduto).ToList())
						{
							// Copies only the id and description from each row into a new object
							// before adding it to the item.
							AtributosGradeProdutoDTO objAtributos = new AtributosGradeProdutoDTO();

							objAtributos.mgp_id = a.mgp_id;
							objAtributos.mgp_descricao = a.mgp_descricao;

							i.atributos.Add(objAtributos);
						}
					}

					_notaFiscalDTO.ItensNf.Add(i);
				}
				var parcelaRepository = new RepositoryBase<ParcelaNotaDTO>(new MelbeTroContext());
				// The ContaPagarReceber lookup filters by codigoNotaFiscal alone, so each payment
				// row of the note receives the same installment set and the same lookups repeat on
				// every pass.
				foreach (var j in repositoryFormaPgto.ComandoSql(sqlFormaPgto))
				{
					var contaPagarReceberRepository = new ContaPagarReceberRepository(new MelbeTroContext());
					var contaPagarReceber =
						contaPagarReceberRepository.Buscar(cpr => cpr.ntf_id == codigoNotaFiscal);

					if (contaPagarReceber != null)
					{
						var sqlParcela = "Select * from Parcela where cpr_id = " + contaPagarReceber.cpr_id;

						foreach (var p in parcelaRepository.ComandoSql(sqlParcela))
						{
							// Maps the prc_ columns of Parcela onto the DTO's number, date and
							// value fields.
							p.pcl_numeroparcela = p.prc_numeroparcela;
							p.dataPagamento = p.prc_datavencimento;
							p.valorParcela = p.prc_valor;
							j.parcelas.Add(p);
						}

						// The authorized person's name is reached in three steps: PessoaAutorizada
						// gives pef_id, PessoaFisica gives pes_id, and Pessoa gives pes_nome.
						if (contaPagarReceber.pea_id.HasValue)
						{
							var pessoaAutorizadaRepository = new PessoaAutorizadaRepository(new MelbeTroContext());
							var pessoaAurorizada = pessoaAutorizadaRepository.BuscarPorId(contaPagarReceber.pea_id.Value);

							if (pessoaAurorizada != null)
							{
								var pessoaRepository = new PessoaRepository(new MelbeTroContext());
							   
									var pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
									var pfs = pessoaFisicaRepository.BuscarPorId(pessoaAurorizada.pef_id);
									_notaFiscalDTO.nomepessoaautorizada = pessoaRepository.BuscarPorId(pfs.pes_id).pes_nome;
								
							}
						}
					}

					_notaFiscalDTO.FormaPgto.Add(j);
				}

				// The header is added only after its items and payment rows have been attached.
				_lNotaFiscalDTO.Add(_notaFiscalDTO);
			}

			return _lNotaFiscalDTO;
		}
	}
}
