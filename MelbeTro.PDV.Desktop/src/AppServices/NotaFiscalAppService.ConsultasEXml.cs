/*
 * Reads fiscal notes and their stored XML from the local database and hands them to the desktop
 * PDV as counts, JSON or status strings. One method counts notes still in contingency, another
 * lists status-2 notes issued while the current cash register is open, and BuscarVenda assembles
 * one sale with its items, grade attributes, payments and installments. downloadXML writes a
 * stored XML to a fixed folder, and EnviaXmlDocumento packages a stored XML and passes it to
 * EnviarApi, which stores a pending sync record and then sends it. Each method opens its own
 * repositories on a new BancoDados, and only Program statics are shared.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using System;
using MelbeTro.PDV.Desktop.Util;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.PDV.Desktop.AppServices;

namespace MelbeTro.PDV.Desktop.AppServices
 {
    public partial class NotaFiscalAppService
    {
        public int? PossuiNfceEmContingencia()
        {
            // Null means the check was not made, either offline or with Program.connectionApi
            // false, so callers can tell it apart from a count of zero.
            if (Internet.Conectado() && Program.connectionApi)
            {
                // Loads every note whose status is Contingencia, then keeps those for which
                // VerificarTempoEmissaoCupom returns false.
                var contigencia = new RepositorioBase<NotaFiscal>(new BancoDados()).Consultar(n => n.ntf_status == (int)StatusNotaFiscalPdv.Contingencia).ToList();
                var semSucesso = new List<NotaFiscal>();
                foreach (var item in contigencia)
                {
                    if (!VerificarTempoEmissaoCupom(item.Id.Value))
                    {
                        semSucesso.Add(item);
                    }
                }

                // semSucesso is created above, so its count is returned, which is zero when every
                // contingency note passed the check.
                if (semSucesso != null)
                {
                    return semSucesso.Count();
                }
                else
                {
                    return null;

                }
            }
            else
            {
                return null;
            }
        }

        public string RetornaCuponsCancelados()
        {
            ControleCaixaAppService ccAps = new ControleCaixaAppService();
            ControleCaixa caixaAberto = ccAps.RetornaDadosCaixaAberto();
            var repo = new RepositorioBase<ListaCuponsCanceladosDTO>(new BancoDados());
            // When the register has no closing time yet, the search window runs from its opening
            // time up to now.
            DateTime finalCaixa = caixaAberto.ctx_datahorafechamento != null ? (DateTime)caixaAberto.ctx_datahorafechamento : DateTime.Now;
            // Selects notes with status 2 whose emission time falls inside the register window,
            // oldest first, filling ListaCuponsCanceladosDTO by column name.
            string buscar = " select NotaFiscal.Id, NotaFiscal.ntf_numero, NotaFiscal.ntf_dataemissao, NotaFiscal.ntf_valortotal\r\n" +
                                          "from NotaFiscal\r\n" +
                                          "where NotaFiscal.ntf_status = 2 and NotaFiscal.ntf_dataemissao between '" + DataHelpers.RetornaDataHoraPesquisaSql(caixaAberto.ctx_datahoraabertura) + "' and '" + DataHelpers.RetornaDataHoraPesquisaSql(finalCaixa) + "' order by NotaFiscal.ntf_dataemissao ";

            List<ListaCuponsCanceladosDTO> cupons = repo.ComandoSql(buscar).ToList();

            var repoF = new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados());
            // Payment rows are fetched with one query per coupon and attached as entity lists
            // before the whole list is serialized.
            foreach (var cupom in cupons)
            {
                cupom.formaPgto = repoF.Consultar(f => f.NotaFiscalId == cupom.Id).ToList();
            }

            return JsonConvert.SerializeObject(cupons);
        }

        public string BuscarVenda(long NotaFiscalId)
        {
            try
            {
                var repNf = new RepositorioBase<BuscarNotaFiscalDTO>(new BancoDados());
                // The subquery takes one principal phone, the one with the lowest Id, matching the
                // note by either pes_id or ClienteId, and exposes it as ntf_telefonedest.
                var buscarNf = "SELECT \r\n" +
                                    "nf.*,\r\n" +
                                    "sf.ser_id,\r\n" +
                                    "(\r\n" +
                                    "    SELECT ct.psc_numero\r\n" +
                                    "    FROM ClienteTelefone ct\r\n" +
                                    "    WHERE (ct.pes_id = nf.pes_id OR ct.ClienteId = nf.ClienteId)\r\n" +
                                    "      AND ct.psc_principal = 1\r\n" +
                                    "    ORDER BY ct.Id -- ou outro critério\r\n" +
                                    "    LIMIT 1\r\n" +
                                    ") AS ntf_telefonedest\r\n" +
                                "FROM NotaFiscal nf\r\n" +
                                "LEFT JOIN SerieFiscal sf \r\n" +
                                "    ON sf.ser_id = nf.ser_id\r\n" +
                                "LEFT JOIN Cliente c \r\n" +
                                "    ON c.pes_id = nf.pes_id \r\n" +
                                "       OR c.Id = nf.ClienteId\r\n" +
                                "WHERE nf.Id =" + NotaFiscalId;
                var repoI = new RepositorioBase<NotaFiscalItemDTO>(new BancoDados());
                var buscaItens = "SELECT * FROM NotaFiscalItem\r\n" +
                               "INNER JOIN Produto ON (Produto.pro_id = NotaFiscalItem.pro_id)        \r\n" +
                               "WHERE NotaFiscalItem.NotaFiscalId = " + NotaFiscalId.ToString();
                var repoP = new RepositorioBase<NotaFiscalFormaPgtoDTO>(new BancoDados());
                var buscaPgto = "SELECT NotaFiscalFormaPgto.fpg_id, FormaPagamento.fpg_descricao,\r\n" +
                                        "NotaFiscalFormaPgto.cpg_id, CondicaoPagamento.cpg_descricao,\r\n" +
                                        "NotaFiscalFormaPgto.nfp_valor,\r\n" +
                                        "COALESCE(NotaFiscalFormaPgto.nfp_valortroco,0) as nfp_valortroco,\r\n" +
                                        "(NotaFiscalFormaPgto.nfp_valor - COALESCE(NotaFiscalFormaPgto.nfp_valortroco, 0)) AS nfp_valorliquido,\r\n" +
										"IntegraPagto.imp_autorizacao, IntegraPagto.imp_idintegracao\r\n" +
                                   "FROM NotaFiscalFormaPgto\r\n" +
                                   "LEFT JOIN FormaPagamento ON (FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id) \r\n" +
                                   "LEFT JOIN CondicaoPagamento ON (CondicaoPagamento.cpg_id = NotaFiscalFormaPgto.cpg_id) \r\n" +
								   "LEFT JOIN IntegraPagto ON (IntegraPagto.Id = NotaFiscalFormaPgto.IntegraPagtoId)\r\n" +
                                   "WHERE NotaFiscalFormaPgto.NotaFiscalId = " + NotaFiscalId;

                // DefaultIfEmpty(null).First() yields null when the id has no row, so the JSON
                // becomes an empty array instead of an exception.
                var nf = repNf.ComandoSql(buscarNf).DefaultIfEmpty(null).First();
                var nfList = new List<BuscarNotaFiscalDTO>();

                if (nf != null)
                {
                    nf.ItensNf = new List<NotaFiscalItemDTO>();
                    nf.FormaPgto = new List<NotaFiscalFormaPgtoDTO>();
                    var buscaItem = repoI.ComandoSql(buscaItens);
                    foreach (var item in buscaItem)
                    {
                        if (item.nfi_valordesconto.HasValue)
                        {
                            // The discount is subtracted after rounding quantity times unit price.
                            // For example, 2 × 10.00 gives 20.00, and a discount of 1.50 leaves a
                            // total of 18.50.
                            item.total = (ValorHelper.Arredondar((item.nfi_qtde * item.nfi_valorunitario), 2, 5) - (item.nfi_valordesconto.Value));
                        }
                        else
                        {
                            item.total = ValorHelper.Arredondar((item.nfi_qtde * item.nfi_valorunitario), 2, 5);
                        }

                        // The item's CST is exposed under cst_id, copied from nig_cst.
                        item.cst_id = item.nig_cst;

                        // Only items with a grade id get an attribute list. Each modality found
                        // for that grade becomes one AtributosProdutoDTO carrying its id and
                        // description.
                        if (item.prg_id != null)
                        {
                            item.atributos = new List<AtributosProdutoDTO>();
                            var repoPm = new RepositorioBase<AtributosProdutoDTO>(new BancoDados());
                            var buscaPm = "SELECT ModalidadeGrade.mgp_id, ModalidadeGrade.mgp_descricao\r\n" +
                                        "FROM ModalidadeGrade\r\n" +
                                        "INNER JOIN ProdutoModalidadeGrade ON (ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id) \r\n" +
                                        "WHERE ProdutoModalidadeGrade.prg_id = " + item.prg_id;

                            var modalidades = repoPm.ComandoSql(buscaPm).ToList();
                            foreach (var modalidade in modalidades)
                            {
                                var atributo = new AtributosProdutoDTO();
                                atributo.mgp_id = modalidade.mgp_id;
                                atributo.mgp_descricao = modalidade.mgp_descricao;
                                item.atributos.Add(atributo);
                            }
                        }
                        nf.ItensNf.Add(item);
                    }

                    var repoPcl = new RepositorioBase<ParcelaNotaDTO>(new BancoDados());
                    // Payment lines come with troco defaulting to 0, so nfp_valorliquido is
                    // nfp_valor minus troco. For example, 50.00 paid with 7.50 change gives 42.50.
                    var buscaPagt = repoP.ComandoSql(buscaPgto);
                    foreach (var pgto in buscaPagt)
                    {
                        pgto.parcelas = new List<ParcelaNotaDTO>();
                        var repo = new RepositorioBase<ContaPagarReceber>(new BancoDados());
                        var repoParcela = new RepositorioBase<Parcela>(new BancoDados());
                        // The receivable is looked up by the note id, not by the payment, so every
                        // payment line of the sale gets the same installment list.
                        var buscarCpr = repo.Buscar(cpr => cpr.NotaFiscalId == NotaFiscalId);
                        // A sale with no receivable leaves parcelas as an empty list.
                        if (buscarCpr != null)
                        {
                            string buscar = "Select * from Parcela where ContaPagarReceberId = " + buscarCpr.Id;
                            foreach (var parcela in repoPcl.ComandoSql(buscar))
                            {
                                // Installment fields read under prc_ names are copied to the names
                                // the caller's JSON uses: number, due date as dataPagamento, and
                                // value.
                                parcela.pcl_numeroparcela = parcela.prc_numeroparcela;
                                parcela.dataPagamento = parcela.prc_datavencimento;
                                parcela.valorParcela = parcela.prc_valor;
                                pgto.parcelas.Add(parcela);
                            }
                        }
                        nf.FormaPgto.Add(pgto);
                    }
                    nfList.Add(nf);
                }
                return JsonConvert.SerializeObject(nfList);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string downloadXML(string chave)
        {
            var repoXml = new RepositorioBase<XmlNfe>(new BancoDados());
            var repoXmlLocal = new RepositorioBase<LocalConfigNFe>(new BancoDados());

            // Returns a plain message instead of the XML when no stored document matches the key.
            var xml = repoXml.Buscar(x => x.xml_chave == chave);

            string xmlString = "";
            if (xml == null)
            {
                return "XML não encontrado!";
            }
            // A null compression flag is handled like false, and the bytes are decoded as UTF-8.
            if (xml.xml_compactado != null)
            {
                if (xml.xml_compactado.Value)
                {
                    xmlString = NFeHelper.Unzip(xml.xml_arquivo);
                }
                else
                {
                    xmlString = System.Text.Encoding.UTF8.GetString(xml.xml_arquivo);
                }
            }
            else
            {
                xmlString = System.Text.Encoding.UTF8.GetString(xml.xml_arquivo);
            }

            try
            {
                // The target folder is fixed and is created on first use.
                var pathString = @"c:\tempNfce";
                if (!System.IO.Directory.Exists(pathString))
                {
                    System.IO.Directory.CreateDirectory(pathString);
                }
                // The file is named Nfce plus the access key with a .txt extension, so saving
                // again for the same key overwrites the earlier file.
                System.IO.StreamWriter file = new System.IO.StreamWriter(@"c:\tempNfce\Nfce" + xml.xml_chave + ".txt");
                file.WriteLine(xmlString);
                file.Close();

                // The OK| prefix marks success. The failure message below has no prefix, so
                // callers can split on the bar.
                return "OK|Download do XML efetuado com sucesso em " + @"c:\tempNfce" + ".";

            }
            catch (Exception)
            {
                return "Não foi possível efetuar o download do XML";
            }
        }

        public string RetornaNumeroCupom()
        {
            // Returns the coupon number held in the static Program.numeroCupom, without reading
            // the database.
            return Program.numeroCupom;
        }

        /// <summary>
        /// Always returns true once the item is queued. A missing key makes Buscar return null, and
        /// xmlDocumento then throws before the return.
        /// </summary>
        public bool EnviaXmlDocumento(string chave)
        {
            var repositorioXml = new RepositorioBase<XmlNfe>(new BancoDados());
            var xmlDocumento = repositorioXml.Buscar(nf => nf.xml_chave == chave);

            string conteudoXml = "";

            // Comparing with true treats a null flag as uncompressed, the same as downloadXML.
            if (xmlDocumento.xml_compactado == true)
            {
                conteudoXml = NFeHelper.Unzip(xmlDocumento.xml_arquivo);
            }
            else
            {
                conteudoXml = System.Text.Encoding.UTF8.GetString(xmlDocumento.xml_arquivo);
            }


            MelbeTro.Domain.DTO.NFe.IncluirXmlNfeDTO envioXml = new MelbeTro.Domain.DTO.NFe.IncluirXmlNfeDTO();

            envioXml.chaveNfe = chave;
            envioXml.xmlDistribuicaoNfe = conteudoXml;

            // The key and decoded XML go to EnviarApi, which queues and sends them. The result of
            // that send does not change the return value.
            EnviarApi(envioXml);

            return true;

        }

        public void EnviarApi(MelbeTro.Domain.DTO.NFe.IncluirXmlNfeDTO dados)
        {
            // The DTO is serialized and wrapped as a pending sync record for the
            // Nfe/IncluirXmlBaseDados endpoint, sent with POST and tagged xml.
            SincronizaDadosAppService snapp = new SincronizaDadosAppService();
            var json = JsonConvert.SerializeObject(dados);
            var env = new SincronizacaoDadosPendentes("Nfe/IncluirXmlBaseDados", "POST", json, "xml");

            // Incluir runs first and Enviar is then given env.Id, so the record is stored before a
            // send is attempted.
            snapp.Incluir(env);
            snapp.Enviar(env.Id);
        }

    }
}
