/*
 * Turns an NF-e XML string into a NotaFiscalEntradaDTO for one receiving local, ready for review
 * before an inbound invoice is saved. The XML is cleaned and deserialized into nfeProc. The note
 * is rejected if the destination CNPJ does not belong to the local or if its access key was
 * already imported there. Header totals, sender, payments, carrier and items are then copied into
 * the DTO. On the way the sender is looked up as a supplier of the local's company and registered
 * when missing, so the call can write a new supplier. Each item is also matched to system products
 * by EAN, grade EAN or supplier product code. All repositories and helper services share the same
 * _contexto.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Pais = MelbeTro.Domain.Entities.Pais;
using Local = MelbeTro.Domain.Entities.Local;
using Produto = MelbeTro.Domain.Entities.Produto;
using ProdutoGradeDTO = MelbeTro.Domain.DTO.ProdutoGradeDTO;

namespace MelbeTro.Application
{
    public partial class NotaFiscalEntradaAppService : INotaFiscalEntradaAppService
    {
        /// <summary>
        /// Builds the import DTO from raw XML text (notaFiscal) for the local whose id is
        /// codigoLocal. It throws ArgumentException for unreadable XML or a CNPJ mismatch, and
        /// Exception for an already imported key. Apart from an automatic supplier registration,
        /// nothing is persisted; the caller receives the DTO.
        /// </summary>
        private NotaFiscalEntradaDTO RetornaDadosNotaEntrada(string notaFiscal, long codigoLocal)
        {
            // Every exception raised below, including the validation ones, passes through the
            // outer catch and is rethrown to the caller.
            try
            {
                FornecedorAppService _fornecedorService = new FornecedorAppService(_contexto);
                Domain.Entities.NFe.nfeProc nfe = null;

                // The text goes through TextoHelper.removerCaractereBoomXML before parsing. This
                // cleaned text, not the original argument, is what later gets stored in
                // notaEntrada.xml.
                notaFiscal = TextoHelper.removerCaractereBoomXML(notaFiscal);

                try
                {
                    // Any deserialization exception is replaced by an ArgumentException with a
                    // fixed message, so the parser's own detail does not reach the caller.
                    nfe = FuncoesXml.XmlStringParaClasse<Domain.Entities.NFe.nfeProc>(notaFiscal);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("XML Inválido!");
                }

                // A parse that returns null without throwing is reported the same way as a parse
                // error.
                if (nfe == null)
                    throw new ArgumentException("XML Inválido!");


                LocalRepository _localRep = new LocalRepository(_contexto);

                // The local must match both the given id and the CNPJ in the note's dest group. A
                // valid id whose CNPJ differs yields null and the note is rejected.
                Local local = _localRep.Buscar(l => l.loc_id == codigoLocal && (l.loc_cnpj.Numero == nfe.NFe.infNFe.dest.CNPJ));

                if (local == null)
                {
                    throw new ArgumentException("CNPJ não é o mesmo do Local!");
                }

                // The key keeps only the digits of infNFe.Id, so an Id such as "NFe123" gives
                // "123". This digit-only form is used for both the duplicate check and
                // ntf_chavenfe.
                string chavenfe = TextoHelper.RetornaNumeros(nfe.NFe.infNFe.Id);

                NfeAppService _nfeService = new NfeAppService(_contexto);

                NotaFiscalRepository _nfRep = new NotaFiscalRepository(_contexto);

                // The duplicate test is scoped by local and key. The same note can therefore be
                // imported once per local, but not twice for one local.
                if (_nfRep.Buscar(nf => nf.loc_id == codigoLocal && nf.ntf_chavenfe == chavenfe) != null)
                {
                    throw new Exception("Nota Fiscal já Importada!");
                }

                NotaFiscalEntradaDTO notaEntrada = new NotaFiscalEntradaDTO();
                notaEntrada.ntf_chavenfe = chavenfe;
                notaEntrada.ntf_numero = nfe.NFe.infNFe.ide.nNF;
                // mdf_id holds the numeric value of the mod enum written as text, not the enum
                // name.
                notaEntrada.mdf_id = Convert.ToString((int)nfe.NFe.infNFe.ide.mod);
                notaEntrada.ser_numero = nfe.NFe.infNFe.ide.serie;
                notaEntrada.ntf_dataemissao = Convert.ToDateTime(nfe.NFe.infNFe.ide.dhEmi);
                notaEntrada.ntf_finalidade = (int)nfe.NFe.infNFe.ide.finNFe;
                // modFrete is read through .Value, so the transp group and its modFrete must be
                // present. A null value throws InvalidOperationException.
                notaEntrada.ntf_modalidadefrete = (int)(nfe.NFe.infNFe.transp.modFrete).Value;
                // All monetary totals come from the ICMSTot group of total, copied as they appear
                // in the XML.
                notaEntrada.vBaseCalculoIcms = nfe.NFe.infNFe.total.ICMSTot.vBC;
                notaEntrada.vValorIcms = nfe.NFe.infNFe.total.ICMSTot.vICMS;
                notaEntrada.vBaseCalculoIcmsSt = nfe.NFe.infNFe.total.ICMSTot.vBCST;
                notaEntrada.vValorIcmsSt = nfe.NFe.infNFe.total.ICMSTot.vST;
                notaEntrada.vValorIpi = nfe.NFe.infNFe.total.ICMSTot.vIPI;
                notaEntrada.vValorPis = nfe.NFe.infNFe.total.ICMSTot.vPIS;
                notaEntrada.vValorCofins = nfe.NFe.infNFe.total.ICMSTot.vCOFINS;
                notaEntrada.vValorSeguro = nfe.NFe.infNFe.total.ICMSTot.vSeg;
                notaEntrada.vValorFrete = nfe.NFe.infNFe.total.ICMSTot.vFrete;
                notaEntrada.vOutrasDespesas = nfe.NFe.infNFe.total.ICMSTot.vOutro;
                notaEntrada.vValorTotalProdutos = nfe.NFe.infNFe.total.ICMSTot.vProd;
                notaEntrada.vValorTotalNfe = nfe.NFe.infNFe.total.ICMSTot.vNF;
                notaEntrada.xml = notaFiscal;


                NotaFiscalEntradaDTO.RemetenteDTO dadosRemetente = new NotaFiscalEntradaDTO.RemetenteDTO();

                // CNPJ wins whenever it is not null. CPF is used only when CNPJ is absent, so an
                // empty CNPJ string would still be chosen.
                if (nfe.NFe.infNFe.emit.CNPJ != null)
                {
                    dadosRemetente.cnpjcpf = nfe.NFe.infNFe.emit.CNPJ;
                }
                else
                {
                    dadosRemetente.cnpjcpf = nfe.NFe.infNFe.emit.CPF;
                }

                dadosRemetente.for_regimetributariofiscal = (int)nfe.NFe.infNFe.emit.CRT;
                dadosRemetente.pej_inscricaoestadual = nfe.NFe.infNFe.emit.IE;
                dadosRemetente.pes_nome = nfe.NFe.infNFe.emit.xNome;
                dadosRemetente.pej_nomefantasia = nfe.NFe.infNFe.emit.xFant;
                dadosRemetente.cep_cep = nfe.NFe.infNFe.emit.enderEmit.CEP;
                dadosRemetente.log_logradouro = nfe.NFe.infNFe.emit.enderEmit.xLgr;
                dadosRemetente.bai_bairro = nfe.NFe.infNFe.emit.enderEmit.xBairro;
                dadosRemetente.pee_numero = nfe.NFe.infNFe.emit.enderEmit.nro;
                dadosRemetente.pee_complemento = nfe.NFe.infNFe.emit.enderEmit.xCpl;
                dadosRemetente.cid_descricao = nfe.NFe.infNFe.emit.enderEmit.xMun;
                dadosRemetente.est_sigla = nfe.NFe.infNFe.emit.enderEmit.UF;
                // The phone becomes text so that supplier registration below can test it with
                // string.IsNullOrEmpty.
                dadosRemetente.psc_numero = Convert.ToString(nfe.NFe.infNFe.emit.enderEmit.fone);

                // The country name is resolved in three steps. First xPais, then a lookup by the
                // numeric cPais code, and finally, when there is no code, the country of the state
                // given by UF.
                if (nfe.NFe.infNFe.emit.enderEmit.xPais != null)
                {

                    dadosRemetente.pse_nome = nfe.NFe.infNFe.emit.enderEmit.xPais;

                }
                else
                {
                    PaisRepository _paisRep = new PaisRepository(_contexto);

                    string _codPais = Convert.ToString(nfe.NFe.infNFe.emit.enderEmit.cPais);
                    Pais _paisBusca;

                    // With no country code, the state is found by its sigla, and its pse_id
                    // selects the country.
                    if (string.IsNullOrEmpty(_codPais))
                    {
                        EstadoRepository _estadoRep = new EstadoRepository(_contexto);

                        string sigla = Convert.ToString(nfe.NFe.infNFe.emit.enderEmit.UF);

                        Estado _estado = _estadoRep.Buscar(e => e.est_sigla.Equals(sigla));
                        int idPais = _estado.pse_id;
                        _paisBusca = _paisRep.Buscar(p => p.pse_id == idPais);
                    }
                    else
                    {
                        // With a country code, the country is matched on pse_codigobacen against
                        // the code text.
                        _paisBusca = _paisRep.Buscar(p => p.pse_codigobacen.Equals(_codPais));
                    }

                    // If no country is found, pse_nome is left unset and the method continues.
                    if (_paisBusca != null)
                    {
                        dadosRemetente.pse_nome = _paisBusca.pse_nome;
                    }
                }

                notaEntrada.dadosRemetente = dadosRemetente;

                // Suppliers are looked up per company, using the local's emp_id and the sender's
                // CNPJ or CPF. The resulting _fornecedor is reused later for supplier-code product
                // matching.
                Domain.Entities.Fornecedor _fornecedor = _fornecedorService.consultaFornecedorCadastrado(local.emp_id, dadosRemetente.cnpjcpf);

                // Unknown senders are registered on the fly from the sender data just collected.
                // This is the only write this method performs.
                if (_fornecedor == null)
                {
                    Domain.DTO.API.Fornecedor fornecedor = new Domain.DTO.API.Fornecedor();
                    fornecedor.pes_nome = dadosRemetente.pes_nome;
                    fornecedor.for_datainclusao = DateTime.Now;
                    fornecedor.pef_produtorrural = false;
                    fornecedor.pej_baixadoreceita = false;
                    fornecedor.pej_inscricaoestadual = dadosRemetente.pej_inscricaoestadual;
                    fornecedor.pej_inscuf = dadosRemetente.est_sigla;
                    fornecedor.pej_nomefantasia = dadosRemetente.pej_nomefantasia;
                    Domain.DTO.API.RegimeTributario _regTributario = new Domain.DTO.API.RegimeTributario();
                    // The regime key is the integer value of the sender's CRT enum, copied
                    // unchanged.
                    _regTributario.key = dadosRemetente.for_regimetributariofiscal;
                    fornecedor.regimeTributario = _regTributario;

                    // The kind of person is chosen by document length. Eleven characters sets
                    // pes_fisicajuridica 1 with pef_cpf, and fourteen sets 2 with pej_cnpj.
                    if (dadosRemetente.cnpjcpf.Length == 11)
                    {
                        fornecedor.pes_fisicajuridica = 1;
                        fornecedor.pef_cpf = dadosRemetente.cnpjcpf;
                    }
                    else if (dadosRemetente.cnpjcpf.Length == 14)
                    {
                        fornecedor.pes_fisicajuridica = 2;
                        fornecedor.pej_cnpj = dadosRemetente.cnpjcpf;
                    }
                    else
                    {
                        // Any other length, including an empty string, gets pes_fisicajuridica 3
                        // and neither document field.
                        fornecedor.pes_fisicajuridica = 3;
                    }

                    // Exactly one address is sent, flagged as the main one. Its postal code is
                    // copied into both cep_cep and cep.
                    Domain.DTO.API.PessoaEndereco pessoaEndereco = new Domain.DTO.API.PessoaEndereco();
                    Domain.DTO.API.TipoEndereco tipoEndereco = new Domain.DTO.API.TipoEndereco();
                    List<Domain.DTO.API.PessoaEndereco> listaEnderecos = new List<Domain.DTO.API.PessoaEndereco>();

                    pessoaEndereco.cep_cep = dadosRemetente.cep_cep;
                    pessoaEndereco.cep = dadosRemetente.cep_cep;
                    pessoaEndereco.pee_enderecoprincipal = true;
                    pessoaEndereco.cid_descricao = dadosRemetente.cid_descricao;
                    pessoaEndereco.pee_numero = dadosRemetente.pee_numero;
                    // The address type id is fixed at 1 for every registered supplier.
                    tipoEndereco.tpe_id = 01;
                    pessoaEndereco.tipoEndereco = tipoEndereco;
                    pessoaEndereco.uf = dadosRemetente.est_sigla;
                    pessoaEndereco.bairro = dadosRemetente.bai_bairro;
                    pessoaEndereco.logradouro = dadosRemetente.log_logradouro;
                    listaEnderecos.Add(pessoaEndereco);
                    fornecedor.listaEnderecos = listaEnderecos;

                    Domain.DTO.API.PessoaTelefone pTelefone = new Domain.DTO.API.PessoaTelefone();
                    List<Domain.DTO.API.PessoaTelefone> listaTelefone = new List<Domain.DTO.API.PessoaTelefone>();
                    Domain.DTO.API.TipoTelefone tipoTelefone = new Domain.DTO.API.TipoTelefone();

                    // A phone entry is added only when the sender's phone text is non-empty.
                    // Otherwise listaTelefones is never assigned.
                    if (!string.IsNullOrEmpty(dadosRemetente.psc_numero))
                    {
                        pTelefone.psc_numero = dadosRemetente.psc_numero;
                        pTelefone.psc_principal = true;
                        tipoTelefone.tpt_id = 1;
                        pTelefone.tpt = tipoTelefone;
                        listaTelefone.Add(pTelefone);
                        fornecedor.listaTelefones = listaTelefone;
                    }

                    // The supplier returned by Incluir replaces the null lookup result, and its
                    // for_id becomes the note's supplier.
                    _fornecedor = _fornecedorService.Incluir(local.emp_id, fornecedor);
                }

                notaEntrada.for_id = _fornecedor.for_id;


                // Payment data is built only when both pag and pag.detPag exist. Otherwise
                // dadosFaturamento stays unassigned.
                if (nfe.NFe.infNFe.pag != null && nfe.NFe.infNFe.pag.detPag != null)
                {

                    List<NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO> listaPagamentoDTO = new List<NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO>();

                    foreach (detPag dpag in nfe.NFe.infNFe.pag.detPag)
                    {

                        NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO _fatNotaEntradaDTO = new NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO();

                        // The four listed payment forms are merged into one entry. For example,
                        // two BoletoBancario parts of 100 and 50 produce a single entry of 150,
                        // which keeps the indPag and tPag of the first part seen.
                        if (dpag.tPag == Domain.Enuns.FormaPagamento.BoletoBancario || dpag.tPag == Domain.Enuns.FormaPagamento.CreditoLoja
                            || dpag.tPag == Domain.Enuns.FormaPagamento.DuplicataMercantil || dpag.tPag == Domain.Enuns.FormaPagamento.Outros)
                        {
                            // Find returns the first existing entry whose fpg_tipopagamento is 15,
                            // 5, 14 or 99. That entry is the one whose value grows.
                            _fatNotaEntradaDTO = listaPagamentoDTO.Find(f => f.fpg_tipopagamento == 15 ||
                                f.fpg_tipopagamento == 5 || f.fpg_tipopagamento == 14 || f.fpg_tipopagamento == 99);

                            if (_fatNotaEntradaDTO == null)
                            {

                                NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO fpe = new NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO();
                                fpe.fpg_tipoavistaaprazo = (int)dpag.indPag;
                                fpe.fpg_tipopagamento = (int)dpag.tPag;
                                fpe.nfp_valor = dpag.vPag;
                                // The invoice number is copied only onto the merged entry when it
                                // is first created, and only if cobr.fat exists.
                                if (nfe.NFe.infNFe.cobr != null && nfe.NFe.infNFe.cobr.fat != null)
                                {
                                    fpe.numeroFatura = nfe.NFe.infNFe.cobr.fat.nFat;
                                }
                                listaPagamentoDTO.Add(fpe);
                            }
                            else
                            {
                                _fatNotaEntradaDTO.nfp_valor += dpag.vPag;
                            }
                        }
                        else if(dpag.tPag == Domain.Enuns.FormaPagamento.SemPagamento && listaPagamentoDTO.Count() == 0)
                        {
                            NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO fpe = new NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO();
                            fpe.fpg_tipopagamento = (int)dpag.tPag;
                            fpe.nfp_valor = dpag.vPag;
                            listaPagamentoDTO.Add(fpe);
                        }
                    }

                    notaEntrada.dadosFaturamento = listaPagamentoDTO;

                    // Installments from cobr.dup are attached to the merged entry, and only when
                    // cobr.fat is present. If no merged entry exists, the duplicates are not used.
                    if (nfe.NFe.infNFe.cobr != null && nfe.NFe.infNFe.cobr.fat != null)
                    {
                        NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO fpe = new NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO();
                        fpe = listaPagamentoDTO.Find(f => f.fpg_tipopagamento == 15 ||
                                f.fpg_tipopagamento == 5 || f.fpg_tipopagamento == 14 || f.fpg_tipopagamento == 99);

                        if (fpe != null)
                        {
                            List<Domain.DTO.API.Parcelas> listaParcelas = new List<Domain.DTO.API.Parcelas>();

                            foreach (dup dp in nfe.NFe.infNFe.cobr.dup)
                            {
                                Domain.DTO.API.Parcelas parcela = new Domain.DTO.API.Parcelas();
                                // nDup must be numeric text for Convert.ToInt32. For example,
                                // "001" becomes installment 1.
                                parcela.prc_numeroparcela = Convert.ToInt32(dp.nDup);
                                parcela.prc_datavencimento = Convert.ToDateTime(dp.dVenc);
                                parcela.prc_valor = dp.vDup;
                                listaParcelas.Add(parcela);
                            }

                            fpe.parcelas = listaParcelas;
                        }
                    }

                    // Fallback when no part was kept: one entry with fpg_tipopagamento 1 and
                    // fpg_tipoavistaaprazo 0 carries the sum of every vPag. For example, two parts
                    // of 30 and 20 in unhandled forms give one entry of 50.
                    if (notaEntrada.dadosFaturamento.Count() == 0)
                    {
                        NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO fpe = new NotaFiscalEntradaDTO.FaturamentoNotaEntradaDTO();
                        fpe.fpg_tipoavistaaprazo = 0;
                        fpe.fpg_tipopagamento = 1;
                        fpe.nfp_valor = nfe.NFe.infNFe.pag.detPag.Sum(f => f.vPag);
                        listaPagamentoDTO.Add(fpe);
                        notaEntrada.dadosFaturamento = listaPagamentoDTO;
                    }
                }

                // Carrier data is optional. dadosTransportador stays unassigned when the note has
                // no transporta group.
                if (nfe.NFe.infNFe.transp.transporta != null)
                {
                    NotaFiscalEntradaDTO.TransportadorNotaEntradaDTO dadosTransportador = new NotaFiscalEntradaDTO.TransportadorNotaEntradaDTO();

                    // As with the sender, CNPJ is taken when not null, otherwise CPF.
                    if (nfe.NFe.infNFe.transp.transporta.CNPJ != null)
                    {
                        dadosTransportador.cnpjcpf = nfe.NFe.infNFe.transp.transporta.CNPJ;
                    }
                    else
                    {
                        dadosTransportador.cnpjcpf = nfe.NFe.infNFe.transp.transporta.CPF;
                    }

                    dadosTransportador.pej_inscricaoestadual = nfe.NFe.infNFe.transp.transporta.IE;
                    dadosTransportador.pes_nome = nfe.NFe.infNFe.transp.transporta.xNome;
                    // The carrier's whole address text (xEnder) goes into the street field, with
                    // city and state kept separately.
                    dadosTransportador.log_logradouro = nfe.NFe.infNFe.transp.transporta.xEnder;
                    dadosTransportador.cid_descricao = nfe.NFe.infNFe.transp.transporta.xMun;
                    dadosTransportador.est_sigla = nfe.NFe.infNFe.transp.transporta.UF;
                    notaEntrada.dadosTransportador = dadosTransportador;
                }


                // One correlation service is created and reused for every item.
                CorrelacaoCFOPAppService _correlacaoCFOP = new CorrelacaoCFOPAppService(_contexto);

                // Items are read only for notes whose purpose is not goods return and whose vNF is
                // non-zero. Otherwise dadosItens stays unassigned.
                if (notaEntrada.ntf_finalidade != (int)FinalidadeNfe.DevolucaoMercadoria && nfe.NFe.infNFe.total.ICMSTot.vNF != 0)
                {

                    List<NotaFiscalEntradaDTO.ItensNotaEntradaDTO> listaItensNotaEntradaDTO = new List<NotaFiscalEntradaDTO.ItensNotaEntradaDTO>();

                    // Each det entry yields one item DTO, carrying the invoice's product data plus
                    // the matching system products.
                    foreach (var item in nfe.NFe.infNFe.det)
                    {

                        NotaFiscalEntradaDTO.ItensNotaEntradaDTO itensNotaEntradaDTO = new NotaFiscalEntradaDTO.ItensNotaEntradaDTO();

                        itensNotaEntradaDTO.nItem = item.nItem;
                        itensNotaEntradaDTO.cProd = item.prod.cProd;
                        itensNotaEntradaDTO.xProd = item.prod.xProd;
                        itensNotaEntradaDTO.xEan = item.prod.cEAN;
                        itensNotaEntradaDTO.xNcm = item.prod.NCM;
                        itensNotaEntradaDTO.xCFOP = item.prod.CFOP;
                        itensNotaEntradaDTO.xCest = item.prod.CEST;
                        itensNotaEntradaDTO.xFci = item.prod.nFCI;
                        itensNotaEntradaDTO.xCnpjFabricante = item.prod.CNPJFab;
                        itensNotaEntradaDTO.xQuantidade = item.prod.qCom;
                        itensNotaEntradaDTO.xValorUnitarioProduto = item.prod.vUnCom;
                        itensNotaEntradaDTO.xValorTotalProduto = item.prod.vProd;
                        itensNotaEntradaDTO.xUnidadeMedida = item.prod.uCom;
                        itensNotaEntradaDTO.xNcm = item.prod.NCM;
                        itensNotaEntradaDTO.xCFOP = item.prod.CFOP;
                        // The internal CFOP comes from the correlation service, using the note
                        // type (tpNF), the Entrada correlation kind, the supplier's CFOP text and
                        // the local id.
                        itensNotaEntradaDTO.nfi_cfop = _correlacaoCFOP.CorrelacaoCFOP((int)(nfe.NFe.infNFe.ide.tpNF),
                            (int)TipoNotaCorrelacaoCFOP.Entrada, Convert.ToString(itensNotaEntradaDTO.xCFOP), local.loc_id);

                        // The ICMS group is identified by exact runtime type, compared with
                        // GetType(). A type not listed in this chain leaves xCstCsosn and xOrigem
                        // at their default values.
                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS00))
                        {

                            ICMS00 _ic00 = (ICMS00)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_ic00.CST;
                            itensNotaEntradaDTO.xOrigem = (int)_ic00.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS10))
                        {

                            ICMS10 _ic10 = (ICMS10)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_ic10.CST;
                            itensNotaEntradaDTO.xOrigem = (int)_ic10.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS20))
                        {

                            ICMS20 _ic20 = (ICMS20)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_ic20.CST;
                            itensNotaEntradaDTO.xOrigem = (int)_ic20.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS30))
                        {

                            ICMS30 _ic30 = (ICMS30)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_ic30.CST;
                            itensNotaEntradaDTO.xOrigem = (int)_ic30.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS40))
                        {

                            ICMS40 _ic40 = (ICMS40)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_ic40.CST;
                            itensNotaEntradaDTO.xOrigem = (int)_ic40.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS51))
                        {

                            ICMS51 _ic51 = (ICMS51)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_ic51.CST;
                            itensNotaEntradaDTO.xOrigem = (int)_ic51.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS60))
                        {

                            ICMS60 _ic60 = (ICMS60)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_ic60.CST;
                            itensNotaEntradaDTO.xOrigem = (int)_ic60.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSST))
                        {

                            ICMSST _icmsST = (ICMSST)item.imposto.ICMS.TipoICMS;

                            // For the ICMSST group, CST and origin are copied only when CST is
                            // Cst60. Any other CST leaves both fields at their defaults.
                            if (_icmsST.CST == Csticms.Cst60)
                            {
                                itensNotaEntradaDTO.xCstCsosn = (int)_icmsST.CST;
                                itensNotaEntradaDTO.xOrigem = (int)_icmsST.orig;
                            }

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                        {

                            ICMS70 _icms70 = (ICMS70)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_icms70.CST;
                            itensNotaEntradaDTO.xOrigem = (int)_icms70.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS90))
                        {

                            ICMS90 _icmsCST90 = (ICMS90)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_icmsCST90.CST;
                            itensNotaEntradaDTO.xOrigem = (int)_icmsCST90.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN101))
                        {

                            // The Simples Nacional groups store their CSOSN in the same xCstCsosn
                            // field used for CST.
                            ICMSSN101 _icmsCSOSN101 = (ICMSSN101)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_icmsCSOSN101.CSOSN;
                            itensNotaEntradaDTO.xOrigem = (int)_icmsCSOSN101.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN102))
                        {

                            ICMSSN102 _icmsCSOSN102 = (ICMSSN102)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_icmsCSOSN102.CSOSN;
                            itensNotaEntradaDTO.xOrigem = (int)_icmsCSOSN102.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN201))
                        {

                            ICMSSN201 _icmsCSOSN201 = (ICMSSN201)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_icmsCSOSN201.CSOSN;
                            itensNotaEntradaDTO.xOrigem = (int)_icmsCSOSN201.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN202))
                        {

                            ICMSSN202 _icmsCSOSN202 = (ICMSSN202)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_icmsCSOSN202.CSOSN;
                            itensNotaEntradaDTO.xOrigem = (int)_icmsCSOSN202.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN500))
                        {

                            ICMSSN500 _icmsCSOSN500 = (ICMSSN500)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_icmsCSOSN500.CSOSN;
                            itensNotaEntradaDTO.xOrigem = (int)_icmsCSOSN500.orig;

                        }
                        else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN900))
                        {

                            ICMSSN900 _icmsCSOSN900 = (ICMSSN900)item.imposto.ICMS.TipoICMS;
                            itensNotaEntradaDTO.xCstCsosn = (int)_icmsCSOSN900.CSOSN;
                            itensNotaEntradaDTO.xOrigem = (int)_icmsCSOSN900.orig;
                        }

                        // Product matching starts with an empty list per item. An item with no
                        // match still ends up with an empty dadosItensSistema.
                        List<NotaFiscalEntradaDTO.ItensSistemaDTO> _listaItensSistemaDTO = new List<NotaFiscalEntradaDTO.ItensSistemaDTO>();
                        ProdutoRepository _produtoRep = new ProdutoRepository(_contexto);
                        RepositoryBase<ProdutoGradeDTO> _produtoGradeDTO = new RepositoryBase<ProdutoGradeDTO>(_contexto);
                        // The EAN path is taken when cEAN contains at least one digit. A value
                        // with no digits, such as "SEM GTIN", goes to the supplier-code path
                        // instead.
                        if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(item.prod.cEAN)))
                        {
                            // First try is a product of the local's company whose pro_ean equals
                            // cEAN exactly as written in the XML.
                            var produto = _produtoRep.Consultar(p => p.emp_id == local.emp_id && p.pro_ean.Equals(item.prod.cEAN)).DefaultIfEmpty(null).FirstOrDefault();

                            if(produto == null)
                            {
                                ProdutoGradeRepository _produtoGradeRep = new ProdutoGradeRepository(_contexto);

                                var listparam = new List<object>();
                                listparam.Add(local.emp_id);
                                listparam.Add(item.prod.cEAN);

                                // Second try is a product grade of the same company with that EAN.
                                // It uses a raw SQL query with positional parameters {0} and {1},
                                // filled from listparam in order.
                                string sql = "SELECT produtoGrade.* from  produtograde inner join produto on(produto.pro_id = produtograde.pro_id) where produto.emp_id ={0} and produtograde.prg_ean ={1}";
                                ProdutoGrade produtoGrade = _produtoGradeRep.ComandoSql(sql, listparam).DefaultIfEmpty(null).FirstOrDefault();
                                if (produtoGrade == null)
                                {
                                    if (_fornecedor != null)
                                    {

                                        FornecedorProdutoRepository _fornecedorProdutoRep = new FornecedorProdutoRepository(_contexto);

                                        // Third try is the supplier's own product code (cProd)
                                        // linked to this supplier. A code can be linked to several
                                        // system products or grades.
                                        List<FornecedorProduto> _listafornecedorProduto = _fornecedorProdutoRep.Consultar(pf => pf.fpr_codigo == item.prod.cProd
                                        && pf.for_id == _fornecedor.for_id).ToList();

                                        if (_listafornecedorProduto.Count() > 0)
                                        {

                                            // The quantity is split evenly in whole units. For
                                            // example, qCom 10 across 3 links gives 3 each, and
                                            // the last link takes the remainder, giving 3, 3 and
                                            // 4.
                                            int qtdesaida = (int)(item.prod.qCom / _listafornecedorProduto.Count());
                                            // Both numbers are truncated to int, so a fractional
                                            // part is dropped. For example, qCom 10.5 across 3
                                            // links totals 10.
                                            int qtdeTotal = (int)item.prod.qCom;
                                            int i = 0;

                                            foreach (FornecedorProduto fornecedorProduto in _listafornecedorProduto)
                                            {
                                                NotaFiscalEntradaDTO.ItensSistemaDTO itemSistemaDTO = new NotaFiscalEntradaDTO.ItensSistemaDTO();

                                                string descricaoGrade = "";
                                                if (fornecedorProduto.prg_id != null)
                                                {
                                                    // The grade label joins the grade's modality
                                                    // descriptions in ascending order, separated by ",
                                                    // ". The coalesce returns an empty string when there
                                                    // are none.
                                                    string comandoSqlProduto = @"select coalesce((select STRING_AGG(modalidadeGrade.mgp_descricao, ', ' order by modalidadeGrade.mgp_descricao asc)),'') as descricaoGrade
                                                    from ModalidadeGrade
                                                    inner join produto_modalidadegrade on (ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)
                                                    where produto_modalidadegrade.prg_id = {0}";

                                                    // First() expects the query to yield a row; the
                                                    // aggregate query returns one even when no modality
                                                    // matches.
                                                    descricaoGrade = _produtoGradeDTO.ComandoSql(comandoSqlProduto, new List<object> { fornecedorProduto.prg_id.Value }).First().descricaoGrade;
                                                }
                                                Produto _produto = _produtoRep.BuscarPorId(fornecedorProduto.pro_id);
                                                itemSistemaDTO.pro_id = _produto.pro_id;
                                                itemSistemaDTO.pro_codigo = _produto.pro_codigo;
                                                itemSistemaDTO.prg_id = fornecedorProduto.prg_id;
                                                itemSistemaDTO.pro_descricao = _produto.pro_descricao;
                                                itemSistemaDTO.descricaoGrade = descricaoGrade;
                                                itemSistemaDTO.nfi_qtde = qtdesaida;

                                                qtdeTotal -= qtdesaida;

                                                // Only the last link receives what integer division
                                                // left over. This keeps the parts summing to the
                                                // truncated total.
                                                if (i + 1 == _listafornecedorProduto.Count())
                                                {
                                                    itemSistemaDTO.nfi_qtde += qtdeTotal;
                                                }
                                                i++;

                                                _listaItensSistemaDTO.Add(itemSistemaDTO);
                                            }

                                        }

                                    }
                                }
                                else
                                {
                                    // A grade match gives exactly one system item, with the grade
                                    // id, its modality label and the full qCom untouched.
                                    Produto _produto = _produtoRep.BuscarPorId(produtoGrade.pro_id);

                                    string comandoSqlProduto = @"select coalesce((select STRING_AGG(modalidadeGrade.mgp_descricao, ', ' order by modalidadeGrade.mgp_descricao asc)),'') as descricaoGrade
                                        from ModalidadeGrade
                                        inner join produto_modalidadegrade on (ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)
                                        where produto_modalidadegrade.prg_id = {0}";

                                    ProdutoGradeDTO produtoGradeDTO = _produtoGradeDTO.ComandoSql(comandoSqlProduto, new List<object> { produtoGrade.prg_id }).First();

                                    NotaFiscalEntradaDTO.ItensSistemaDTO itemSistemaDTO = new NotaFiscalEntradaDTO.ItensSistemaDTO();
                                    itemSistemaDTO.pro_id = produtoGrade.pro_id;
                                    itemSistemaDTO.prg_id = produtoGrade.prg_id;
                                    itemSistemaDTO.pro_codigo = _produto.pro_codigo;
                                    itemSistemaDTO.pro_descricao = _produto.pro_descricao;
                                    itemSistemaDTO.descricaoGrade = produtoGradeDTO.descricaoGrade;
                                    itemSistemaDTO.nfi_qtde = item.prod.qCom;
                                    _listaItensSistemaDTO.Add(itemSistemaDTO);
                                }
                            }
                            else
                            {
                                // A direct product match gives one system item with the full qCom,
                                // no grade id and no grade label.
                                NotaFiscalEntradaDTO.ItensSistemaDTO itemSistemaDTO = new NotaFiscalEntradaDTO.ItensSistemaDTO();
                                itemSistemaDTO.pro_id = produto.pro_id;
                                itemSistemaDTO.pro_descricao = produto.pro_descricao;
                                itemSistemaDTO.pro_codigo = produto.pro_codigo;
                                itemSistemaDTO.nfi_qtde = item.prod.qCom;
                                _listaItensSistemaDTO.Add(itemSistemaDTO);
                            }
                        }
                        else if (_fornecedor != null)
                        {

                            FornecedorProdutoRepository _fornecedorProdutoRep = new FornecedorProdutoRepository(_contexto);

                            List<FornecedorProduto> _listafornecedorProduto = _fornecedorProdutoRep.Consultar(pf => pf.fpr_codigo == item.prod.cProd
                                        && pf.for_id == _fornecedor.for_id).ToList();
                            if (_listafornecedorProduto.Count() > 0)
                            {

                                int qtdesaida = (int)(item.prod.qCom / _listafornecedorProduto.Count());
                                int qtdeTotal = (int)item.prod.qCom;
                                int i = 0;

                                foreach (FornecedorProduto fornecedorProduto in _listafornecedorProduto)
                                {
                                    NotaFiscalEntradaDTO.ItensSistemaDTO itemSistemaDTO = new NotaFiscalEntradaDTO.ItensSistemaDTO();

                                    Produto _produto = _produtoRep.BuscarPorId(fornecedorProduto.pro_id);
                                    itemSistemaDTO.pro_id = _produto.pro_id;
                                    itemSistemaDTO.prg_id = fornecedorProduto.prg_id;
                                    itemSistemaDTO.pro_descricao = _produto.pro_descricao;
                                    itemSistemaDTO.pro_codigo = _produto.pro_codigo;

                                    // The grade label is filled only for links that point to a
                                    // grade. Links to a plain product leave descricaoGrade unset.
                                    if (fornecedorProduto.prg_id != null)
                                    {
                                        string comandoSqlProduto = @"select coalesce((select STRING_AGG(modalidadeGrade.mgp_descricao, ', ' order by modalidadeGrade.mgp_descricao asc)),'') as descricaoGrade
                                                from ModalidadeGrade
                                                inner join produto_modalidadegrade on (ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)
                                                where produto_modalidadegrade.prg_id = {0}";

                                        ProdutoGradeDTO produtoGradeDTO = _produtoGradeDTO.ComandoSql(comandoSqlProduto, new List<object> { fornecedorProduto.prg_id.Value }).First();
                                        itemSistemaDTO.descricaoGrade = produtoGradeDTO.descricaoGrade;
                                    }

                                    // The same whole-unit split applies here. For example, qCom 7
                                    // across 2 links gives 3 and 4.
                                    itemSistemaDTO.nfi_qtde = qtdesaida;

                                    qtdeTotal -= qtdesaida;

                                    if (i + 1 == _listafornecedorProduto.Count())
                                    {
                                        itemSistemaDTO.nfi_qtde += qtdeTotal;
                                    }
                                    i++;

                                    _listaItensSistemaDTO.Add(itemSistemaDTO);
                                }

                            }

                        }
                        // The matches are attached even when the list is empty, so callers can
                        // tell unmatched items apart.
                        itensNotaEntradaDTO.dadosItensSistema = _listaItensSistemaDTO;
                        listaItensNotaEntradaDTO.Add(itensNotaEntradaDTO);
                    }
                    notaEntrada.dadosItens = listaItensNotaEntradaDTO;
                }
                return notaEntrada;
            }
            catch (Exception ex)
            {
                // The caught exception is rethrown unchanged to the caller.
                throw ex;
            }
        }
    }
}
