/*
 * Builds a NotaFiscalDTO for an incoming NF-e from its XML text, ready for entry into stock and
 * accounts. The XML is parsed into nfeProc and then checked in this order: the recipient CNPJ must
 * match the given Local, the event query must not report a cancelled or denied note, and the
 * access key must not already be stored for that Local. Only after all of these pass are the
 * header, items, item taxes, billing, payment forms, volumes and totals copied into the DTO. Each
 * item also gets a list of suggested company products, found by EAN through raw SQL, else by NCM,
 * else by description. Every repository works on its own new MelbeTroContext, so the lookups share
 * no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca;
using MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Enuns;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public partial class NotaFiscalEntradaAppService : INotaFiscalEntradaAppService
    {
        /// <summary>
        /// Turns the XML text in notaFiscal into a DTO tied to codigoLocal. Invalid XML, a CNPJ
        /// that does not match the Local, and a cancelled or denied note all throw
        /// ArgumentException. A note already imported throws a plain Exception instead. The method
        /// returns the filled DTO to its caller.
        /// </summary>
        private NotaFiscalDTO RetornaNfe(string notaFiscal, long codigoLocal)
        {
            // Declared outside the try block so that the parsed object is still in scope for the
            // null check and all the mapping that follows.
            nfeProc nfe = null;
            try
            {
                // Any exception raised while deserializing is swallowed and replaced by a single
                // ArgumentException, so the caller never sees the parser's own message or inner
                // exception.
                nfe = FuncoesXml.XmlStringParaClasse<nfeProc>(notaFiscal);
            }
            catch (Exception)
            {
                throw new ArgumentException("XML Inválido!");
            }

            // A parse that returns null without throwing is treated exactly like malformed XML.
            if (nfe == null)
            {
                throw new ArgumentException("XML Inválido!");
            }

            var localRepository = new LocalRepository(new MelbeTroContext());

            // The Local is accepted only if both its id and its stored CNPJ number match the
            // recipient CNPJ in the XML. A note addressed to another company of the system, or one
            // whose recipient is identified only by CPF, therefore yields no Local.
            Local local = localRepository.Buscar(l => l.loc_id == codigoLocal && l.loc_cnpj.Numero == nfe.NFe.infNFe.dest.CNPJ);

            if (local == null)
            {
                throw new ArgumentException("CNPJ não é o mesmo do Local!");
            }

            // The access key used for the duplicate check and stored in ntf_chavenfe is whatever
            // RetornaNumeros yields from infNFe.Id, not the raw Id string.
            var chavenfe = TextoHelper.RetornaNumeros(nfe.NFe.infNFe.Id);

            var application = new NfeAppService(null);

            // Reads the cStat returned by the event query for this Local and key. This is a
            // separate value from the protocol cStat read further down from the XML itself.
            int cStat = application.ConsultaEventosNfe(local.loc_id, chavenfe).Retorno.cStat;

            // Only the listed codes stop the import: 101 and 151 raise "Cancelada" and 110 raises
            // "Denegada". Every other code falls through and the import continues.
            switch (cStat)
            {
                case 101:
                case 151:
                    throw new ArgumentException("NFe - Cancelada!");
                case 110:
                    throw new ArgumentException("NFe - Denegada!");
            }
            var notaFiscalRepository = new NotaFiscalRepository(new MelbeTroContext());

            // The duplicate check is scoped to the Local and the key. The same key stored under a
            // different Local does not block the import.
            var nf = notaFiscalRepository.Buscar(n => n.loc_id == codigoLocal && n.ntf_chavenfe == chavenfe);

            if (nf != null)
            {
                // This is a plain Exception, not an ArgumentException, so callers that only catch
                // ArgumentException will not catch this case.
                throw new Exception("Nota Fiscal já Importada!");
            }

            // From here on the code only copies data. No further validation throws on purpose, so
            // any later exception comes from missing data in the XML.
            var notaFiscal_ = new NotaFiscalDTO();
            notaFiscal_.loc_id = codigoLocal;
            notaFiscal_.ntf_emaildest = nfe.NFe.infNFe.dest.email;
            notaFiscal_.ntf_logradourodest = nfe.NFe.infNFe.dest.enderDest.xLgr;
            notaFiscal_.ntf_municipiodest = nfe.NFe.infNFe.dest.enderDest.xMun;
            notaFiscal_.ntf_numeroenderecodest = nfe.NFe.infNFe.dest.enderDest.nro;
            notaFiscal_.ntf_paisdest = nfe.NFe.infNFe.dest.enderDest.xPais;
            // The telephone is kept as text through ToString, whatever numeric or text type the
            // XML model uses for it.
            notaFiscal_.ntf_telefonedest = nfe.NFe.infNFe.dest.enderDest.fone.ToString();
            notaFiscal_.ntf_ufdest = nfe.NFe.infNFe.dest.enderDest.UF;
            notaFiscal_.ntf_bairrodest = nfe.NFe.infNFe.dest.enderDest.xBairro;
            // Enum fields such as tpAmb are stored as their underlying integer values, not as
            // names.
            notaFiscal_.ntf_ambiente = (int)nfe.NFe.infNFe.ide.tpAmb;
            notaFiscal_.ntf_bacenpaisdest = nfe.NFe.infNFe.dest.enderDest.cPais;
            notaFiscal_.ntf_cepdest = nfe.NFe.infNFe.dest.enderDest.CEP;
            notaFiscal_.ntf_chavenfe = chavenfe;
            notaFiscal_.ntf_complementodest = nfe.NFe.infNFe.dest.enderDest.xCpl;
            // The model enum is cast to int before ToString, so the stored text is the numeric
            // code rather than the enum member's name.
            notaFiscal_.ntf_modelo = ((int)nfe.NFe.infNFe.ide.mod).ToString();
            // Reads protNFe directly, so the XML must be a processed note that carries its
            // authorization protocol.
            notaFiscal_.ntf_protocolonfe = nfe.protNFe.infProt.nProt;
            // The recipient document prefers the CNPJ and falls back to the CPF, so exactly one of
            // them ends up in ntf_cnpjcpfdest.
            if (nfe.NFe.infNFe.dest.CNPJ != null)
            {
                notaFiscal_.ntf_cnpjcpfdest = nfe.NFe.infNFe.dest.CNPJ;
            }
            else
            {
                notaFiscal_.ntf_cnpjcpfdest = nfe.NFe.infNFe.dest.CPF;
            }
            // Applies the same CNPJ-first, CPF-fallback rule to the emitter document.
            if (nfe.NFe.infNFe.emit.CNPJ != null)
            {
                notaFiscal_.ntf_cnpjcpfemit = nfe.NFe.infNFe.emit.CNPJ;
            }
            else
            {
                notaFiscal_.ntf_cnpjcpfemit = nfe.NFe.infNFe.emit.CPF;
            }
            // pes_nome receives the emitter's legal name from the XML.
            notaFiscal_.pes_nome = nfe.NFe.infNFe.emit.xNome;
            notaFiscal_.ntf_ieemitente = nfe.NFe.infNFe.emit.IE;
            notaFiscal_.ntf_ufemitente = nfe.NFe.infNFe.emit.enderEmit.UF;
            notaFiscal_.ntf_bairroemitente = nfe.NFe.infNFe.emit.enderEmit.xBairro;
            notaFiscal_.ntf_cepemitente = nfe.NFe.infNFe.emit.enderEmit.CEP;
            notaFiscal_.ntf_logradouroemitente = nfe.NFe.infNFe.emit.enderEmit.xLgr;
            notaFiscal_.ntf_numeroenderecoemitente = nfe.NFe.infNFe.emit.enderEmit.nro;
            // The IBGE municipality code is narrowed to int here. The recipient's code gets the
            // same treatment further down.
            notaFiscal_.ntf_codigoibgemunemitente = (int)nfe.NFe.infNFe.emit.enderEmit.cMun;
            notaFiscal_.ntf_complementoemitente = nfe.NFe.infNFe.emit.enderEmit.xCpl;
            notaFiscal_.ntf_municipioemitente = nfe.NFe.infNFe.emit.enderEmit.xMun;
            notaFiscal_.ntf_telefoneemitente = nfe.NFe.infNFe.emit.enderEmit.fone.ToString();
            notaFiscal_.ntf_nomefantasiaemitente = nfe.NFe.infNFe.emit.xFant;
            notaFiscal_.ntf_inscmunicipalemitente = nfe.NFe.infNFe.emit.IM;
            notaFiscal_.ntf_bacenpaisemitente = nfe.NFe.infNFe.emit.enderEmit.cPais;
            notaFiscal_.ntf_paisemitente = nfe.NFe.infNFe.emit.enderEmit.xPais;
            notaFiscal_.ntf_codigoibgemundest = (int)nfe.NFe.infNFe.dest.enderDest.cMun;
            notaFiscal_.ntf_complementodest = nfe.NFe.infNFe.dest.enderDest.xCpl;
            // Emission and exit or entry timestamps are passed through Convert.ToDateTime before
            // they are stored.
            notaFiscal_.ntf_dataemissao = Convert.ToDateTime(nfe.NFe.infNFe.ide.dhEmi);
            notaFiscal_.ntf_dhsaient = Convert.ToDateTime(nfe.NFe.infNFe.ide.dhSaiEnt);
            // modFrete is read through .Value, so the XML is expected to carry it.
            notaFiscal_.ntf_identificadordestino = (int)nfe.NFe.infNFe.ide.idDest;
            // Recipient fields that are optional in the XML are copied as they are and may be
            // null.
            notaFiscal_.ntf_idestrangeirodest = nfe.NFe.infNFe.dest.idEstrangeiro;
            notaFiscal_.ntf_iedest = nfe.NFe.infNFe.dest.IE;
            // infAdic is optional, so both additional-information fields fall back to an empty
            // string when the whole group is absent.
            notaFiscal_.ntf_infadicionalfisco = nfe.NFe.infNFe.infAdic != null ? nfe.NFe.infNFe.infAdic.infAdFisco : string.Empty;
            notaFiscal_.ntf_infcomplementar = nfe.NFe.infNFe.infAdic != null ? nfe.NFe.infNFe.infAdic.infCpl : string.Empty;
            notaFiscal_.ntf_inscmunicipaldest = nfe.NFe.infNFe.dest.IM;
            notaFiscal_.ntf_inscsuframadest = nfe.NFe.infNFe.dest.ISUF;
            // The freight modality enum is stored as its integer value.
            notaFiscal_.ntf_modalidadefrete = (int)nfe.NFe.infNFe.transp.modFrete.Value;
            // The transporter group is optional. When it is absent, every nft_ transporter field
            // keeps its default.
            if (nfe.NFe.infNFe.transp.transporta != null)
            {
                notaFiscal_.nft_transportador = nfe.NFe.infNFe.transp.transporta.xNome;
                // CPF and CNPJ are tested one after the other. When both are present, the CNPJ
                // wins because it is written second.
                if (nfe.NFe.infNFe.transp.transporta.CPF != null)
                {
                    notaFiscal_.nft_cpfcnpjtransportador = nfe.NFe.infNFe.transp.transporta.CPF;
                }
                if (nfe.NFe.infNFe.transp.transporta.CNPJ != null)
                {
                    notaFiscal_.nft_cpfcnpjtransportador = nfe.NFe.infNFe.transp.transporta.CNPJ;
                }
                notaFiscal_.nft_ietransportador = nfe.NFe.infNFe.transp.transporta.IE;
                notaFiscal_.nft_enderecotransportador = nfe.NFe.infNFe.transp.transporta.xEnder;
                notaFiscal_.nft_municipiotransportador = nfe.NFe.infNFe.transp.transporta.xMun;
                notaFiscal_.nft_uftransportador = nfe.NFe.infNFe.transp.transporta.UF;
            }
            notaFiscal_.ntf_nomedest = nfe.NFe.infNFe.dest.xNome;
            notaFiscal_.ntf_numero = nfe.NFe.infNFe.ide.nNF;
            notaFiscal_.ntf_tipoemissao = (int)nfe.NFe.infNFe.ide.tpEmis;
            notaFiscal_.ntf_tipooperacao = (int)nfe.NFe.infNFe.ide.tpNF;
            // Unlike ntf_cnpjcpfdest, these two fields are filled independently. Each is set only
            // when its own document exists, and neither is cleared when it is missing.
            if (nfe.NFe.infNFe.dest.CNPJ != null)
            {
                notaFiscal_.pej_cnpj = nfe.NFe.infNFe.dest.CNPJ;
            }
            if (nfe.NFe.infNFe.dest.CPF != null)
            {
                notaFiscal_.pef_cpf = nfe.NFe.infNFe.dest.CPF;
            }
            // The series number from ide is written straight into ser_id.
            notaFiscal_.ser_id = nfe.NFe.infNFe.ide.serie;
            // ven_id is fixed at 0 for every note read here.
            notaFiscal_.ven_id = 0;
            // The status comes from the protocol cStat inside the XML. A cStat of 100 or 150 marks
            // the note Autorizada, and any other value leaves it EmDigitacao.
            if (nfe.protNFe.infProt.cStat == 100 || nfe.protNFe.infProt.cStat == 150)
            {
                notaFiscal_.ntf_status = (int)StatusNFe.Autorizada;
            }
            else
            {
                notaFiscal_.ntf_status = (int)StatusNFe.EmDigitacao;
            }
            // The authorization date is the protocol's dhRecbto as given in the XML.
            notaFiscal_.dataautorizacao = nfe.protNFe.infProt.dhRecbto;
            // The untouched XML text is kept on the DTO together with the parsed fields.
            notaFiscal_.xml = notaFiscal;
            // These two repositories are created once, outside the item loop, and reused for every
            // item's NCM and description lookups.
            var produtoRepository = new ProdutoRepository(new MelbeTroContext());
            var ncmRepository = new NcmRepository(new MelbeTroContext());
            notaFiscal_.ntf_finalidade = (int)nfe.NFe.infNFe.ide.finNFe;
            // Items are mapped only when finalidade is not 3 and the note total vNF is non-zero.
            // Otherwise ItensNf gets nothing added, while billing, payments, volumes and totals
            // below are still copied. For example, a note with vNF 0.00 produces a DTO without
            // items.
            if (notaFiscal_.ntf_finalidade != 3 && nfe.NFe.infNFe.total.ICMSTot.vNF != 0.00M)
            {
                // Each det element becomes one NotaFiscalItemDTO, added to ItensNf in XML order.
                foreach (var item in nfe.NFe.infNFe.det)
                {
                    var itensNota = new NotaFiscalItemDTO();
                    var produtoNotaFiscalEntradaDTO = new ProdutoNotaFiscalEntradaDTO();
                    itensNota.nfi_numeroitem = item.nItem;
                    itensNota.codigoprodutofornecedor = item.prod.cProd;
                    itensNota.nfi_cfop = item.prod.CFOP.ToString();
                    itensNota.nfi_ean = item.prod.cEAN;
                    itensNota.nfi_extipi = item.prod.EXTIPI;
                    itensNota.nfi_fci = item.prod.nFCI;
                    // The purchase order item number is forced to 0, while the order number text
                    // comes from nItemPed.
                    itensNota.nfi_itempedidocompra = 0;
                    itensNota.nfi_ncm = item.prod.NCM;
                    itensNota.nfi_numeropedidocompra = item.prod.nItemPed.ToString();
                    itensNota.pro_descricao = item.prod.xProd;
                    // The commercial quantity fills both the packaging quantity and the unit
                    // quantity. Unit of measure and unit price below follow the same pattern.
                    itensNota.nfi_qtdeembalagem = item.prod.qCom;
                    itensNota.nfi_qtde = item.prod.qCom;
                    itensNota.cet_codigo = null;

                    // A CEST made of seven zeros is not copied, so cet_codigo stays null for such
                    // items.
                    if (item.prod.CEST != "0000000" && itensNota.cet_codigo != "")
                    {
                        itensNota.cet_codigo = item.prod.CEST;
                    }
                    itensNota.nfi_undmedembalagem = item.prod.uCom;
                    itensNota.nfi_unidademedida = item.prod.uCom;
                    itensNota.nfi_valordesconto = item.prod.vDesc;
                    itensNota.nfi_valorfrete = item.prod.vFrete;
                    itensNota.nfi_valoroutros = item.prod.vOutro;
                    itensNota.nfi_valorseguro = item.prod.vSeg;
                    itensNota.nfi_vlrunitembalagem = item.prod.vUnCom;
                    itensNota.nfi_valorunitario = item.prod.vUnCom;
                    itensNota.nfi_valorunitario = item.prod.vUnCom;
                    // These three fields are explicitly cleared to null on every new item.
                    itensNota.nfi_freteforanota = null;
                    itensNota.nfi_icmsstforanota = null;
                    itensNota.nfi_outrasdespesasforanota = null;

                    // Product suggestions follow a fixed order of attempts. With an EAN, the code
                    // tries an exact EAN match and then the NCM. Without an EAN, it tries the NCM
                    // and then the description.
                    if (!string.IsNullOrEmpty(item.prod.cEAN))
                    {
                        // The repository is typed to ProdutoNotaFiscalEntradaDTO, so the rows
                        // returned by ComandoSql come back as that DTO and expose pro_id,
                        // pro_descricao and prg_id.
                        var repositoryBase = new RepositoryBase<ProdutoNotaFiscalEntradaDTO>(new MelbeTroContext());

                        // Single quotes are doubled because the EAN is placed inside SQL string
                        // literals. For example, 78'9 becomes 78''9.
                        var eanSql = item.prod.cEAN.Replace("'", "''");

                        // The left join returns one row per grade of each product. A product's own
                        // EAN or any grade EAN can match, and results are limited to the Local's
                        // company. prg_id is null when the matching row has no grade.
                        string query = @"select Produto.pro_id,Produto.pro_descricao, ProdutoGrade.prg_id
                                                    from Produto
                                                    left join ProdutoGrade on (Produto.pro_id = ProdutoGrade.pro_id)
                                                    where emp_id=" + local.emp_id + " and (Produto.pro_ean = '" + eanSql + "' or ProdutoGrade.prg_ean = '" + eanSql + "');";

                        var produtos = repositoryBase.ComandoSql(query).ToList();

                        // Only the first row is used. If several products or grades share the EAN,
                        // the rest are ignored and this item gets exactly one suggestion.
                        if (produtos.Count > 0)
                        {
                            produtoNotaFiscalEntradaDTO.pro_id = produtos[0].pro_id;
                            produtoNotaFiscalEntradaDTO.prg_id = produtos[0].prg_id;
                            produtoNotaFiscalEntradaDTO.pro_descricao = produtos[0].pro_descricao;
                            produtoNotaFiscalEntradaDTO.grades = new List<ProdutoGradeDTO>();

                            // Grade details are fetched only when the first match came through a
                            // grade row.
                            if (produtos[0].prg_id != null)
                            {
                                var gradeRepositoryBase = new RepositoryBase<ProdutoGradeDTO>(new MelbeTroContext());

                                // DescricaoGrade joins the descriptions of the modalities linked
                                // to that grade, in alphabetical order and separated by ", ", and
                                // falls back to '' when there are none. For example, modalities M
                                // and Azul give "Azul, M".
                                string queryGrade = @"select produtograde.prg_id,produtograde.prg_ean,coalesce((select STRING_AGG(modalidadegrade.mgp_descricao, ', ' order by modalidadegrade.mgp_descricao asc) 
                                                    FROM modalidadegrade 
                                                    WHERE EXISTS (SELECT * FROM produto_modalidadegrade where produto_modalidadegrade.prg_id = produtograde.prg_id and produto_modalidadegrade.mgp_id = modalidadegrade.mgp_id 
                                                    and produto_modalidadegrade.mgp_id = modalidadegrade.mgp_id)), '') AS DescricaoGrade    
                                                    From produto
                                                    left join produtograde on(produtograde.pro_id = produto.pro_id)
                                                    where produtograde.prg_id =" + produtos[0].prg_id;

                                // First throws if the query returns no row. A row is expected here
                                // because prg_id came from the join just above.
                                var produtoGradeDTO = gradeRepositoryBase.ComandoSql(queryGrade).First();

                                // The values are copied into a fresh ProdutoGradeDTO, which
                                // becomes the only entry in grades.
                                var gradeDto = new ProdutoGradeDTO();

                                gradeDto.prg_ean = produtoGradeDTO.prg_ean;
                                gradeDto.prg_id = produtoGradeDTO.prg_id;
                                gradeDto.descricaoGrade = produtoGradeDTO.descricaoGrade;

                                produtoNotaFiscalEntradaDTO.grades.Add(gradeDto);
                            }
                            // Adds the single EAN-based suggestion to the item.
                            itensNota.ListaProdutosEmpresa.Add(produtoNotaFiscalEntradaDTO);
                        }
                        else
                        {
                            // If the EAN matched nothing, the code falls back to the company's NCM
                            // record for the item's NCM code. If that is not found either, the
                            // item gets no suggestions, because this branch has no description
                            // fallback.
                            var ncm = ncmRepository.Buscar(n => n.ncm_codigo.CodigoNcm == item.prod.NCM && n.emp_id == local.emp_id);
                            if (ncm != null)
                            {
                                // Every company product under that NCM becomes a suggestion. A new
                                // DTO is created for each product so that the list entries do not
                                // share one instance.
                                foreach (var prod in produtoRepository.Consultar(pr => pr.ncm_id == ncm.ncm_id && pr.emp_id == local.emp_id))
                                {
                                    produtoNotaFiscalEntradaDTO = new ProdutoNotaFiscalEntradaDTO();
                                    produtoNotaFiscalEntradaDTO.pro_id = prod.pro_id;
                                    produtoNotaFiscalEntradaDTO.pro_descricao = prod.pro_descricao;
                                    itensNota.ListaProdutosEmpresa.Add(produtoNotaFiscalEntradaDTO);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without an EAN, the NCM lookup is the first attempt and works the same
                        // way as the fallback above.
                        var ncm = ncmRepository.Buscar(n => n.ncm_codigo.CodigoNcm == item.prod.NCM && n.emp_id == local.emp_id);
                        if (ncm != null)
                        {
                            foreach (var prod in produtoRepository.Consultar(pr => pr.ncm_id == ncm.ncm_id && pr.emp_id == local.emp_id))
                            {
                                produtoNotaFiscalEntradaDTO = new ProdutoNotaFiscalEntradaDTO();
                                produtoNotaFiscalEntradaDTO.pro_id = prod.pro_id;
                                produtoNotaFiscalEntradaDTO.pro_descricao = prod.pro_descricao;
                                itensNota.ListaProdutosEmpresa.Add(produtoNotaFiscalEntradaDTO);
                            }
                        }
                        else
                        {
                            // The last resort is a case-insensitive substring match within the
                            // company. A product qualifies when its description contains the whole
                            // invoice description. For example, an invoice text of CANETA AZUL
                            // matches a product named Caneta Azul 0.7mm, but an invoice text of
                            // Caneta Azul 0.7mm does not match a product named CANETA.
                            foreach (var prod in produtoRepository.Consultar(pr => pr.pro_descricao.ToUpper().Contains(itensNota.pro_descricao.ToUpper()) && pr.emp_id == local.emp_id))
                            {
                                produtoNotaFiscalEntradaDTO = new ProdutoNotaFiscalEntradaDTO();
                                produtoNotaFiscalEntradaDTO.pro_id = prod.pro_id;
                                produtoNotaFiscalEntradaDTO.pro_descricao = prod.pro_descricao;
                                itensNota.ListaProdutosEmpresa.Add(produtoNotaFiscalEntradaDTO);
                            }
                        }
                    }

                    // The ICMS group is chosen by exact runtime type, so only the listed classes
                    // are recognised. If none matches, every ICMS field of the item stays unset.
                    // The regular CST classes write the nig_ fields and the ICMSSN classes write
                    // the nis_ fields.
                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS00))
                    {
                        var ICMS00 = ((ICMS00)item.imposto.ICMS.TipoICMS);
                        itensNota.nig_cst = ICMS00.CST.ToString();
                        itensNota.nig_modalidadebc = (int)ICMS00.modBC;
                        itensNota.nig_origemmercadoria = (int)ICMS00.orig;
                        itensNota.nig_percicms = ICMS00.pICMS;
                        itensNota.nig_valorbc = ICMS00.vBC;
                        itensNota.nig_valoricms = ICMS00.vICMS;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS10))
                    {
                        // ICMS10 carries both the item's own ICMS and the substitution (ST)
                        // values, including MVA, base reduction and FCP-ST.
                        var ICMS10 = ((ICMS10)item.imposto.ICMS.TipoICMS);
                        itensNota.nig_cst = ICMS10.CST.ToString();
                        itensNota.nig_modalidadebc = (int)ICMS10.modBC;
                        itensNota.nig_modalidadebcst = (int)ICMS10.modBCST;
                        itensNota.nig_origemmercadoria = (int)ICMS10.orig;
                        itensNota.nig_percicms = ICMS10.pICMS;
                        itensNota.nig_percicmsst = ICMS10.pICMSST;
                        itensNota.nig_percmvast = ICMS10.pMVAST;
                        itensNota.nig_percreducaobcst = ICMS10.pRedBCST;
                        itensNota.nig_valorbc = ICMS10.vBC;
                        itensNota.nig_valorbcst = ICMS10.vBCST;
                        itensNota.nig_valoricms = ICMS10.vICMS;
                        itensNota.nig_valoricmsst = ICMS10.vICMSST;
                        itensNota.fcpst = ICMS10.vFCPST;

                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS20))
                    {
                        // The relief reason is cast to a nullable int, so it stays null when the
                        // XML omits it.
                        var ICMS20 = ((ICMS20)item.imposto.ICMS.TipoICMS);
                        itensNota.nig_cst = ICMS20.CST.ToString();
                        itensNota.nig_percicms = ICMS20.pICMS;
                        itensNota.nig_valorbc = ICMS20.vBC;
                        itensNota.nig_valoricms = ICMS20.vICMS;
                        itensNota.nig_percreducaobc = ICMS20.pRedBC;
                        itensNota.nig_valoricmsdesonerado = ICMS20.vICMSDeson;
                        itensNota.nig_origemmercadoria = (int)ICMS20.orig;
                        itensNota.nig_motivodesoneracao = (int?)ICMS20.motDesICMS;
                        itensNota.nig_modalidadebc = (int)ICMS20.modBC;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS30))
                    {
                        // ICMS30 has no ICMS base or value of its own, so only the ST and relief
                        // fields are filled.
                        var ICMS30 = ((ICMS30)item.imposto.ICMS.TipoICMS);
                        itensNota.nig_cst = ICMS30.CST.ToString();
                        itensNota.nig_modalidadebcst = (int)ICMS30.modBCST;
                        itensNota.nig_motivodesoneracao = (int?)ICMS30.motDesICMS;
                        itensNota.nig_origemmercadoria = (int)ICMS30.orig;
                        itensNota.nig_percicmsst = ICMS30.pICMSST;
                        itensNota.nig_percmvast = ICMS30.pMVAST;
                        itensNota.nig_percreducaobcst = ICMS30.pRedBCST;
                        itensNota.nig_valorbcst = ICMS30.vBCST;
                        itensNota.nig_valoricmsdesonerado = ICMS30.vICMSDeson;
                        itensNota.nig_valoricmsst = ICMS30.vICMSST;
                        itensNota.fcpst = ICMS30.vFCPST;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS40))
                    {
                        // ICMS40 records only CST, origin and the relief amount and reason.
                        var ICMS40 = ((ICMS40)item.imposto.ICMS.TipoICMS);
                        itensNota.nig_cst = ICMS40.CST.ToString();
                        itensNota.nig_motivodesoneracao = (int?)ICMS40.motDesICMS;
                        itensNota.nig_origemmercadoria = (int)ICMS40.orig;
                        itensNota.nig_valoricmsdesonerado = ICMS40.vICMSDeson;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS51))
                    {
                        // ICMS51 fills the deferral fields: the deferral percentage, the deferred
                        // amount and the operation amount, besides the base and rate.
                        var ICMS51 = ((ICMS51)item.imposto.ICMS.TipoICMS);
                        itensNota.nig_cst = ICMS51.CST.ToString();
                        itensNota.nig_modalidadebc = (int?)ICMS51.modBC;
                        itensNota.nig_origemmercadoria = (int)ICMS51.orig;
                        itensNota.nig_percicmsdiferimento = ICMS51.pDif;
                        itensNota.nig_percicms = ICMS51.pICMS;
                        itensNota.nig_percreducaobc = ICMS51.pRedBC;
                        itensNota.nig_valorbc = ICMS51.vBC;
                        itensNota.nig_valoricms = ICMS51.vICMS;
                        itensNota.nig_valoricmsdiferimento = ICMS51.vICMSDif;
                        itensNota.nig_valoricmsoperacao = ICMS51.vICMSOp;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS60))
                    {
                        // ICMS60 carries ST amounts that were already retained, so this branch
                        // fills the retained base, retained value, rate and substitute amount.
                        // fcpst here takes the retained FCP.
                        var ICMS60 = ((ICMS60)item.imposto.ICMS.TipoICMS);
                        itensNota.nig_cst = ICMS60.CST.ToString();
                        itensNota.nig_origemmercadoria = (int)ICMS60.orig;
                        itensNota.nig_valorbcicmsstretido = ICMS60.vBCSTRet;
                        itensNota.nig_valoricmsstretido = ICMS60.vICMSSTRet;
                        itensNota.nis_aliquotaicmsstretido = ICMS60.pST;
                        itensNota.nig_valoricmssubstituto = ICMS60.vICMSSubstituto;
                        itensNota.fcpst = ICMS60.vFCPSTRet;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                    {

                        // ICMS70 is the only regular group here with a mandatory base reduction
                        // for both ICMS and ST.
                        var ICMS70 = ((ICMS70)item.imposto.ICMS.TipoICMS);
                        itensNota.nig_cst = ICMS70.CST.ToString();
                        itensNota.nig_modalidadebc = (int)ICMS70.modBC;
                        itensNota.nig_modalidadebcst = (int)ICMS70.modBCST;
                        itensNota.nig_motivodesoneracao = (int?)ICMS70.motDesICMS;
                        itensNota.nig_origemmercadoria = (int)ICMS70.orig;
                        itensNota.nig_percicms = ICMS70.pICMS;
                        itensNota.nig_percicmsst = ICMS70.pICMSST;
                        itensNota.nig_percmvast = ICMS70.pMVAST;
                        itensNota.nig_percreducaobc = ICMS70.pRedBC;
                        itensNota.nig_percreducaobcst = ICMS70.pRedBCST;
                        itensNota.nig_valorbc = ICMS70.vBC;
                        itensNota.nig_valorbcst = ICMS70.vBCST;
                        itensNota.nig_valoricms = ICMS70.vICMS;
                        itensNota.nig_valoricmsdesonerado = ICMS70.vICMSDeson;
                        itensNota.nig_valoricmsst = ICMS70.vICMSST;
                        itensNota.fcpst = ICMS70.vFCPST;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS90))
                    {
                        // In ICMS90 both base modalities are cast to nullable ints, since either
                        // may be absent in the XML.
                        var ICMS90 = (ICMS90)item.imposto.ICMS.TipoICMS;
                        itensNota.nig_cst = ICMS90.CST.ToString();
                        itensNota.nig_modalidadebc = (int?)ICMS90.modBC;
                        itensNota.nig_modalidadebcst = (int?)ICMS90.modBCST;
                        itensNota.nig_motivodesoneracao = (int?)ICMS90.motDesICMS;
                        itensNota.nig_origemmercadoria = (int)ICMS90.orig;
                        itensNota.nig_percicms = ICMS90.pICMS;
                        itensNota.nig_percicmsst = ICMS90.pICMSST;
                        itensNota.nig_percmvast = ICMS90.pMVAST;
                        itensNota.nig_percreducaobc = ICMS90.pRedBC;
                        itensNota.nig_percreducaobcst = ICMS90.pRedBCST;
                        itensNota.nig_valorbc = ICMS90.vBC;
                        itensNota.nig_valorbcst = ICMS90.vBCST;
                        itensNota.nig_valoricms = ICMS90.vICMS;
                        itensNota.nig_valoricmsdesonerado = ICMS90.vICMSDeson;
                        itensNota.nig_valoricmsst = ICMS90.vICMSST;
                        itensNota.fcpst = ICMS90.vFCPST;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN101))
                    {
                        // ICMSSN101 adds the Simples Nacional credit percentage and credit value
                        // to the CSOSN and origin.
                        var ICMSSN101 = ((ICMSSN101)item.imposto.ICMS.TipoICMS);
                        itensNota.nis_csosn = ICMSSN101.CSOSN.ToString();
                        itensNota.nis_origemmercadoria = (int)ICMSSN101.orig;
                        itensNota.nis_perccreditosn = ICMSSN101.pCredSN;
                        itensNota.nis_valorcreditoicmssn = ICMSSN101.vCredICMSSN;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN102))
                    {
                        // ICMSSN102 carries only CSOSN and origin.
                        var ICMSSN102 = ((ICMSSN102)item.imposto.ICMS.TipoICMS);
                        itensNota.nis_csosn = ICMSSN102.CSOSN.ToString();
                        itensNota.nis_origemmercadoria = (int)ICMSSN102.orig;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN201))
                    {
                        // ICMSSN201 combines the credit fields with the full ST set.
                        var ICMSSN201 = ((ICMSSN201)item.imposto.ICMS.TipoICMS);
                        itensNota.nis_csosn = ICMSSN201.CSOSN.ToString();
                        itensNota.nis_modalidadebcst = (int)ICMSSN201.modBCST;
                        itensNota.nis_origemmercadoria = (int)ICMSSN201.orig;
                        itensNota.nis_perccreditosn = ICMSSN201.pCredSN;
                        itensNota.nis_percicmsst = ICMSSN201.pICMSST;
                        itensNota.nis_percmvast = ICMSSN201.pMVAST;
                        itensNota.nis_percreducaobcst = ICMSSN201.pRedBCST;
                        itensNota.nis_valorbcst = ICMSSN201.vBCST;
                        itensNota.nis_valorcreditoicmssn = ICMSSN201.vCredICMSSN;
                        itensNota.nis_valoricmsst = ICMSSN201.vICMSST;
                        itensNota.fcpst = ICMSSN201.vFCPST;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN202))
                    {
                        // ICMSSN202 has the ST set but no credit fields.
                        var ICMSSN202 = ((ICMSSN202)item.imposto.ICMS.TipoICMS);
                        itensNota.nis_csosn = ICMSSN202.CSOSN.ToString();
                        itensNota.nis_modalidadebcst = (int)ICMSSN202.modBCST;
                        itensNota.nis_origemmercadoria = (int)ICMSSN202.orig;
                        itensNota.nis_percicmsst = ICMSSN202.pICMSST;
                        itensNota.nis_percmvast = ICMSSN202.pMVAST;
                        itensNota.nis_percreducaobcst = ICMSSN202.pRedBCST;
                        itensNota.nis_valorbcst = ICMSSN202.vBCST;
                        itensNota.nis_valoricmsst = ICMSSN202.vICMSST;
                        itensNota.fcpst = ICMSSN202.vFCPST;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN500))
                    {
                        // ICMSSN500 mirrors ICMS60 and stores the previously retained ST values
                        // into the nis_ fields.
                        var ICMSSN500 = ((ICMSSN500)item.imposto.ICMS.TipoICMS);
                        itensNota.nis_csosn = ICMSSN500.CSOSN.ToString();
                        itensNota.nis_origemmercadoria = (int)ICMSSN500.orig;
                        itensNota.nis_valorbcstretido = ICMSSN500.vBCSTRet;
                        itensNota.nis_valoricmsstretido = ICMSSN500.vICMSSTRet;
                        itensNota.nis_aliquotaicmsstretido = ICMSSN500.pST;
                        itensNota.nis_valoricmssubstituto = ICMSSN500.vICMSSubstituto;
                        itensNota.fcpst = ICMSSN500.vFCPSTRet;
                    }
                    else if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN900))
                    {
                        // ICMSSN900 can carry every ICMS, ST and credit value. Its base modalities
                        // are nullable because they are optional.
                        var ICMSSN900 = ((ICMSSN900)item.imposto.ICMS.TipoICMS);
                        itensNota.nis_csosn = ICMSSN900.CSOSN.ToString();
                        itensNota.nis_modalidadebc = (int?)ICMSSN900.modBC;
                        itensNota.nis_modalidadebcst = (int?)ICMSSN900.modBCST;
                        itensNota.nis_origemmercadoria = (int)ICMSSN900.orig;
                        itensNota.nis_perccreditosn = ICMSSN900.pCredSN;
                        itensNota.nis_percicms = ICMSSN900.pICMS;
                        itensNota.nis_percicmsst = ICMSSN900.pICMSST;
                        itensNota.nis_percmvast = ICMSSN900.pMVAST;
                        itensNota.nis_percreducaobcicms = ICMSSN900.pRedBC;
                        itensNota.nis_percreducaobcst = ICMSSN900.pRedBCST;
                        itensNota.nis_valorbcicms = ICMSSN900.vBC;
                        itensNota.nis_valorbcst = ICMSSN900.vBCST;
                        itensNota.nis_valorcreditoicmssn = ICMSSN900.vCredICMSSN;
                        itensNota.nis_valoricms = ICMSSN900.vICMS;
                        itensNota.nis_valoricmsst = ICMSSN900.vICMSST;
                        itensNota.fcpst = ICMSSN900.vFCPST;
                    }

                    // Only the PISAliq and PISOutr groups add their vBC to total_vbasecalculopis,
                    // while PISNT and PISQtde contribute nothing. For example, two PISAliq items
                    // with bases 100 and 50 add 150 to the note total.
                    if (item.imposto.PIS.TipoPIS.GetType() == typeof(PISAliq))
                    {
                        var PISAliq = (PISAliq)item.imposto.PIS.TipoPIS;
                        itensNota.nps_cstpis = PISAliq.CST.ToString();
                        itensNota.nps_percpis = PISAliq.pPIS;
                        itensNota.nps_valorbcpis = PISAliq.vBC;
                        itensNota.nps_valorpis = PISAliq.vPIS;
                        notaFiscal_.total_vbasecalculopis = notaFiscal_.total_vbasecalculopis + PISAliq.vBC;
                    }
                    else if (item.imposto.PIS.TipoPIS.GetType() == typeof(PISNT))
                    {
                        var PISNT = (PISNT)item.imposto.PIS.TipoPIS;
                        itensNota.nps_cstpis = PISNT.CST.ToString();
                    }
                    else if (item.imposto.PIS.TipoPIS.GetType() == typeof(PISOutr))
                    {
                        var PISOutr = (PISOutr)item.imposto.PIS.TipoPIS;
                        itensNota.nps_cstpis = PISOutr.CST.ToString();
                        itensNota.nps_percpis = PISOutr.pPIS;
                        itensNota.nps_valorbcpis = PISOutr.vBC;
                        itensNota.nps_valorpis = PISOutr.vPIS;
                        notaFiscal_.total_vbasecalculopis = notaFiscal_.total_vbasecalculopis + PISOutr.vBC;
                    }
                    else if (item.imposto.PIS.TipoPIS.GetType() == typeof(PISQtde))
                    {
                        // The quantity-based PIS group stores only its CST and value, with no base
                        // or rate.
                        var PISQtde = (PISQtde)item.imposto.PIS.TipoPIS;
                        itensNota.nps_cstpis = PISQtde.CST.ToString();
                        itensNota.nps_valorpis = PISQtde.vPIS;
                    }


                    // COFINS follows the same rules as PIS: only the COFINSAliq and COFINSOutr
                    // groups add their vBC to total_vbasecalculocofins.
                    if (item.imposto.COFINS.TipoCOFINS.GetType() == typeof(COFINSAliq))
                    {
                        var COFINSAliq = (COFINSAliq)item.imposto.COFINS.TipoCOFINS;
                        itensNota.nco_cstcofins = COFINSAliq.CST.ToString();
                        itensNota.nco_perccofins = COFINSAliq.pCOFINS;
                        itensNota.nco_valorbccofins = COFINSAliq.vBC;
                        itensNota.nco_valorcofins = COFINSAliq.vCOFINS;
                        notaFiscal_.total_vbasecalculocofins = notaFiscal_.total_vbasecalculocofins + COFINSAliq.vBC;
                    }
                    else if (item.imposto.COFINS.TipoCOFINS.GetType() == typeof(COFINSNT))
                    {
                        var COFINSNT = (COFINSNT)item.imposto.COFINS.TipoCOFINS;
                        itensNota.nco_cstcofins = COFINSNT.CST.ToString();
                    }
                    else if (item.imposto.COFINS.TipoCOFINS.GetType() == typeof(COFINSOutr))
                    {
                        var COFINSOutr = (COFINSOutr)item.imposto.COFINS.TipoCOFINS;
                        itensNota.nco_cstcofins = COFINSOutr.CST.ToString();
                        itensNota.nco_perccofins = COFINSOutr.pCOFINS;
                        // vBC is read through .Value here, so COFINSOutr items are expected to
                        // carry a base.
                        itensNota.nco_valorbccofins = COFINSOutr.vBC.Value;
                        itensNota.nco_valorcofins = COFINSOutr.vCOFINS;
                        notaFiscal_.total_vbasecalculocofins = notaFiscal_.total_vbasecalculocofins + COFINSOutr.vBC;
                    }
                    else if (item.imposto.COFINS.TipoCOFINS.GetType() == typeof(COFINSQtde))
                    {
                        var COFINSQtde = (COFINSQtde)item.imposto.COFINS.TipoCOFINS;
                        itensNota.nco_cstcofins = COFINSQtde.CST.ToString();
                        itensNota.nco_valorcofins = COFINSQtde.vCOFINS;
                    }

                    // ISSQN is optional and is copied only when the item has it.
                    if (item.imposto.ISSQN != null)
                    {
                        itensNota.nfs_percissqn = item.imposto.ISSQN.vAliq;
                        itensNota.nfs_valorbc = item.imposto.ISSQN.vBC;
                        itensNota.nfs_valorissqn = item.imposto.ISSQN.vISSQN;
                    }

                    // The IPI group is optional. Inside it, each optional attribute is copied only
                    // when present, while cEnq is always copied.
                    if (item.imposto.IPI != null)
                    {
                        if (item.imposto.IPI.clEnq != null)
                        {
                            itensNota.npi_classeenquadramento = item.imposto.IPI.clEnq.ToString();
                        }

                        if (item.imposto.IPI.CNPJProd != null)
                        {
                            itensNota.npi_cnpjprodutor = item.imposto.IPI.CNPJProd;
                        }

                        if (item.imposto.IPI.cSelo != null)
                        {
                            itensNota.npi_codigoselocontrole = item.imposto.IPI.cSelo;
                        }

                        if (item.imposto.IPI.qSelo != null)
                        {
                            itensNota.npi_qtdeselos = item.imposto.IPI.qSelo;
                        }

                        itensNota.npi_codigoenquadramento = item.imposto.IPI.cEnq.ToString();

                        // IPINT stores only its CST. IPITrib stores the rate, base, amount and
                        // per-unit data, and also adds its vBC to total_vbasecalculoipi.
                        if (item.imposto.IPI.TipoIPI.GetType() == typeof(IPINT))
                        {
                            var IPINT = (IPINT)item.imposto.IPI.TipoIPI;
                            itensNota.npi_cstipi = IPINT.CST.ToString();
                        }
                        else if (item.imposto.IPI.TipoIPI.GetType() == typeof(IPITrib))
                        {

                            var IPITrib = (IPITrib)item.imposto.IPI.TipoIPI;
                            itensNota.npi_cstipi = IPITrib.CST.ToString();
                            itensNota.npi_percaliquotaipi = IPITrib.pIPI;
                            itensNota.npi_valorbcipi = IPITrib.vBC;
                            itensNota.npi_valoripi = IPITrib.vIPI;
                            itensNota.npi_valorunidadetributada = IPITrib.vUnid;
                            itensNota.npi_qtdeunidadetributada = IPITrib.qUnid;
                            notaFiscal_.total_vbasecalculoipi = notaFiscal_.total_vbasecalculoipi + IPITrib.vBC;
                        }
                    }
                    // The item total is the gross product value vProd, before discount, freight or
                    // taxes.
                    itensNota.total = item.prod.vProd;
                    notaFiscal_.ItensNf.Add(itensNota);
                }
            }
            // valorfatura starts at 0 and becomes fat.vLiq when the invoice group exists. It is
            // the fallback amount for payment entries whose vPag is zero.
            decimal totalfatura = 0;
            decimal? valorfatura = totalfatura;
            if (nfe.NFe.infNFe.cobr != null)
            {
                if (nfe.NFe.infNFe.cobr.fat != null)
                {
                    notaFiscal_.valordescontofatura = nfe.NFe.infNFe.cobr.fat.vDesc;
                    notaFiscal_.numerofatura = nfe.NFe.infNFe.cobr.fat.nFat;
                    notaFiscal_.valorOrigfatura = nfe.NFe.infNFe.cobr.fat.vOrig;
                    notaFiscal_.valorLiquidofatura = nfe.NFe.infNFe.cobr.fat.vLiq;
                    valorfatura = nfe.NFe.infNFe.cobr.fat.vLiq;
                }

                // Each duplicate is copied into a new dup object, carrying only the due date,
                // number and value.
                if (nfe.NFe.infNFe.cobr.dup != null)
                {
                    foreach (var duplicata in nfe.NFe.infNFe.cobr.dup)
                    {
                        var duplicataNfe = new dup();

                        duplicataNfe.dVenc = duplicata.dVenc;
                        duplicataNfe.nDup = duplicata.nDup;
                        duplicataNfe.vDup = duplicata.vDup;

                        notaFiscal_.Duplicatas.Add(duplicataNfe);
                    }
                }
            }

            // Each detPag element becomes one payment entry. Its amount falls back to the invoice
            // net value when vPag is zero, so vPag 0 with vLiq 250 gives nfp_valor 250.
            if (nfe.NFe.infNFe.pag != null)
            {
                if (nfe.NFe.infNFe.pag.detPag != null)
                {
                    foreach (var detPag in nfe.NFe.infNFe.pag.detPag)
                    {
                        var objNotaFiscalFormaPgtoDTO = new NotaFiscalFormaPgtoDTO();
                        objNotaFiscalFormaPgtoDTO.fpg_tipopagamento = (int)detPag.tPag;
                        objNotaFiscalFormaPgtoDTO.nfp_valor = detPag.vPag > 0.00M ? detPag.vPag : valorfatura.Value;
                        FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(new MelbeTroContext());
                        // The indicator is 1 only for ipPrazo. Every other payment indicator maps
                        // to 0.
                        int indicadorPagamento = 0;
                        if (detPag.indPag == IndicadorPagamento.ipPrazo)
                        {
                            indicadorPagamento = 1;
                        }

                        // Looks up the company's payment form whose cash-or-term type equals the
                        // indicator.
                        var formaPagamento = formaPagamentoRepository.Buscar(fp => fp.emp_id == local.emp_id && fp.fpg_tipoavistaaprazo == indicadorPagamento);

                        if (formaPagamento != null)
                        {
                            objNotaFiscalFormaPgtoDTO.fpg_id = formaPagamento.fpg_id;
                            objNotaFiscalFormaPgtoDTO.cpg_id = null;
                            objNotaFiscalFormaPgtoDTO.fpg_tipoavistaaprazo = indicadorPagamento;
                            notaFiscal_.FormaPgto.Add(objNotaFiscalFormaPgtoDTO);

                        }
                        else
                        {
                            // When no form matches the indicator, any payment form of the company
                            // is taken. fpg_tipoavistaaprazo still records the computed indicator,
                            // even if the chosen form has a different type.
                            formaPagamento = formaPagamentoRepository.Buscar(fp => fp.emp_id == local.emp_id);
                            objNotaFiscalFormaPgtoDTO.fpg_id = formaPagamento.fpg_id;
                            objNotaFiscalFormaPgtoDTO.cpg_id = null;
                            objNotaFiscalFormaPgtoDTO.fpg_tipoavistaaprazo = indicadorPagamento;
                            notaFiscal_.FormaPgto.Add(objNotaFiscalFormaPgtoDTO);
                        }
                    }
                }
            }


            // Volumes are optional. Each one is copied into a new vol object, and its seals are
            // rebuilt one by one.
            if (nfe.NFe.infNFe.transp.vol != null)
            {
                foreach (var vol in nfe.NFe.infNFe.transp.vol)
                {
                    var volNota = new vol();

                    volNota.esp = vol.esp;

                    // vol.lacres is iterated directly, so each volume is expected to carry a seal
                    // collection, and new vol() must provide a lacres list to add to.
                    foreach (var lacresitem in vol.lacres)
                    {
                        var lacreNota = new lacres();

                        lacreNota.nLacre = lacresitem.nLacre;
                        volNota.lacres.Add(lacreNota);
                    }

                    volNota.marca = vol.marca;
                    volNota.nVol = vol.nVol;
                    volNota.pesoB = vol.pesoB;
                    volNota.pesoL = vol.pesoL;
                    volNota.qVol = vol.qVol;

                    notaFiscal_.Volumes.Add(volNota);
                }
            }

            // The remaining totals come straight from ICMSTot and are set even when item mapping
            // was skipped. The PIS, COFINS and IPI bases are not taken from here because they were
            // summed from the items above.
            notaFiscal_.total_vbasecalculoicms = nfe.NFe.infNFe.total.ICMSTot.vBC;
            notaFiscal_.total_vbasecalculost = nfe.NFe.infNFe.total.ICMSTot.vBCST;
            notaFiscal_.total_vcofins = nfe.NFe.infNFe.total.ICMSTot.vCOFINS;
            notaFiscal_.total_vdesconto = nfe.NFe.infNFe.total.ICMSTot.vDesc;
            notaFiscal_.total_vfrete = nfe.NFe.infNFe.total.ICMSTot.vFrete;
            notaFiscal_.total_vicms = nfe.NFe.infNFe.total.ICMSTot.vICMS;
            notaFiscal_.total_vicmsdesonerado = nfe.NFe.infNFe.total.ICMSTot.vICMSDeson;
            notaFiscal_.total_vii = nfe.NFe.infNFe.total.ICMSTot.vII;
            notaFiscal_.total_vipi = nfe.NFe.infNFe.total.ICMSTot.vIPI;
            notaFiscal_.total_vnf = nfe.NFe.infNFe.total.ICMSTot.vNF;
            notaFiscal_.total_voutros = nfe.NFe.infNFe.total.ICMSTot.vOutro;
            notaFiscal_.total_vpis = nfe.NFe.infNFe.total.ICMSTot.vPIS;
            notaFiscal_.total_vproduto = nfe.NFe.infNFe.total.ICMSTot.vProd;
            notaFiscal_.total_vseguro = nfe.NFe.infNFe.total.ICMSTot.vSeg;
            notaFiscal_.total_vst = nfe.NFe.infNFe.total.ICMSTot.vST;
            notaFiscal_.vtotaltributos = nfe.NFe.infNFe.total.ICMSTot.vTotTrib;

            // Returns the DTO, which at this point holds the header, any mapped items with their
            // suggestions, payments, volumes and totals.
            return notaFiscal_;
        }
    }
}
