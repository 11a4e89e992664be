/*
 * Builds the printed proof of a gift voucher in two forms and also sends vouchers to the server
 * and looks them up. GerarComprovante renders a small PDF with a Code 128 barcode and returns it
 * as base64. GerarComprovanteParaImpressoraNaoFiscal sends the same data as text lines to a
 * non-fiscal printer spooler. Both read the PDV, company, location, voucher and optional client
 * from local repositories. The two Enviar methods serialize a payload, store it as a pending sync
 * record and send it at once. BuscarValePresente returns a voucher as JSON, with its value reduced
 * by the movements that were not reversed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.DTO;

using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Linq.Expressions;
using System.IO;
using MelbeTro.PDV.Desktop.Util;
using System.Globalization;
using Newtonsoft.Json;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class AntecipacaoClienteFornecedorAppService
    {
        /// <summary>
        /// Replaced on every GerarComprovante call and used only between that call's Open and
        /// Close, so nothing carries over from one proof to the next.
        /// </summary>
        iTextSharp.text.Document DocumentoPdf;
        /// <summary>
        /// These values are passed as the iTextSharp font style: 0 is normal and 3 combines bold
        /// and italic.
        /// </summary>
        int TextoRegular = 0;
        int TextoNegrito = 3;

        /// <summary>
        /// Expects a stored voucher with this code. The code must also be numeric and fit in a
        /// long, because the barcode is built from Convert.ToInt64 of it. Every repository gets its
        /// own new BancoDados instance.
        /// </summary>
        public string GerarComprovante(string codigoValePresente)
        {
            PdvAppService pdvService = new PdvAppService();

            MelbeTro.Data.Local.Entidades.Pdv dadosPdv = pdvService.RetornaDadosPdv();

            RepositorioBase<Empresa> repositorioEmpresa = new RepositorioBase<Empresa>(new BancoDados());
            var emp = repositorioEmpresa.BuscarPorId(dadosPdv.emp_id);

            RepositorioBase<LocaisEmpresa> repositorioLocaisEmpresa = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var loc = repositorioLocaisEmpresa.BuscarPorId(dadosPdv.loc_id);

            RepositorioBase<MelbeTro.Data.Local.Entidades.AntecipacaoClienteFornecedor> repositorioAntecipacaoMovimento = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
            MelbeTro.Data.Local.Entidades.AntecipacaoClienteFornecedor dadosValePresente = null;
            dadosValePresente = repositorioAntecipacaoMovimento.Buscar(acf => acf.acf_codigovalepresente == codigoValePresente);

            RepositorioBase<MelbeTro.Data.Local.Entidades.Cliente> repositorioCliente = new RepositorioBase<MelbeTro.Data.Local.Entidades.Cliente>(new BancoDados());
            RepositorioBase<MelbeTro.Data.Local.Entidades.ClienteEndereco> repositorioEndereco = new RepositorioBase<MelbeTro.Data.Local.Entidades.ClienteEndereco>(new BancoDados());
            MelbeTro.Data.Local.Entidades.Cliente dadosCliente = null;

            // The "DE:" line appears only when the voucher is linked to a person and that person
            // is found as a client; otherwise paragrafoDe stays an empty paragraph.
            if (dadosValePresente.pes_id != null)
            {
                dadosCliente = repositorioCliente.Buscar(cli => cli.pes_id == dadosValePresente.pes_id);
            }

            // The PDF is written into memory, never to disk, and read back as bytes at the end.
            var stream = new MemoryStream();

            // The page is 314 by 504 points, about 11 by 18 cm, with 20-point margins on every
            // side.
            DocumentoPdf = new Document(new iTextSharp.text.Rectangle(314f, 504f));
            DocumentoPdf.SetMargins(20, 20, 20, 20);
            DocumentoPdf.AddCreationDate();

            // The writer must be bound to the document before Open. It is also passed to
            // GerarCodigoDeBarras, because the barcode image is drawn through this writer's
            // content.
            PdfWriter writer = PdfWriter.GetInstance(DocumentoPdf, stream);

            DocumentoPdf.Open();

            // The table has a single column, so the two cells added later stack vertically: logo
            // first, then the text block, whatever their names suggest.
            PdfPTable tabelaDados = new PdfPTable(1);
            tabelaDados.SpacingBefore = 1;
            tabelaDados.WidthPercentage = 80;
            tabelaDados.DefaultCell.FixedHeight = 80;
            tabelaDados.HorizontalAlignment = Element.ALIGN_LEFT;

            PdfPCell celulaPrincipal = new PdfPCell();
            PdfPCell celulaDireita = new PdfPCell();

            celulaDireita.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
            var imageCell = pdvService.retornarLogomarcaPDF();

            celulaDireita.AddElement(imageCell);

            Paragraph paragrafoVale = new Paragraph("VALE PRESENTE", new iTextSharp.text.Font(FonteVale, 8, TextoNegrito));

            PdfPCell celulaEsquerda = new PdfPCell();
            Paragraph paragrafoEmpresa = new Paragraph(emp.emp_razaosocial, new iTextSharp.text.Font(FonteVale, 8, TextoNegrito));
            Paragraph paragrafoEndereco = new Paragraph(loc.loc_logradouro.Trim() + ", " + loc.loc_numeroestabelecimento, new iTextSharp.text.Font(FonteVale, 8, TextoRegular));
            Paragraph paragrafoBairroCep = new Paragraph(loc.loc_bairro + " - " + loc.loc_cep, new iTextSharp.text.Font(FonteVale, 8, TextoRegular));
            Paragraph paragrafoCidadeUf = new Paragraph(loc.loc_cidade.Trim() + " - " + loc.loc_uf, new iTextSharp.text.Font(FonteVale, 8, TextoRegular));
            Paragraph paragrafoLinhaBranco = new Paragraph("");
            Paragraph paragrafoDe = new Paragraph("");

            if (dadosCliente != null)
            {
                paragrafoDe = new Paragraph("DE: " + dadosCliente.pes_nome, new iTextSharp.text.Font(FonteVale, 8, TextoRegular));
            }

            Paragraph paragrafoPara = new Paragraph("PARA: " + dadosValePresente.acf_nomepresenteado, new iTextSharp.text.Font(FonteVale, 8, TextoRegular));
            Paragraph paragrafoGerado = new Paragraph("GERADO EM: " + dadosValePresente.acf_datalancamento.Date.ToString("dd/MM/yyyy"), new iTextSharp.text.Font(FonteVale, 8, TextoRegular));

            // Formats with the Brazilian culture regardless of the machine's settings, so 1234.5
            // prints as "R$ 1.234,50".
            string valorVale = String.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:C}", dadosValePresente.acf_valor);
            Paragraph paragrafoValor = new Paragraph("VALOR: " + valorVale, new iTextSharp.text.Font(FonteVale, 10, TextoRegular));
            Paragraph paragrafoObservacao = new Paragraph("OBS:" + dadosValePresente.acf_observacao, new iTextSharp.text.Font(FonteVale, 8, TextoRegular));

            PdfPTable tabelaImpressaoBarcode = new PdfPTable(1);

            tabelaImpressaoBarcode.SpacingBefore = 1;
            tabelaImpressaoBarcode.WidthPercentage = 80;
            tabelaImpressaoBarcode.DefaultCell.FixedHeight = 80;
            tabelaImpressaoBarcode.HorizontalAlignment = Element.ALIGN_LEFT;

            PdfPCell celulaBarCode = new PdfPCell();
            // The barcode encodes the numeric value with "000" in front, while the text under it
            // shows the stored code split into groups of four.
            celulaBarCode.AddElement(GerarCodigoDeBarras(writer, Convert.ToInt64(dadosValePresente.acf_codigovalepresente)));
            Paragraph paragrafoChaveAcesso = new Paragraph(TratarChaveAcesso(Convert.ToString(dadosValePresente.acf_codigovalepresente)), new iTextSharp.text.Font(FonteVale, 8, TextoRegular));
            celulaBarCode.AddElement(paragrafoChaveAcesso);

            celulaEsquerda.AddElement(paragrafoVale);
            celulaEsquerda.AddElement(paragrafoEmpresa);
            celulaEsquerda.AddElement(paragrafoEndereco);
            celulaEsquerda.AddElement(paragrafoBairroCep);
            celulaEsquerda.AddElement(paragrafoCidadeUf);
            celulaEsquerda.AddElement(paragrafoLinhaBranco);
            celulaEsquerda.AddElement(paragrafoDe);
            celulaEsquerda.AddElement(paragrafoPara);
            celulaEsquerda.AddElement(paragrafoGerado);
            celulaEsquerda.AddElement(paragrafoValor);
            celulaEsquerda.AddElement(paragrafoObservacao);

            // The order of AddCell sets the vertical order on the page: logo cell, then data cell.
            tabelaDados.AddCell(celulaDireita);
            tabelaDados.AddCell(celulaEsquerda);

            tabelaImpressaoBarcode.AddCell(celulaBarCode);

            DocumentoPdf.Add(tabelaDados);
            DocumentoPdf.Add(tabelaImpressaoBarcode);
            // Close finishes the PDF so that the bytes are complete. MemoryStream.ToArray still
            // works even if closing the document also closed the stream.
            DocumentoPdf.Close();
            
            // The caller receives the whole PDF as one base64 string.
            return Convert.ToBase64String(stream.ToArray());
        }

        /// <summary>
        /// Makes a Code 128 image from idVale with three leading zeros. For example, 4521 is
        /// encoded as "0004521". Font = null leaves out the printed digits under the bars, and the
        /// null colors keep the library defaults. The image is scaled to 10 points high; its width
        /// is unchanged.
        /// </summary>
        public Image GerarCodigoDeBarras(iTextSharp.text.pdf.PdfWriter writer, long idVale)
        {
            iTextSharp.text.pdf.Barcode128 barCode = new iTextSharp.text.pdf.Barcode128();
            barCode.CodeType = iTextSharp.text.pdf.Barcode.CODE128;
            barCode.Code = "000" + idVale.ToString();
            barCode.Font = null;
            PdfContentByte cb = new PdfContentByte(writer);

            iTextSharp.text.Image img = barCode.CreateImageWithBarcode(cb, null, null);
            img.ScaleAbsoluteHeight(10);
           
            return img;
        }

        /// <summary>
        /// Inserts a space after every group of four characters. The extra i + 1 skips the space
        /// just inserted. Trace for "123456": at i=4 it becomes "1234 56", then i is 9, which is
        /// past length 7, so the loop stops. For "12345678" the result is "1234 5678 ", because at
        /// i=9 the length is 9 and a trailing space is added.
        /// </summary>
        public string TratarChaveAcesso(string ChaveAcesso)
        {
            for (int i = 4; i <= ChaveAcesso.Length; i += 4)
            {
                ChaveAcesso = ChaveAcesso.Insert(i, " ");
                i = i + 1;
            }

            return ChaveAcesso;
        }

        /// <summary>
        /// Sends the command object unchanged as JSON to the IncluirValePresenteNew route. Id and
        /// the "acf_id" column name tie the pending record to the local voucher row.
        /// </summary>
        public void EnviarValePresenteNew(AntecipacaoClienteFornecedorPdvCommand dadosAntecipacao, int Id)
        {
            SincronizaDadosAppService ssaSinc = new SincronizaDadosAppService();
            var json = JsonConvert.SerializeObject(dadosAntecipacao);

            SincronizacaoDadosPendentes sdpAntecipacao = new SincronizacaoDadosPendentes("AntecipacaoClienteFornecedor/IncluirValePresenteNew", "POST", json, "AntecipacaoClienteFornecedor", Id, "acf_id", null, false, false, 0, 0);
            // Incluir runs first so the pending record is stored before Enviar is asked to send it
            // by the record's Id.
            ssaSinc.Incluir(sdpAntecipacao);
            ssaSinc.Enviar(sdpAntecipacao.Id);
        }

        /// <summary>
        /// Rebuilds the PDV payload into the older AntecipacaoClienteFornecedorDTO form with
        /// exactly one billing entry for the full voucher value, then queues and sends it like
        /// EnviarValePresenteNew. It expects fpg_id to match a stored payment form and parcelas to
        /// be non-null, even if empty, because both are used without a check.
        /// </summary>
        public void EnviarValePresenteMelbetro(AntecipacaoClienteFornecedorPdvDTO dadosAntecipacao, int Id)
        {
            PdvAppService paPDV = new PdvAppService();
            var dadosPdv = paPDV.RetornaDadosPdv();

            MelbeTro.Data.Local.Entidades.FormaPagamento fp = new FormaPagamento();
            RepositorioBase<MelbeTro.Data.Local.Entidades.FormaPagamento> repositorioFormaPagamento = new RepositorioBase<MelbeTro.Data.Local.Entidades.FormaPagamento>(new BancoDados());
            fp = repositorioFormaPagamento.Buscar(fpg => fpg.fpg_id == dadosAntecipacao.fpg_id);

            AntecipacaoClienteFornecedorDTO dto = new AntecipacaoClienteFornecedorDTO();

            dto.pes_id = dadosAntecipacao.pes_id;
            dto.acf_datalancamento = dadosAntecipacao.acf_datalancamento;
            dto.acf_datavalidade = dadosAntecipacao.acf_datavalidade;
            dto.acf_valor = dadosAntecipacao.acf_valor;
            dto.acf_codigovalepresente = dadosAntecipacao.acf_codigovalepresente;
            dto.ctg_id = null;
            dto.acf_observacao = dadosAntecipacao.acf_observacao;
            dto.acf_nomepresenteado = dadosAntecipacao.acf_nomepresenteado;
            // Every voucher sent here is recorded as an incoming entry (Entrada), and no category
            // is set.
            dto.acf_entradasaida = MelbeTro.PDV.Desktop.Enums.EntradaSaida.Entrada;

            List<FaturamentoDTO> lstFaturamento = new List<FaturamentoDTO>();

            FaturamentoDTO ftc_obj = new FaturamentoDTO();

            // For payment types 20 and 17 the account comes from the payment form itself. Any
            // other type uses the PDV's own account.
            ftc_obj.ctc_id = (fp.fpg_tipopagamento == 20 || fp.fpg_tipopagamento == 17) ? fp.ctc_id : dadosPdv.ctc_id;
            ftc_obj.nfp_id = null;
            ftc_obj.fpg_id = dadosAntecipacao.fpg_id;
            ftc_obj.cpg_id = dadosAntecipacao.cpg_id;
            ftc_obj.valor = dadosAntecipacao.acf_valor;

            List<ChequesPdvDTO> lstCheques = new List<ChequesPdvDTO>();
            ChequesPdvDTO chq_obj = new ChequesPdvDTO();

            if (dadosAntecipacao.cheques != null)
            {
                // The list holds the same cheque objects as the input, not copies.
                foreach (var cq in dadosAntecipacao.cheques)
                {
                    chq_obj = cq;
                    lstCheques.Add(chq_obj);
                }
            }

            ftc_obj.cheques = lstCheques;

            List<ParcelasPdvDTO> lstParcelas;

            RepositorioBase<MelbeTro.Data.Local.Entidades.Parcela> repositorioParcela = new RepositorioBase<MelbeTro.Data.Local.Entidades.Parcela>(new BancoDados());
            RepositorioBase<MelbeTro.Data.Local.Entidades.ContaPagarReceber> repositorioConta = new RepositorioBase<MelbeTro.Data.Local.Entidades.ContaPagarReceber>(new BancoDados());

            lstParcelas = new List<ParcelasPdvDTO>();

            // Each installment field goes through Convert, so the target DTO always gets concrete
            // DateTime, int and decimal values.
            foreach (var prc in dadosAntecipacao.parcelas)
            {
                ParcelasPdvDTO parcelaDTO = new ParcelasPdvDTO();
                parcelaDTO.prc_datavencimento = Convert.ToDateTime(prc.prc_datavencimento);
                parcelaDTO.prc_numeroparcela = Convert.ToInt32(prc.prc_numeroparcela);
                parcelaDTO.prc_valor = Convert.ToDecimal(prc.prc_valor);

                lstParcelas.Add(parcelaDTO);
            }

            ftc_obj.parcelas = lstParcelas;

            lstFaturamento.Add(ftc_obj);
            dto.faturamento = lstFaturamento;

            SincronizaDadosAppService ssaSinc = new SincronizaDadosAppService();
            var json = JsonConvert.SerializeObject(dto);

            SincronizacaoDadosPendentes sdpAntecipacao = new SincronizacaoDadosPendentes("AntecipacaoClienteFornecedor/IncluirValePresente", "POST", json, "AntecipacaoClienteFornecedor", Id, "acf_id", null, false, false, 0, 0);
            ssaSinc.Incluir(sdpAntecipacao);
            ssaSinc.Enviar(sdpAntecipacao.Id);
        }

        /// <summary>
        /// Input is a JSON-encoded string, for example "\"12345\"" with the quotes. It is decoded
        /// to 12345 before the lookup. Returns null for null or empty input, or when no voucher
        /// with that code is left unreversed.
        /// </summary>
        public string BuscarValePresente(string codigoValePresente)
        {
            if (!String.IsNullOrEmpty(codigoValePresente))
            {
                var codigoVPresente = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<string>(codigoValePresente);

                RepositorioBase<AntecipacaoClienteFornecedor> rpAntecipacao = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
                AntecipacaoClienteFornecedor antecipacaoClienteFornecedor = rpAntecipacao.Buscar(vlp => vlp.acf_codigovalepresente == codigoVPresente && vlp.acf_estornado == false);

                if (antecipacaoClienteFornecedor != null)
                {
                    decimal valorMovimento;
                    valorMovimento = 0;
                    RepositorioBase<AntecipacaoMovimento> rpAntecipacaoMovimento = new RepositorioBase<AntecipacaoMovimento>(new BancoDados());

                    // A non-zero acf_id means the voucher already has a server id, so movements
                    // are matched on it. Otherwise they are matched on the local Id through
                    // id_Antecipacao.
                    if (antecipacaoClienteFornecedor.acf_id != null && antecipacaoClienteFornecedor.acf_id != 0)
                    {
                        // ToList brings the rows into memory before summing. With no matching
                        // movements the sum is 0 and the value stays as it is.
                        valorMovimento = rpAntecipacaoMovimento.Consultar(mov => mov.acf_id == antecipacaoClienteFornecedor.acf_id && mov.anm_estornado == false).ToList().Sum(a => a.anm_valor);
                    }
                    else
                    {
                        valorMovimento = rpAntecipacaoMovimento.Consultar(mov => mov.id_Antecipacao == antecipacaoClienteFornecedor.Id && mov.anm_estornado == false).ToList().Sum(a => a.anm_valor);
                    }

                    // The returned value is the remaining balance. Example: a voucher of 100 with
                    // live movements of 30 and 20 and a reversed one of 10 comes out as 50. Only
                    // the loaded object changes; nothing here saves it.
                    antecipacaoClienteFornecedor.acf_valor -= valorMovimento;
                }

                if (antecipacaoClienteFornecedor != null)
                {
                    return JsonConvert.SerializeObject(antecipacaoClienteFornecedor);
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Prints the same content as the PDF proof through the spooler. The barcode line uses the
        /// stored code text directly, with no "000" prefix.
        /// </summary>
        public void GerarComprovanteParaImpressoraNaoFiscal(string codigoValePresente)
        {
            PdvAppService pdvService = new PdvAppService();

            MelbeTro.Data.Local.Entidades.Pdv dadosPdv = pdvService.RetornaDadosPdv();

            RepositorioBase<Empresa> repositorioEmpresa = new RepositorioBase<Empresa>(new BancoDados());
            var emp = repositorioEmpresa.BuscarPorId(dadosPdv.emp_id);

            RepositorioBase<LocaisEmpresa> repositorioLocaisEmpresa = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            var loc = repositorioLocaisEmpresa.BuscarPorId(dadosPdv.loc_id);

            RepositorioBase<MelbeTro.Data.Local.Entidades.AntecipacaoClienteFornecedor> repositorioAntecipacaoMovimento = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
            MelbeTro.Data.Local.Entidades.AntecipacaoClienteFornecedor dadosValePresente = null;
            dadosValePresente = repositorioAntecipacaoMovimento.Buscar(acf => acf.acf_codigovalepresente == codigoValePresente);

            RepositorioBase<MelbeTro.Data.Local.Entidades.Cliente> repositorioCliente = new RepositorioBase<MelbeTro.Data.Local.Entidades.Cliente>(new BancoDados());
            RepositorioBase<MelbeTro.Data.Local.Entidades.ClienteEndereco> repositorioEndereco = new RepositorioBase<MelbeTro.Data.Local.Entidades.ClienteEndereco>(new BancoDados());
            // This lookup runs even when the voucher has no pes_id. The "De:" line is printed only
            // if some client matches.
            var dadosCliente = repositorioCliente.Buscar(cli => cli.pes_id == dadosValePresente.pes_id);

            var imagemCupomPdv = pdvService.retornarLogomarca();

            ImpressaoNaoFiscalSpooler impressaoNaoFiscal = new ImpressaoNaoFiscalSpooler();

            List<LinhaImpressaoSpooler> lstnImpressao = new List<LinhaImpressaoSpooler>();

            lstnImpressao.Add(new LinhaImpressaoSpooler(imagemCupomPdv));

            lstnImpressao.Add(new LinhaImpressaoSpooler("VALE PRESENTE"));
            lstnImpressao.Add(new LinhaImpressaoSpooler(""));
            lstnImpressao.Add(new LinhaImpressaoSpooler(emp.emp_razaosocial));
            lstnImpressao.Add(new LinhaImpressaoSpooler(loc.loc_logradouro + ", " + loc.loc_numeroestabelecimento));
            lstnImpressao.Add(new LinhaImpressaoSpooler(loc.loc_bairro + ", " + loc.loc_cep));
            // Unlike the PDF, the street is not trimmed here, and neighborhood and postal code are
            // joined with a comma.
            lstnImpressao.Add(new LinhaImpressaoSpooler(loc.loc_cidade.Trim() + ", " + loc.loc_uf));
            lstnImpressao.Add(new LinhaImpressaoSpooler(""));

            if (dadosCliente != null)
            {
                lstnImpressao.Add(new LinhaImpressaoSpooler("De: " + dadosCliente.pes_nome));
            }

            lstnImpressao.Add(new LinhaImpressaoSpooler("Para: " + dadosValePresente.acf_nomepresenteado));
            var valorVale = String.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:C}", dadosValePresente.acf_valor);
            lstnImpressao.Add(new LinhaImpressaoSpooler("Valor: " + valorVale));
            lstnImpressao.Add(new LinhaImpressaoSpooler("Obs: " + dadosValePresente.acf_observacao));
            lstnImpressao.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.BarCode128, dadosValePresente.acf_codigovalepresente.ToString()));
            lstnImpressao.Add(new LinhaImpressaoSpooler(""));
            // The blank lines after the barcode leave space below it on the printout.
            lstnImpressao.Add(new LinhaImpressaoSpooler(""));
            lstnImpressao.Add(new LinhaImpressaoSpooler(""));

            impressaoNaoFiscal.Imprimir(lstnImpressao);
        }
    }
}
