/*
 * Prints sales receipts for an NFC-e sale on the desktop point of sale. ImprimirNFCe loads a
 * stored note and its saved XML and prints the DANFE through DanfeAppService. When no XML is
 * stored, it falls back to imprimeDAV, which prints a non-fiscal sale document line by line
 * through the spooler. The private Imprimir prints straight from an in-memory NFe and the
 * authorization reply. All three paths read the company parameters the same way to decide how many
 * copies to print. They also use the shared `local`, `empresa`, `pdvAppService` and `valorTroco`
 * members of the class.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Protocolo;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Entidades;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        /// <summary>
        /// Builds the whole D.A.V. (sale auxiliary document) as a list of spooler lines from the
        /// note with this id. Header, customer, items, totals and payments are appended in print
        /// order. The list is then sent to the printer once or more, depending on the company
        /// parameters.
        /// </summary>
        public void imprimeDAV(int id)
        {
            var notaRepository = new RepositorioBase<NotaFiscal>(new BancoDados());
            var vendedorRepository = new RepositorioBase<Vendedor>(new BancoDados());

            var dadosNota = notaRepository.BuscarPorId(id);

            var dadosVendedor = vendedorRepository.Buscar(v => v.ven_id == dadosNota.ven_id);

            var impressao = new ImpressaoNaoFiscalSpooler();
            var lista = new List<LinhaImpressaoSpooler>();

            // The logo is always the first entry, so it prints above the store header.
            var imgLogomarca = pdvAppService.retornarLogomarca();

            lista.Add(new LinhaImpressaoSpooler(imgLogomarca));

            var cnpj = new MelbeTro.Domain.ValueObjects.CNPJ(local.loc_cnpj);

            lista.Add(new LinhaImpressaoSpooler(""));
            lista.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));
            // The store's own trade name wins; the company trade name is used only when the store
            // has none.
            if (!string.IsNullOrEmpty(local.loc_nomefantasia))
            {
                lista.Add(new LinhaImpressaoSpooler(local.loc_nomefantasia));
            }
            else
            {
                lista.Add(new LinhaImpressaoSpooler(empresa.emp_nomefantasia));
            }
            lista.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
            lista.Add(new LinhaImpressaoSpooler("Rua: " + local.loc_logradouro + ", Numero: " + local.loc_numeroestabelecimento + ", " + local.loc_complemento));
            lista.Add(new LinhaImpressaoSpooler(" Bairro: " + local.loc_bairro + " Cidade: " + local.loc_cidade + " - " + local.loc_uf));
            lista.Add(new LinhaImpressaoSpooler(" Fone: " + local.loc_telefone));

            // The centralizado entries are added between text blocks rather than as text lines, so
            // their position in the list sets where the layout changes.
            lista.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado));
            lista.Add(new LinhaImpressaoSpooler(""));
            lista.Add(new LinhaImpressaoSpooler("D.A.V - Documento Auxiliar de Venda"));
            lista.Add(new LinhaImpressaoSpooler(""));
            lista.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado));
            lista.Add(new LinhaImpressaoSpooler("NÃO É DOCUMENTO FISCAL"));
            lista.Add(new LinhaImpressaoSpooler("Não é válido como garantia de mercadoria"));
            lista.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado));
            lista.Add(new LinhaImpressaoSpooler("Nº Documento: " + dadosNota.ntf_numero + " Data/Hora: " + dadosNota.ntf_datainclusao.ToString("dd/MM/yy HH:mm")));

            if (!string.IsNullOrEmpty(dadosNota.ntf_nomedest))
            {
                // A long customer name is split by QuebrarPalavras, and each piece becomes its own
                // printed line.
                var linhasCliente = DataHelpers.QuebrarPalavras("Cliente: " + dadosNota.ntf_nomedest);

                foreach (var linhaCliente in linhasCliente)
                {
                    lista.Add(new LinhaImpressaoSpooler(linhaCliente.Value, null, System.Drawing.StringFormatFlags.DisplayFormatControl));
                }
            }
            if (!string.IsNullOrEmpty(dadosNota.ntf_cnpjcpfdest))
            {
                lista.Add(new LinhaImpressaoSpooler("CPF/CNPJ: " + dadosNota.ntf_cnpjcpfdest, null, System.Drawing.StringFormatFlags.DisplayFormatControl));
            }

            // The seller line is added only when the note has a seller, so dadosVendedor is read
            // only in that case.
            if (dadosNota.ven_id != null)
            {
                lista.Add(new LinhaImpressaoSpooler("Vendedor: " + dadosVendedor.ven_nome, null, System.Drawing.StringFormatFlags.DisplayFormatControl));
            }

            var notaFiscalItemRepository = new RepositorioBase<NotaFiscalItem>(new BancoDados());
            var produtoRepository = new RepositorioBase<Produto>(new BancoDados());

            // Items are ordered by nfi_numeroitem so they print in the order they appear on the
            // note.
            var notasFiscalItem = notaFiscalItemRepository.Consultar<NotaFiscalItem>(i => i.NotaFiscalId == id).OrderBy("nfi_numeroitem").ToList();

            lista.Add(new LinhaImpressaoSpooler(""));
            lista.Add(new LinhaImpressaoSpooler("COD      PRODUTO", null, StringFormatFlags.DisplayFormatControl));
            // Column header for the value line under each product; it uses the same right-to-left
            // flag as the item value lines below.
            lista.Add(new LinhaImpressaoSpooler("QTD    Vlr. Unit.  Desc.   Vlr. TOTAL", null, StringFormatFlags.DirectionRightToLeft));

            foreach (var item in notasFiscalItem)
            {
                var prod = produtoRepository.BuscarPorId(item.pro_id);

                // Product code is left-padded to 8 characters so descriptions line up under the
                // "PRODUTO" heading.
                lista.Add(new LinhaImpressaoSpooler(prod.pro_codigo.ToString().PadLeft(8, ' ') + " " + prod.pro_descricao, null, StringFormatFlags.DisplayFormatControl));
                var valorTotal = item.nfi_valorunitario * item.nfi_qtde;
                // The fields are joined in the reverse of the header's column order: net total,
                // discount, unit price, "X", quantity. For example, unit 2.50, quantity 4 and
                // discount 1.00 give 10.00 - 1.00 = "9.00" padded to 12, then "1.00" padded to 8,
                // then "2.50" padded to 8, then " X 4". A missing discount counts as 0.
                lista.Add(new LinhaImpressaoSpooler((valorTotal - (item.nfi_valordesconto ?? 0)).ToString("0.00").PadRight(12, ' ') + "  " + (item.nfi_valordesconto ?? 0).ToString("0.00").PadRight(8, ' ') + "   " + item.nfi_valorunitario.ToString("0.00").PadRight(8, ' ') + " X " + item.nfi_qtde.ToString().PadRight(6, ' '), null, StringFormatFlags.DirectionRightToLeft));
            }
            lista.Add(new LinhaImpressaoSpooler(""));
            lista.Add(new LinhaImpressaoSpooler("VALOR TOTAL R$ " + dadosNota.ntf_valortotal.ToString("0.00"), null, StringFormatFlags.DirectionRightToLeft));
            lista.Add(new LinhaImpressaoSpooler("FORMAS DE PAGAMENTO"));
            lista.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado));

            var notaFiscalFormaPgtoRepository = new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados());
            var formaPagamentoRepository = new RepositorioBase<Data.Local.Entidades.FormaPagamento>(new BancoDados());

            var nfFormaPagtoList = notaFiscalFormaPgtoRepository.Consultar<NotaFiscalFormaPgto>(i => i.NotaFiscalId == id).ToList();

            // Change is summed over all payment rows, with 0 passed as the fallback to
            // CheckDecimal, and printed once after them.
            decimal nfpTroco = 0;

            foreach (var item in nfFormaPagtoList)
            {
                nfpTroco += CheckValue.CheckDecimal(item.nfp_valortroco, 0);
                var fpg = formaPagamentoRepository.BuscarPorId(item.fpg_id);
                // Each payment description is completed to 42 characters by CompletarTexto, then
                // "R$" and the amount left-padded to 8, so the amounts form a column.
                lista.Add(new LinhaImpressaoSpooler(TextoHelper.CompletarTexto(item.fpg_descricao.ToString(), 42) + "R$" + item.nfp_valor.ToString("0.00").PadLeft(8, ' '), null, StringFormatFlags.DisplayFormatControl));
            }

            // A Troco line is added only when the summed change is positive.
            if (nfpTroco > 0)
            {
                lista.Add(new LinhaImpressaoSpooler(TextoHelper.CompletarTexto("Troco", 42) + "R$" + nfpTroco.ToString("0.00").PadLeft(8, ' '), null, StringFormatFlags.DisplayFormatControl));
            }
            lista.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado));
            lista.Add(new LinhaImpressaoSpooler("É vedada a autenticação deste documento"));
            lista.Add(new LinhaImpressaoSpooler(""));
            lista.Add(new LinhaImpressaoSpooler(""));

            ParametrosEmpresaAppService appServiceParametros = new ParametrosEmpresaAppService();

            var parametrosDavls = appServiceParametros.RetornaDadosParametrosEmpresa();

            // With no parameter record, or no D.A.V. print setting, one copy is printed.
            if (parametrosDavls == null || !parametrosDavls.par_impressaodavls.HasValue)
            {
                impressao.Imprimir(lista);
                return;
            }

            // Only the two listed settings print; any other value prints nothing. The copy count
            // runs from 1 to par_viasimpressaodavls, so a value of 0 prints no copies. Under
            // Imprimir, a null count prints one copy.
            switch ((ImpressaoComprovantes)parametrosDavls.par_impressaodavls.Value)
            {
                case ImpressaoComprovantes.Imprimir:
                    if (parametrosDavls.par_viasimpressaodavls != null)
                    {
                        for (int i = 1; i <= parametrosDavls.par_viasimpressaodavls.Value; i++)
                        {
                            impressao.Imprimir(lista);
                        }
                        return;
                    }
                    impressao.Imprimir(lista);
                    break;
                case ImpressaoComprovantes.NaoImprimir:
                    if (parametrosDavls.par_viasimpressaodavls != null)
                    {
                        for (int i = 1; i <= parametrosDavls.par_viasimpressaodavls.Value; i++)
                        {
                            impressao.Imprimir(lista);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reprints the fiscal receipt of a stored note. If no saved XML is found for the note's
        /// access key, it prints the D.A.V. instead. A note id that does not exist returns without
        /// printing.
        /// </summary>
        public void ImprimirNFCe(int IdNotaFiscal)
        {
            string vendedor = null;
            var notafiscalRepository = new RepositorioBase<NotaFiscal>(new BancoDados());
            var xmlNfeRepository = new RepositorioBase<XmlNfe>(new BancoDados());

            var vendedorRepository = new RepositorioBase<Vendedor>(new BancoDados());

            var nota = notafiscalRepository.Buscar(n => n.Id == IdNotaFiscal);

            if (nota == null)
                return;

            if (nota.ven_id != null)
            {
                var idVendedor = nota.ven_id;
                // The null-conditional leaves the seller name null when the seller record is
                // missing; the DANFE is then built without a name.
                vendedor = vendedorRepository.Buscar(v => v.ven_id == idVendedor)?.ven_nome;
            }

            // The saved XML is found by the note's NF-e access key, not by the note id.
            var xmlNfe = xmlNfeRepository.Buscar(x => x.xml_chave == nota.ntf_chavenfe);

            string xml = null;

            if (xmlNfe != null)
            {
                // The stored bytes are unzipped only when xml_compactado is true. When it is false
                // or null, they are read directly as UTF-8 text.
                if (xmlNfe.xml_compactado.HasValue)
                    if (xmlNfe.xml_compactado.GetValueOrDefault())
                        xml = NFeHelper.Unzip(xmlNfe.xml_arquivo);
                    else
                        xml = System.Text.Encoding.UTF8.GetString(xmlNfe.xml_arquivo);
                else
                    xml = System.Text.Encoding.UTF8.GetString(xmlNfe.xml_arquivo);
            }

            if (xml == null)
            {
                imprimeDAV(IdNotaFiscal);
                return;
            }

            var nfe = new nfeProc();

            // An offline-contingency XML holds a bare NFe with no authorization protocol, so it is
            // wrapped in an empty nfeProc. Any other stored XML is parsed as a full nfeProc.
            if (xmlNfe.xml_contingenciaoffline == true)
            {
                var nfeXml = FuncoesXml.XmlStringParaClasse<NFe>(xml);
                nfe.NFe = nfeXml;
            }
            else
            {
                nfe = FuncoesXml.XmlStringParaClasse<nfeProc>(xml);
            }

            // Buscando informações de configuração Danfe
            var empresaRepository = new RepositorioBase<Empresa>(new BancoDados());
            var empresa = empresaRepository.BuscarPorId(Program.CodigoEmpresa);

            // Implementação Logo
            var logoMarca = pdvAppService.retornarLogomarcaEmBytes();

            configNfe = _localConfigRepository.Buscar(c => c.loc_id == local.loc_id);

            // Both normal and contingency item details are set to two lines per item, and the logo
            // bytes are passed in.
            var configDanfe = new ConfiguracaoDanfeNfce(NfceDetalheVendaNormal.DuasLinhas, NfceDetalheVendaContigencia.DuasLinhas, null, logoMarca, true);


            var danfeAppService = new DanfeAppService(nfe, configDanfe, vendedor);

            ParametrosEmpresaAppService appServiceParametros = new ParametrosEmpresaAppService();

            var parametrosNfce = appServiceParametros.RetornaDadosParametrosEmpresa();

            // Printing follows the same parameter rules as the D.A.V., but reads the NFC-e
            // settings. The first argument is true only for FS-DA contingency emission. The change
            // comes from this instance's valorTroco, not from the stored note.
            if (parametrosNfce == null || !(parametrosNfce.par_impressaonfce.HasValue))
            {
                danfeAppService.Imprimir(nfe.NFe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, null, vendedor);
                return;
            }

            switch ((ImpressaoComprovantes)parametrosNfce.par_impressaonfce.Value)
            {
                case ImpressaoComprovantes.Imprimir:
                    if (parametrosNfce.par_viasimpressaonfce != null)
                    {
                        for (int i = 1; i <= parametrosNfce.par_viasimpressaonfce.Value; i++)
                        {
                            danfeAppService.Imprimir(nfe.NFe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, null, vendedor);
                        }
                        return;
                    }
                    danfeAppService.Imprimir(nfe.NFe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, null, vendedor);
                    break;
                case ImpressaoComprovantes.NaoImprimir:
                    if (parametrosNfce.par_viasimpressaonfce != null)
                    {
                        for (int i = 1; i <= parametrosNfce.par_viasimpressaonfce.Value; i++)
                        {
                            danfeAppService.Imprimir(nfe.NFe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, null, vendedor);
                        }
                        return;
                    }
                    danfeAppService.Imprimir(nfe.NFe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, null, vendedor);
                    break;
            }
        }

        /// <summary>
        /// Prints the DANFE right after emission from the NFe object in memory, paired with the
        /// authorization reply. The payment list and change are passed through to DanfeAppService
        /// unchanged.
        /// </summary>
        private void Imprimir(NFe nfe, retEnviNFe retornoNFCe, decimal valorTroco = 0, List<object> formaPagamento = null, long? IdVendedor = null)
        {
            string vendedor = null;

            if (IdVendedor != null)
            {
                var vendedorReporitory = new RepositorioBase<Vendedor>(new BancoDados());
                vendedor = vendedorReporitory.Buscar(v => v.ven_id == IdVendedor).ven_nome;
            }

            var nfeProc = new nfeProc();

            nfeProc.NFe = nfe;

            // Outside FS-DA contingency, the receipt time and protocol number are copied from the
            // first protNFe of the reply. That reply must then be non-null and hold at least one
            // protocol. In FS-DA contingency, no protocol is attached.
            if (nfe.infNFe.ide.tpEmis != TipoEmissao.Contigencia_FSDA)
            {
                var protNfe = new protNFe();
                protNfe.infProt.dhRecbto = retornoNFCe.protNFe[0].infProt.dhRecbto;
                protNfe.infProt.nProt = retornoNFCe.protNFe[0].infProt.nProt;

                nfeProc.protNFe = protNfe;

            }

            var empresaRepository = new RepositorioBase<Empresa>(new BancoDados());
            var empresa = empresaRepository.BuscarPorId(Program.CodigoEmpresa);

            // Implementação Logo
            var logoMarca = pdvAppService.retornarLogomarcaEmBytes();

            var configDanfe = new ConfiguracaoDanfeNfce(NfceDetalheVendaNormal.DuasLinhas, NfceDetalheVendaContigencia.DuasLinhas, null, logoMarca, true);

            var danfeAppService = new DanfeAppService(nfeProc, configDanfe, vendedor);

            ParametrosEmpresaAppService appServiceParametros = new ParametrosEmpresaAppService();

            var parametrosNfce = appServiceParametros.RetornaDadosParametrosEmpresa();

            // No parameter record, or no NFC-e print setting, means a single copy. Otherwise, the
            // copy count from par_viasimpressaonfce is used the same way as in ImprimirNFCe.
            if (parametrosNfce == null || !(parametrosNfce.par_impressaonfce.HasValue))
            {
                danfeAppService.Imprimir(nfe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, formaPagamento, vendedor);
                return;
            }

            switch ((ImpressaoComprovantes)parametrosNfce.par_impressaonfce.Value)
            {

                case ImpressaoComprovantes.Imprimir:
                    if (parametrosNfce.par_viasimpressaonfce != null)
                    {
                        for (int i = 1; i <= parametrosNfce.par_viasimpressaonfce.Value; i++)
                        {
                            danfeAppService.Imprimir(nfe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, formaPagamento, vendedor);
                        }
                        return;
                    }
                    danfeAppService.Imprimir(nfe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, formaPagamento, vendedor);
                    break;
                case ImpressaoComprovantes.NaoImprimir:
                    if (parametrosNfce.par_viasimpressaonfce != null)
                    {
                        for (int i = 1; i <= parametrosNfce.par_viasimpressaonfce.Value; i++)
                        {
                            danfeAppService.Imprimir(nfe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, formaPagamento, vendedor);
                        }
                        return;
                    }
                    danfeAppService.Imprimir(nfe.infNFe.ide.tpEmis.Equals(TipoEmissao.Contigencia_FSDA), valorTroco, formaPagamento, vendedor);
                    break;
            }
        }

        /// <summary>
        /// Reports that this document class handles only NFC-e; every other document type returns
        /// false.
        /// </summary>
        public override bool TipoDocFiscal(TipoDocumentoFiscal documento)
        {
            return documento == TipoDocumentoFiscal.NFCe
                ? true
                : false;
        }
    }
}
