/*
 * Turns a point-of-sale sale into the item, payment and recipient parts of an NFC-e document held
 * by the class, reading loosely typed dictionaries and DTOs and filling the NFe entity objects.
 * AdicionaItem looks up the product, checks grid, lot, GTIN, NCM and CEST data, and appends a det
 * line; EditarItem, RemoverItem and AplicaDescontoVenda then change those lines in place. The
 * payment methods add or change detPag entries and recompute the change amount (vTroco) from
 * retornaValorTotal and retornaValorPago, so items should be in place before payments are applied.
 * The private builders create the recipient and its address from client records.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Emitente;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{

    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
               #region Métodos Abstratos

        /// <summary>
        /// Builds one item from dadosItem and appends it only after every check passes, so a failed
        /// call leaves the item list unchanged. ArgumentException messages come back unchanged in
        /// the result; any other exception, such as a missing required key or a bad number format,
        /// comes back with an "unexpected error" prefix.
        /// </summary>
        public override DTO.ResultadoOperacao AdicionaItem(Dictionary<string, object> dadosItem)
        {
            try
            {
                // Fresh det and prod objects are made on every call, because the appended det
                // keeps a reference to them and reusing them would alter items already added.
                _det = new det();
                _prod = new prod();
                long proId = Convert.ToInt64(dadosItem["pro_id"]);
                Produto p = _repositorioProduto.BuscarPorId(proId);
                _det.nItem = Convert.ToInt32(dadosItem["nItem"]);
                // Grid products must carry prg_id; that id later becomes cProd in place of
                // pro_codigo, and the optional grid text goes into infAdProd.
                if (p.pro_usagrade)
                {
                    if (dadosItem.TryGetValue("prg_id", out object prgIdObj) && prgIdObj != null && !string.IsNullOrEmpty(prgIdObj.ToString()))
                    {
                        _prod.ProdutoGradeId = Convert.ToInt64(prgIdObj);
                        // Adiciona informação da grade selecionada no campo de informações adicionais do produto
                        if (dadosItem.TryGetValue("grade", out object gradeObj) && gradeObj != null)
                        {
                            _det.infAdProd = gradeObj.ToString().RemoveEspacoInicioFinal();
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Id da Grade não informado, Obrigatório quando produto possui Grades definidas (prg_id)");
                    }
                }
                else
                {
                    _prod.ProdutoGradeId = null;
                }
                if (p.pro_controlelote == true)
                {
                    // A List<Dictionary<string, object>> also passes the IEnumerable<object> test
                    // through interface covariance; entries that are not Dictionary<string,
                    // object> are skipped without error.
                    if (dadosItem.TryGetValue("lotes", out object lotesObj) && lotesObj is IEnumerable<object> lotesList && lotesList.Any())
                    {
                        _prod.rastro = new List<rastro>();
                        foreach (var loteObj in lotesList)
                        {
                            if (loteObj is Dictionary<string, object> loteDict)
                            {
                                // prl_id falls back to 0 when the key is absent, and the lot
                                // number falls back to an empty string.
                                long prlId = 0;
                                if (loteDict.TryGetValue("prl_id", out object prlIdObj))
                                {
                                    prlId = Convert.ToInt64(prlIdObj.ToString());
                                }
                                string nLote = string.Empty;
                                if (loteDict.TryGetValue("prl_numerolote", out object nLoteObj))
                                {
                                    nLote = nLoteObj?.ToString();
                                }

                                DateTime? dVal = null;
                                if (loteDict.TryGetValue("prl_datavencimento", out object dValObj))
                                {
                                    if (DateTime.TryParse(dValObj?.ToString(), out DateTime parsedDVal))
                                    {
                                        dVal = parsedDVal;
                                    }
                                }

                                DateTime? dFab = null;
                                if (loteDict.TryGetValue("prl_datafabricacao", out object dFabObj))
                                {
                                    if (DateTime.TryParse(dFabObj?.ToString(), out DateTime parsedDFab))
                                    {
                                        dFab = parsedDFab;
                                    }
                                }

                                decimal? qLote = null;
                                if (loteDict.TryGetValue("quantidade", out object qLoteObj))
                                {
                                    if (decimal.TryParse(qLoteObj?.ToString(), out decimal parsedQLote))
                                    {
                                        qLote = parsedQLote;
                                    }
                                }

                                // The casts need dates and a quantity that parsed; if any of them
                                // is missing or unparseable, the cast of the null value throws
                                // InvalidOperationException and the general catch reports the
                                // failure.
                                rastro r = new rastro
                                {
                                    prl_id = prlId,
                                    dFab = (DateTime)dFab,
                                    dVal = (DateTime)dVal,
                                    nLote = nLote,
                                    qLote = (decimal)qLote
                                };

                                _prod.rastro.Add(r);
                            }
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Lista de lotes não informada ou está vazia, obrigatória para produtos com controle de lotes.");
                    }
                }
                // GTIN is chosen in order: empty when the product is flagged with pro_eaninvalido,
                // the product's pro_ean when no key contains "ean", otherwise the "ean" value
                // unless it is empty, in which case pro_ean again; an empty result then becomes
                // "SEM GTIN".
                if (p.pro_eaninvalido == true)
                {
                    _prod.cEAN = "";
                    _prod.cEANTrib = "";
                }

                else if (string.IsNullOrEmpty(dadosItem.Keys.Where(key => key.Contains("ean")).DefaultIfEmpty(null).FirstOrDefault()))
                {
                    _prod.cEAN = p.pro_ean;
                    _prod.cEANTrib = p.pro_ean;
                }
                else
                {
                    _prod.cEAN = (String.IsNullOrEmpty((string)dadosItem["ean"]) ? p.pro_ean : ((string)dadosItem["ean"]));
                    _prod.cEANTrib = (String.IsNullOrEmpty((string)dadosItem["ean"]) ? p.pro_ean : ((string)dadosItem["ean"]));
                }
                if (string.IsNullOrEmpty(_prod.cEAN))
                {
                    _prod.cEAN = "SEM GTIN";
                }
                if (string.IsNullOrEmpty(_prod.cEANTrib))
                {
                    _prod.cEANTrib = "SEM GTIN";
                }

                // The description is stripped of accents and special characters and trimmed before
                // it is stored.
                _prod.xProd = p.pro_descricao.RemoverAcentos().RemoverCaracteresEspeciais().RemoveEspacoInicioFinal();
                // Ajuste de acordo com orientação SEFAZ-SP https://www.fazenda.sp.gov.br/nfce/FaqDetalhe.aspx?id=80
                if (_ide.tpAmb == TipoAmbiente.taHomologacao && _det.nItem == 1)
                {
                    _prod.xProd = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                }
                _prod.NCM = p.pro_ncm;
                // An NCM shorter than 8 characters stops the item with an ArgumentException.
                if (_prod.NCM == null || _prod.NCM.Length < 8)
                {
                    throw new ArgumentException("NCM do produto não informado ou inválido, Obrigatório para emissão de NFC-e/NF-e (pro_ncm)");
                }
                // A product linked to a CEST-NCM record through cen_id uses that record's cet_id
                // directly; otherwise the NCM is matched by ever shorter prefixes.
                if (p.cen_id != null)
                {
                    _prod.CEST = _repositorioCestNcm.BuscarPorId(p.cen_id.Value).cet_id;
                }
                else
                {
                    // The loop starts at the full length and drops one character per pass; for NCM
                    // "22021000" it tries "22021000", "2202100", "220210" and so on down to "",
                    // stopping at the first match or when i reaches -1, so CEST stays unset if
                    // nothing matches.
                    for (int i = _prod.NCM.Length; i <= _prod.NCM.Length; i -= 1)
                    {
                        if (i < 0)
                        {
                            break;
                        }
                        string ncmBusca = _prod.NCM.Substring(0, i);
                        CestNcm cestCst = _repositorioCestNcm.Buscar<CestNcm>(c => c.cen_ncm == ncmBusca);
                        if (cestCst != null)
                        {
                            _prod.CEST = cestCst.cet_id;
                            break;
                        }
                    }
                }
                // indEscala S and the manufacturer CNPJ are set only when a CEST was found,
                // pro_escalanaorelevante is true and pro_cnpjfabricante is not empty.
                if (!string.IsNullOrEmpty(_prod.CEST))
                {
                    if (p.pro_escalanaorelevante != null)
                    {
                        if ((bool)p.pro_escalanaorelevante)
                        {
                            if (!string.IsNullOrEmpty(p.pro_cnpjfabricante))
                            {
                                _prod.indEscala = indEscala.S;
                                _prod.CNPJFab = p.pro_cnpjfabricante;
                            }
                        }
                    }
                }
                _prod.uCom = p.ump_id;
                _prod.qCom = Convert.ToDecimal(dadosItem["quantidade"]);
                _prod.vUnCom = Convert.ToDecimal(dadosItem["valorUnitario"]);
                // vProd is unit price times quantity passed through Arredondar(2, 5); for 3 units
                // at 1.50 the product is 4.50 before rounding.
                _prod.vProd = ((Convert.ToDecimal(dadosItem["valorUnitario"]) * Convert.ToDecimal(dadosItem["quantidade"]))).Arredondar(2, 5);
                _prod.uTrib = p.ump_id;
                _prod.qTrib = Convert.ToDecimal(dadosItem["quantidade"]);
                _prod.vUnTrib = Convert.ToDecimal(dadosItem["valorUnitario"]);
                _prod.indTot = IndicadorTotal.ValorItemCompoeTotalNota;
                _prod.pro_id = proId;
                // The grid id takes priority over the product code as cProd.
                _prod.cProd = _prod.ProdutoGradeId != null? _prod.ProdutoGradeId.Value.ToString() : p.pro_codigo.ToString();
                // Adiciona nItemPed se informado
                if (dadosItem.ContainsKey("nItemPed") && dadosItem["nItemPed"] != null && !string.IsNullOrWhiteSpace(dadosItem["nItemPed"].ToString()))
                {
                    _prod.nItemPed = Convert.ToInt32(dadosItem["nItemPed"]);
                }
                else
                {
                    _prod.nItemPed = null;
                }
                // These keys must be present; a null value converts to 0 through
                // Convert.ToDecimal.
                _prod.vDesc = Convert.ToDecimal(dadosItem["vlrDesconto"]);
                _prod.vFrete = Convert.ToDecimal(dadosItem["vlrFrete"]);
                _prod.vOutro = Convert.ToDecimal(dadosItem["vlrOutro"]);
                // Insurance is always zero for items added here.
                _prod.vSeg = 0.0M;
                _det.prod = _prod;
                this._nfe.infNFe.det.Add(_det);
                return new DTO.ResultadoOperacao
                {
                    Sucesso = true
                };
            }
            catch (ArgumentException aex)
            {
                return new DTO.ResultadoOperacao { Sucesso = false, Mensagem = aex.Message };
            }
            catch (Exception e)
            {
                return new DTO.ResultadoOperacao { Sucesso = false, Mensagem = $"Erro inesperado ao adicionar item: {e.Message}" };
            }
        }
        /// <summary>
        /// Finds the item by nItem and overwrites quantities, vProd, discount, freight and the
        /// extra value; the unit price is read only to recompute vProd, and vUnCom and vUnTrib are
        /// left as they were.
        /// </summary>
        public override bool EditarItem(int numeroItem, Dictionary<string, object> dadosItem)
        {
            det det = this._nfe.infNFe.det.Where(i => i.nItem == numeroItem).DefaultIfEmpty(null).FirstOrDefault();
            det.prod.qCom = Convert.ToDecimal(dadosItem["quantidade"]);
            det.prod.qTrib = Convert.ToDecimal(dadosItem["quantidade"]);
            det.prod.vProd = ((Convert.ToDecimal(dadosItem["valorUnitario"]) *

                                                  Convert.ToDecimal(dadosItem["quantidade"]))).Arredondar(2, 5);
            det.prod.vDesc = Convert.ToDecimal(dadosItem["vlrDesconto"]);
            det.prod.vFrete = Convert.ToDecimal(dadosItem["vlrFrete"]);
            // The extra value is read from the "vlrAcrescimo" key here, while AdicionaItem reads
            // "vlrOutro".
            det.prod.vOutro = Convert.ToDecimal(dadosItem["vlrAcrescimo"]);
            return true;
        }
        /// <summary>
        /// Despite the parameter name, the item is matched by nItem, not by position; returns false
        /// when no item has that number.
        /// </summary>
        public override bool RemoverItem(int indiceItem)
        {
            det det = this._nfe.infNFe.det.Where(i => i.nItem == indiceItem).DefaultIfEmpty(null).FirstOrDefault();
            if (det != null)
            {
                this._nfe.infNFe.det.Remove(det);
                return true;
            }
            return false;
        }
        public override bool RemoverItens()
        {
            // Clears items only; payments and totals are left as they are.
            this._nfe.infNFe.det.Clear();
            return true;
        }
        /// <summary>
        /// Adds a sale-wide discount to the ICMS total and spreads it over the items in proportion
        /// to their quantities, adding to each item's existing vDesc.
        /// </summary>
        public override bool AplicaDescontoVenda(string desconto)
        {
            // The dot is replaced by a comma before conversion, so the text is parsed with a comma
            // as the decimal separator.
            decimal valorDesconto = Convert.ToDecimal(desconto.Replace('.', ','));
            this._icmsTot.vDesc = this._icmsTot.vDesc + valorDesconto;
            decimal desc = 0.0M;
            // The base for the split is the sum of quantities, not of values.
            decimal total = (from p in this._nfe.infNFe.det select p.prod.qCom).Sum(p => p);

            foreach (det item in this._nfe.infNFe.det)
            {
                //Total do rateio do desconto referente a este item
                desc = Math.Round((valorDesconto / total) * item.prod.qCom, 3);
                item.prod.vDesc = item.prod.vDesc + desc;
            }

            return true;
        }
        //Metodo retorna o valor pago no array _infNFe.pag.detPag da VENDA ATUAL
        private decimal retornaValorPago()
        {
            decimal valorPago = 0;

            foreach (detPag prod in this._infNFe.pag.detPag)
            {
                valorPago = valorPago + prod.vPag;
            }
            return valorPago;
        }
        //Metodo retorna o valor total da venda
        private decimal retornaValorTotal()
        {
            decimal total = 0;
            foreach (det p in this._infNFe.det)
            {
                total = total + p.prod.vProd + (p.prod.vSeg ?? 0) + (p.prod.vOutro ?? 0) + (p.prod.vFrete ?? 0) - (p.prod.vDesc ?? 0);
            }

            return total;
        }
        public override bool AplicarFormaPagamentoDTO(DadosFormaPagamentoDTO dadosFormaPagamento) {
            return _AplicarFormaPagamento(dadosFormaPagamento);
        }

        /// <summary>
        /// Same path as AplicarFormaPagamentoDTO, after the JSON text is deserialized into a
        /// DadosFormaPagamentoDTO.
        /// </summary>
        public override bool AplicarFormaPagamento(string dadosFormaPagamento) {
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            DadosFormaPagamentoDTO dadosFormaPagamentoDTO = serializer.Deserialize<DadosFormaPagamentoDTO>(dadosFormaPagamento);
            return _AplicarFormaPagamento(dadosFormaPagamentoDTO);
        }

        /// <summary>
        /// Builds one detPag from the DTO, works out change against what is still owed, and always
        /// appends the payment and returns true.
        /// </summary>
        private bool _AplicarFormaPagamento(DadosFormaPagamentoDTO dadosFormaPagamento) {
            // Construtor comum para as duas formas de pagamento
            detPag pagamento = new detPag();
            pagamento.tPag = ((Domain.Enuns.FormaPagamento)dadosFormaPagamento.formaPagamento.fpg_tipopagamento);
            // An advance value, when present, is added to the amount paid in this payment.
            if (dadosFormaPagamento.valorAntecipacao != null) {
                pagamento.vPag = dadosFormaPagamento.valorPago + (decimal)dadosFormaPagamento.valorAntecipacao;
            } else {
                pagamento.vPag = dadosFormaPagamento.valorPago;
            }
            pagamento.indPag = IndicadorPagamento.ipVista;//Valor Default, considerar avista
            // fpg_tipoavistaaprazo 1 means deferred and 0 means cash; any other value keeps the
            // cash default set just above.
            if (dadosFormaPagamento.formaPagamento.fpg_tipoavistaaprazo == 1) {
                pagamento.indPag = IndicadorPagamento.ipPrazo;
            } else if (dadosFormaPagamento.formaPagamento.fpg_tipoavistaaprazo == 0) {
                pagamento.indPag = IndicadorPagamento.ipVista;
            }
            // Change is measured before this payment is added: with a total of 50 and 20 already
            // paid, a new payment of 40 exceeds the 30 still owed, so valorTroco is 10.
            if (pagamento.vPag > (retornaValorTotal() - retornaValorPago())) {
                valorTroco = pagamento.vPag - (retornaValorTotal() - retornaValorPago());
                this._infNFe.pag.vTroco = valorTroco;
            } else {
                valorTroco = 0;
            }

            // A change of zero is stored as null so that no vTroco value is written.
            if (valorTroco == 0) {
                this._infNFe.pag.vTroco = null;
            } else {
                this._infNFe.pag.vTroco = valorTroco;
            }
            // A non-null integration type marks card payments as integrated with the automation
            // and may turn _usaTEF on; nothing here sets _usaTEF back to false.
            if (dadosFormaPagamento.formaPagamento.fpg_tipointegracao != null) {
                if (dadosFormaPagamento.formaPagamento.fpg_usatef != null) {
                    if (dadosFormaPagamento.formaPagamento.fpg_usatef == true) {
                        _usaTEF = true;
                    }
                }
                if (pagamento.tPag == Domain.Enuns.FormaPagamento.CartaoCredito || pagamento.tPag == Domain.Enuns.FormaPagamento.CartaoDebito) {
                    card informacaoCartao = new card();
                    informacaoCartao.tpIntegra = TipoIntegracaoPagamento.TipIntegradoAutomacao;
                    pagamento.card = informacaoCartao;
                }
                this._infNFe.pag.detPag.Add(pagamento);
            } else {
                // Without an integration type, credit and debit payments still get a card group,
                // marked as not integrated.
                if (pagamento.tPag == Domain.Enuns.FormaPagamento.CartaoCredito || pagamento.tPag == Domain.Enuns.FormaPagamento.CartaoDebito) {
                    card informacaoCartao = new card();
                    informacaoCartao.tpIntegra = TipoIntegracaoPagamento.TipNaoIntegrado;
                    pagamento.card = informacaoCartao;
                }
                this._infNFe.pag.detPag.Add(pagamento);
            }
            return true;
        }
        /// <summary>
        /// Removes by position in detPag; ElementAt throws ArgumentOutOfRangeException for an index
        /// outside the list.
        /// </summary>
        public override bool RemoverFormaPagamento(int indicePagamento)
        {
            detPag produtoRemover = this._infNFe.pag.detPag.ElementAt(indicePagamento);
            bool returnValue = this._infNFe.pag.detPag.Remove(produtoRemover);
            // Unlike the add path, change is recomputed from all remaining payments against the
            // full total; with a total of 50 and 60 left paid, valorTroco becomes 10.
            if (retornaValorPago() > retornaValorTotal())
            {
                valorTroco = retornaValorPago() - retornaValorTotal();
            }
            else
            {
                valorTroco = 0;
            }

            if (valorTroco == 0)
            {
                this._infNFe.pag.vTroco = null;
                return returnValue;
            }
            else
            {
                this._infNFe.pag.vTroco = valorTroco;
                return returnValue;
            }
        }
        /// <summary>
        /// Replaces the amount of the payment at that position, then recomputes change over all
        /// payments the same way RemoverFormaPagamento does.
        /// </summary>
        public override bool AlteraValorPagamento(object novoValorPagamento, int indicePagamento)
        {
            detPag pagamento = this._infNFe.pag.detPag.ElementAt(indicePagamento);
            pagamento.vPag = Convert.ToDecimal(novoValorPagamento);
            if (retornaValorPago() > retornaValorTotal())
            {
                valorTroco = retornaValorPago() - retornaValorTotal();
            }
            else
            {
                valorTroco = 0;
            }

            if (valorTroco == 0)
            {
                this._infNFe.pag.vTroco = null;
            }
            else
            {
                this._infNFe.pag.vTroco = valorTroco;
            }
            return true;
        }

        
        /// <summary>
        /// The recipient is always marked as a non-contributor, and no document number or address
        /// is set here.
        /// </summary>
        private MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.dest CriarDestinatario(LocalConfigNFe configNfe, string nomeCliente, Cliente cliente) {
          MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.dest destinatario = new MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.dest(this._versaoServico);

            destinatario.indIEDest = MelbeTro.Domain.Enuns.indIEDest.NaoContribuinte;

            // Ambient code 2 replaces the name with the homologation text, and the client data is
            // then ignored.
            if (configNfe.lcn_ambienteemissao == 2) {
                destinatario.xNome = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            } else {
                // Name order: the typed name first, then the client's pes_nome without accents,
                // and finally "CONSUMIDOR FINAL" when both are empty.
                if (!string.IsNullOrEmpty(nomeCliente)) {
                    destinatario.xNome = nomeCliente.RemoveEspacoInicioFinal();
                } else if (cliente != null) {
                    destinatario.xNome = cliente.pes_nome.RemoveEspacoInicioFinal().RemoverAcentos();
                }

                if (string.IsNullOrEmpty(destinatario.xNome)) {
                    destinatario.xNome = "CONSUMIDOR FINAL";
                }
            }

            return destinatario;
        }



        /// <summary>
        /// Returns null, meaning no address, unless the street and UF are filled and cid_ibge
        /// parses to a positive whole number; that parsed value is used as cMun.
        /// </summary>
        private MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.enderDest CriarEnderecoXml(ClienteDadosXmlDTO cli) {
            if (cli == null || string.IsNullOrEmpty(cli.pee_endereco) || string.IsNullOrEmpty(cli.pee_uf) || !long.TryParse(Convert.ToString(cli.cid_ibge), out long cMunValido) || cMunValido <= 0) {
                return null;
            }
            return new MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.enderDest() {
                xLgr = cli.pee_endereco.RemoverAcentos(),
                nro = string.IsNullOrEmpty(cli.pee_numero) ? "S/N" : cli.pee_numero,
                xBairro = string.IsNullOrEmpty(cli.pee_bairro) ? "CENTRO" : cli.pee_bairro.RemoverAcentos(),
                cMun = cMunValido,
                xMun = cli.pee_cidade.RemoverAcentos(),
                UF = cli.pee_uf,
                xPais = "BRASIL",
                cPais = 1058,
                CEP = cli.pee_cep
            };
        }

        /// <summary>
        /// Unlike CriarEnderecoXml, nothing is checked here: the address must be non-null and
        /// cid_ibge must convert to Int64, or the conversion throws.
        /// </summary>
        private MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.enderDest CriarEndereco(ClienteEndereco cli) {
            return new MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario.enderDest() {
                xLgr = cli.pee_endereco.RemoverAcentos(),
                nro = string.IsNullOrEmpty(cli.pee_numero) ? "S/N" : cli.pee_numero,
                xBairro = string.IsNullOrEmpty(cli.pee_bairro) ? "CENTRO" : cli.pee_bairro.RemoverAcentos(),
                cMun = Convert.ToInt64(cli.cid_ibge),
                xMun = cli.pee_cidade.RemoverAcentos(),
                UF = cli.pee_uf,
                xPais = "BRASIL",
                cPais = 1058,
                CEP = cli.pee_cep
            };
        }

        /// <summary>
        /// Opens its own repository on a new BancoDados for each call and returns null when the
        /// client has no address.
        /// </summary>
        private ClienteEndereco BuscarEnderecoCliente(Cliente cliente) {
            var repClienteEndereco = new RepositorioBase<ClienteEndereco>(new BancoDados());
            ClienteEndereco endereco = null;

            // With pes_id, addresses linked by pes_id are tried first and the client's own Id is
            // the fallback; sorting pee_enderecoprincipal descending puts the highest value, such
            // as true for a boolean, first.
            if (cliente.pes_id.HasValue) {
                endereco = repClienteEndereco.Consultar<ClienteEndereco>(p => p.pes_id == cliente.pes_id, null)
                    .OrderByDescending(p => p.pee_enderecoprincipal).FirstOrDefault();

                if (endereco == null) {
                    endereco = repClienteEndereco.Consultar<ClienteEndereco>(p => p.ClienteId == cliente.Id, null)
                        .OrderByDescending(p => p.pee_enderecoprincipal).FirstOrDefault();
                }
            } else {
                endereco = repClienteEndereco.Consultar<ClienteEndereco>(p => p.ClienteId == cliente.Id, null)
                    .OrderByDescending(p => p.pee_enderecoprincipal).FirstOrDefault();
            }

            return endereco;
        }

        #endregion
    }
}
