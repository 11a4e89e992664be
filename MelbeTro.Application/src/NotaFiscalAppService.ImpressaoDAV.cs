/*
 * Renders a DAV for one stored invoice as an A4 PDF and returns its bytes, or null when no invoice
 * has the given id. ImprimeDAV first follows a chain of repository lookups, each on its own new
 * MelbeTroContext: invoice, location, company, street link, street, postal code, district, city
 * and state. It then builds nested iTextSharp tables for the header, the non-fiscal notice, the
 * customer block, the item rows, the grand total, the payment lines and a footer. These all go
 * into one single-column master table, which is added to the document between Open and Close. It
 * writes to the class member DocumentoPdf and draws text with the members arial, TextoNegrito and
 * TextoRegular.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;


namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {
        /// <summary>
        /// Apart from a missing invoice, which returns null, any failure in the lookups, number
        /// parsing or PDF writing reaches the caller as an exception. The address chain is
        /// dereferenced without checks, so a missing location, company, street link, street, city
        /// or state, or a null cep_id, bai_id or cid_id, throws rather than returning null.
        /// </summary>
        public byte[] ImprimeDAV(long idNota)
        {
            try
            {
                // Each repository in this method gets its own new MelbeTroContext; none of them
                // share a context.
                NotaFiscalRepository notasRepository = new NotaFiscalRepository(new MelbeTroContext());
                // A missing invoice returns null here, before the location, company and address
                // lookups below dereference it.
                NotaFiscal dadosNota = notasRepository.BuscarPorId(idNota);
                if (dadosNota == null)
                {
                    return null;
                }
                LocalRepository localrepo = new LocalRepository(new MelbeTroContext());
                // The location supplies the company id, the address link id, the CNPJ, the phone
                // and the street number printed in the header.
                Local dadosLocal = localrepo.BuscarPorId(dadosNota.loc_id);
                EmpresaRepository empresarepo = new EmpresaRepository(new MelbeTroContext());
                Empresa dadosEmp = empresarepo.BuscarPorId(dadosLocal.emp_id);
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                LogradouroCidadeRepository logradourocidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());
                // LogradouroCidade links the location to its street, postal code, district and
                // city ids; the nullable ids are read with .Value, which throws
                // InvalidOperationException when they are null.
                LogradouroCidade dadosLogCid = logradourocidadeRepository.BuscarPorId(dadosLocal.lcd_id);
                LogradouroRepository rep = new LogradouroRepository(new MelbeTroContext());
                Logradouro Logradouro = rep.BuscarPorId(dadosLogCid.log_id);
                CepRepository cepRepository = new CepRepository(new MelbeTroContext());
                int idCep = dadosLogCid.cep_id.Value;
                var cepLocal = cepRepository.BuscarPorId(idCep);
                BairroRepository baiRepository = new BairroRepository(new MelbeTroContext());
                Bairro BairroLocal = baiRepository.BuscarPorId(dadosLogCid.bai_id.Value);
                CidadeRepository cidadeRepository = new CidadeRepository(new MelbeTroContext());
                Cidade cidade = cidadeRepository.BuscarPorId(dadosLogCid.cid_id.Value);
                EstadoRepository estadoRepository = new EstadoRepository(new MelbeTroContext());
                // The state is reached only through the city, and only its est_sigla is printed,
                // after the city name.
                Estado estado = estadoRepository.BuscarPorId(cidade.est_id);

                if (dadosNota != null)
                {
                    // master is the single-column outer table; every section built below becomes
                    // one of its cells, in the order of the AddCell calls near the end. A
                    // WidthPercentage of 35 keeps the whole DAV in a narrow column of the A4 page.
                    PdfPTable master = new PdfPTable(1);
                    master.DefaultCell.Border = 0;
                    master.HorizontalAlignment = Element.ALIGN_LEFT;
                    master.SpacingBefore = 00f;
                    // (80 * 100) / 100 is integer arithmetic giving 80; SetWidths takes relative
                    // widths, one per column, so with a single column that one entry fills the
                    // whole table.
                    float[] widths = { (((80 * 100) / 100)) };
                    master.SetWidths(widths);
                    master.WidthPercentage = 35;

                    // cellLogoMaster holds the company text lines; the logo, when there is one,
                    // goes into LogoTable as its own cell ahead of this one.
                    PdfPCell cellLogoMaster = new PdfPCell();
                    cellLogoMaster.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellLogoMaster.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellLogoMaster.Border = 0;
                    cellLogoMaster.Padding = 0;

                    PdfPTable LogoTable = new PdfPTable(1);
                    LogoTable.DefaultCell.Border = 0;
                    LogoTable.HorizontalAlignment = Element.ALIGN_CENTER;
                    LogoTable.SpacingBefore = 00f;
                    float[] widths1 = { (((80 * 100) / 100)) };
                    LogoTable.SetWidths(widths1);
                    LogoTable.WidthPercentage = 35;

                    // This dashed paragraph is reused as the separator line in the header, notice,
                    // customer and payment cells. SetLeading(5, 0) gives it a fixed 5-point line
                    // height with no font-relative part.
                    Paragraph estrelas = new Paragraph("-------------------------------------------------");
                    estrelas.SpacingBefore = 00f;
                    estrelas.SetLeading(5, 0);

                    // Embedded image used in place of the company logo whenever the stored logo
                    // bytes can't be turned into an image.
                    byte[] logoquebrada = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAFQAAAASCAYAAADFavmwAAAGLklEQVR4Ae1YeWwUZRSfiqhBjsghxoKK7W4ViUb+UDSoeBhFFA8QMWoQ1FRAK273CGoUBUXxIJIYkSggBGkY6lq73RnBAxJAooJGEI0QRI6ldI/lTrF063u73+z85nXa3T9M/7LJSzPf+963837f7x1vtLa2trx4g9FxFSGzzSEB08c6lAGhul6kO23vMzbmdP+L46EiaLwlASWJSiNPwBwl9szv0pf+PH2VFk7PLSjLG8+1bVKzO9j3olabmqB9tvc819+ate5MNzs67w2SEL3LWG1RrIc7oCHzOxdAj5dM0M9yMDlkhMSeh7sY0HfJqbYC0pTfrzcOKWL/cZKqdr9VG7+6kC29T1wLpyY6ACXQuhEwRxkgKV5/9EYnoGatQx80yroSUHJiWxEARYCdD6m1wqKAAdvKIm1btdrkbXnD8kBkGIAkxHjNmRrM/aCPl9Bfl4GpJ0vp5TPgyJ/ktL+drE6Mggt4z8mo5HiSERyu9LxZALNBXN5i1BNo4wj00SRP0fPvgqlfQ0EypiCIxMI1+eeguSkPpi9SKgBvcHOcQR44Xe9ZUjLrjP8W0Kae5Mwwm3WpBUUwegM4flibZb8TgXCxADQmbLcDe/e4XG4L2B4FQM2FCJQAuKWsUu+j8uwDgr2vIIieQHQCnbWWdCfUnn9INlC3MMZOGdHJtPY9C11cBJj/OK9ZUh4In29FD64P8ddfRs69rpx4tFMwF23pTntOgtNrnPpYD8GyX/O6FcneHMqgX+WSz+OgP4l58WcAqrm0sr4H/T9srRFQ9+YANd5EQMv90dG8zoDTswk6KRlPyByruolnYf0gFMV1aFMWMK9U71YFF7i7hBhGL78r50Tc23kBiw93ApaaLRg4XeTQV21d4hZh61c6LHYZvIysQoHXYrPT3KwcrIO1BS6dQGbQM+F+uYJmfAvrhxg0kvsZADhjreoSHpGA8jn4DiyeUMPN6jd1SEVzKNSuAUf3k+xzyOrktXaVTk+VgHHx4DxKz58IBm7XFid6AftmOmxXp2/I61bG+tNZ68XZc7LKMr85UuTP95XjM2B9h0snsJP3EfOmwdpJr98YarPOWAa5+AfF0LskoHTGYxYD84AGzQcVoI3W2qUhs0IWGSGnnaCklgi9qw3tW6bp+/qKCh8WgH1B/2tI1pAcE2fsY/usIU9DCCgziNc55ByMCTbcKfLsCuXwTmDhwuxlVBkDVKg2ywGABoPrJKDAwpkWUynXPl1WHfXihXBBYVZKUDDsREjv6BRMBq0mcWEHxSzWqS12GuHk5Vkb5UyNAzjfl+VWkaHnJqzoTkCjzzFjRK482kE/u63UX9+fz+WigoAS+Gcrm4ynum4w/Y+py3mJwH8CIqeK2yFwZBKF7iAUDkU7x6X7iJDekptw0n+IS5jWDsya1OACIJ4i2ZTNwUv3nOOYlDDMZF9JrFiF4YwgMdO8AeMeXBPSTCCs55QwZPLS/I9y9UZAmfnYntH7/GIxmuyXWp0G25EDC/NOrTw0sNOCRLlShKwvx7wD/eg5AbpDmq53Q1uVY7F3naHVNF6SbbP0pgt4JHX9TXQO+0roT6d2ANYpBkm2UZT3nvRUN1zP0xPnXNcetXJRdwSUQPtI2T6vLvErflb59y/Fzgi3QNCm7C5iRH1BsGok6D5GnSpkGO7zUG+FdCEhwKJ3i7z4Mm6QIQ3yI+sJhOGiL61G+3zOpIFAfDc4pmz+JklZ4Y6FjEDcan/1MibyhAJsW58Nfyl6cqgNSqoOQGnBjxgE0BTB3oADGDpfDgNFAcpjpYNhfvMOuQlHTZAPrG8A5PguWG8lqaPC9g4Do9JJK+XJ3uLMveIiNsKQ8bZaz6hUcIRbO3Ly0yIKxFxg2UFY3yoAGyYArRdfmI7jSFn0JCea8cxFPr2vC6DLXeb7SeJz3gm5Byr/b3ge5knoLGbAZ0S/sF/CiZ+cO1IQ0NrEfR2MlB86HKecyaMiAJpmFsLnQddLKiQM1jc8JSmJuG0iZ8ezHqU8GPE4wtpXfwW3UQTUAdX2UEgbP9HeeRWhBsg/yELDsIR+YxCMprejjlOGmniMgkIFQxWVEbhOII1pn2NT8517ktl3oHx6qzj3pmIB/Re6yqG5fC8+YQAAAABJRU5ErkJggg==");

                    // The image cell is added only when the company has non-empty logo bytes;
                    // otherwise LogoTable holds only the text cell.
                    if (dadosEmp.emp_logo != null && dadosEmp.emp_logo.Length != 0)
                    {
                        PdfPCell cellLogo;
                        Image LogoImg;
                        try
                        {
                            string logo64 = Convert.ToBase64String(dadosEmp.emp_logo);
                            // Image.GetInstance throws for bytes it can't read as an image, which
                            // sends control to the catch block and the embedded fallback.
                            LogoImg = iTextSharp.text.Image.GetInstance(dadosEmp.emp_logo);

                            // w and h are the image's own dimensions, read before any scaling, so
                            // the factors below always apply to the source size.
                            float w = LogoImg.Width;
                            float h = LogoImg.Height;

                            double nh = h * .88;
                            double nw = w * .88;

                            LogoImg.ScaleAbsolute(120f, 40f);

                            // The drawn size is what remains after subtracting the rounded factor.
                            // A square keeps 12% of each side, and every other shape keeps 35%,
                            // because both non-square branches use .65.
                            if (w == h)
                            {
                                nh = h * .88;
                                nw = w * .88;
                            }
                            else if (h < w)
                            {
                                nh = h * .65;
                                nw = w * .65;
                            }
                            else
                            {
                                nh = h * .65;
                                nw = w * .65;
                            }

                            nh = Math.Round(nh);
                            nw = Math.Round(nw);

                            // Example: a 200 by 100 logo gives nw = 130 and nh = 65, so it is
                            // drawn at 70 by 35 points; a 100 by 100 logo gives 88 and is drawn at
                            // 12 by 12.
                            var newH = h - Convert.ToSingle(nh);
                            var newW = w - Convert.ToSingle(nw);

                            LogoImg.ScaleAbsolute(newW, newH);

                            cellLogo = new PdfPCell(LogoImg);
                            cellLogo.VerticalAlignment = Element.ALIGN_CENTER;
                            cellLogo.HorizontalAlignment = Element.ALIGN_CENTER;
                            cellLogo.Border = 0;
                            cellLogo.Padding = 0;
                            // Only the real logo gets this 10-point gap below it; the fallback
                            // cell below has no bottom padding.
                            cellLogo.PaddingBottom = 10f;

                        }
                        catch (Exception)
                        {
                            // The fallback repeats the same size arithmetic on the embedded image,
                            // so its final size depends only on that image's own dimensions.
                            LogoImg = iTextSharp.text.Image.GetInstance(logoquebrada);

                            float w = LogoImg.Width;
                            float h = LogoImg.Height;

                            double nh = h * .88;
                            double nw = w * .88;

                            LogoImg.ScaleAbsolute(140f, 40f);

                            if (w == h)
                            {
                                nh = h * .88;
                                nw = w * .88;
                            }
                            else if (h < w)
                            {
                                nh = h * .65;
                                nw = w * .65;
                            }
                            else
                            {
                                nh = h * .65;
                                nw = w * .65;
                            }

                            nh = Math.Round(nh);
                            nw = Math.Round(nw);

                            var newH = h - Convert.ToSingle(nh);
                            var newW = w - Convert.ToSingle(nw);

                            LogoImg.ScaleAbsolute(newW, newH);

                            cellLogo = new PdfPCell(LogoImg);
                            cellLogo.VerticalAlignment = Element.ALIGN_CENTER;
                            cellLogo.HorizontalAlignment = Element.ALIGN_CENTER;
                            cellLogo.Border = 0;
                            cellLogo.Padding = 0;
                        }
                        // Whichever image cell was built is added before the company text cell, so
                        // the image prints above the name.
                        LogoTable.AddCell(cellLogo);
                    }



                    // The company name is 8-point bold; the CNPJ, address and phone lines below
                    // use 6 points.
                    Paragraph site = new Paragraph(dadosEmp.emp_razaosocial, new iTextSharp.text.Font(arial.BaseFont, 8f, TextoNegrito));
                    site.SetLeading(6, 0);
                    string CnpjFormatadoCpf = "";
                    string cnpjLocal;
                    // Only a 14-character CNPJ is formatted; any other length prints the bare
                    // label "CNPJ:" with nothing after it. A null Numero throws on .Length.
                    if (dadosLocal.loc_cnpj.Numero.Length != 14)
                    {
                        cnpjLocal = "";
                        CnpjFormatadoCpf = cnpjLocal;
                    }
                    else
                    {
                        cnpjLocal = dadosLocal.loc_cnpj.Numero;
                        // Parsing to UInt64 drops leading zeros, but the 14 digit placeholders pad
                        // them back: 01234567000189 becomes 01.234.567/0001-89. Non-digit
                        // characters make Convert.ToUInt64 throw.
                        var cnpjLocalFormatado = Convert.ToUInt64(cnpjLocal).ToString(@"00\.000\.000\/0000\-00");
                        CnpjFormatadoCpf = cnpjLocalFormatado;
                    }
                    Paragraph cnpj = new Paragraph("CNPJ:" + CnpjFormatadoCpf, new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    cnpj.SetLeading(6, 0);

                    // The street name comes from the Logradouro record, but the number comes from
                    // the location itself.
                    Paragraph logradouro = new Paragraph("Rua: " + Logradouro.log_logradouro + ", Número: " + dadosLocal.loc_numeroestabelecimento, new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    Paragraph bairro = new Paragraph("Bairro: " + BairroLocal.bai_nome + ", Cidade: " + cidade.cid_descricao + "," + estado.est_sigla, new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));



                    var dadosTelefoneLoc = dadosLocal.loc_telefone;
                    // The mask has ten digit placeholders, so 1133334444 prints as (11) 3333-4444.
                    // The extra leading digits of a longer number land inside the parentheses, and
                    // non-numeric text throws.
                    var formatarTelefone = Convert.ToUInt64(dadosTelefoneLoc).ToString(@"\(00) 0000\-0000");
                    Paragraph telefone = new Paragraph("Fone: " + formatarTelefone, new iTextSharp.text.Font(arial.BaseFont, 6f,
                        TextoRegular));

                    // All header lines are centred within cellLogoMaster.
                    site.Alignment = Element.ALIGN_CENTER;
                    cnpj.Alignment = Element.ALIGN_CENTER;
                    logradouro.Alignment = Element.ALIGN_CENTER;
                    bairro.Alignment = Element.ALIGN_CENTER;
                    telefone.Alignment = Element.ALIGN_CENTER;




                    // The AddElement order is the printed order: name, CNPJ, street, district with
                    // city and state, phone, then a separator.
                    cellLogoMaster.AddElement(site);
                    cellLogoMaster.AddElement(cnpj);
                    cellLogoMaster.AddElement(logradouro);
                    cellLogoMaster.AddElement(bairro);
                    cellLogoMaster.AddElement(telefone);
                    cellLogoMaster.AddElement(estrelas);

                    LogoTable.AddCell(cellLogoMaster);

                    // total is overwritten on each item with that row's line total; totalComTaxa
                    // starts from this 0 and accumulates the grand total.
                    decimal total = 0;

                    decimal? totalComTaxa = total;

                    PdfPCell cellreferencia = new PdfPCell();
                    cellreferencia.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellreferencia.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellreferencia.Border = 0;
                    cellreferencia.Padding = 0;
                    // The title and both notices use 7-point bold, one size above the header
                    // address lines.
                    Paragraph davreferencia = new Paragraph("D.A.V - Documento Auxiliar de Venda", new iTextSharp.text.Font(arial.BaseFont, 7f, TextoNegrito));
                    davreferencia.Alignment = Element.ALIGN_CENTER;


                    // tablenaofiscal carries the fixed notice block, made of the DAV title and the
                    // non-fiscal and no-warranty statements between two separators.
                    PdfPTable tablenaofiscal = new PdfPTable(1);
                    tablenaofiscal.DefaultCell.Border = 0;
                    tablenaofiscal.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths21 = { (((80 * 100) / 100)) };
                    tablenaofiscal.SetWidths(widths21);
                    tablenaofiscal.WidthPercentage = 35;

                    Paragraph naofiscal = new Paragraph("NÃO É DOCUMENTO FISCAL", new iTextSharp.text.Font(arial.BaseFont,
                        7f,
                        TextoNegrito));
                    naofiscal.Alignment = Element.ALIGN_CENTER;

                    Paragraph naogarantia = new Paragraph("Não é válido como garantia de mercadoria", new iTextSharp.text.Font(arial.BaseFont,
                        7f,
                        TextoNegrito));
                    naogarantia.Alignment = Element.ALIGN_CENTER;
                    cellreferencia.AddElement(davreferencia);
                    cellreferencia.AddElement(estrelas);
                    cellreferencia.AddElement(naofiscal);
                    cellreferencia.AddElement(naogarantia);
                    cellreferencia.AddElement(estrelas);
                    tablenaofiscal.AddCell(cellreferencia);


                    PdfPCell exibeCliente = new PdfPCell();
                    exibeCliente.VerticalAlignment = Element.ALIGN_MIDDLE;
                    exibeCliente.HorizontalAlignment = Element.ALIGN_LEFT;
                    exibeCliente.Border = 0;
                    exibeCliente.Padding = 0;



                    PdfPTable tableDadosCliente = new PdfPTable(1);
                    tableDadosCliente.DefaultCell.Border = 0;
                    tableDadosCliente.HorizontalAlignment = Element.ALIGN_CENTER;
                    tableDadosCliente.SpacingBefore = 0f;
                    float[] widths3 = { (((80 * 100) / 100)) };
                    tableDadosCliente.SetWidths(widths3);
                    tableDadosCliente.WidthPercentage = 35;

                    // When ntf_nomedest is null or empty, the customer line shows this fixed text
                    // instead.
                    string nomeMostrarDest = "CONSUMIDOR FINAL";
                    if (dadosNota.ntf_nomedest != null
                       && dadosNota.ntf_nomedest != "")
                    {
                        nomeMostrarDest = dadosNota.ntf_nomedest;
                    }


                    // The number and issue date are printed with their default ToString, so the
                    // date format follows the current culture.
                    Paragraph dadosPrincipaiscfeReferencia = new Paragraph("Nº Documento: " + dadosNota.ntf_numero.ToString(), new iTextSharp.text.Font(arial.BaseFont, 7f, TextoNegrito));

                    Paragraph dataehoracfeReferencia = new Paragraph("Data/Hora: " + dadosNota.ntf_dataemissao.ToString(), new iTextSharp.text.Font(arial.BaseFont, 7f, TextoNegrito));
                    Paragraph consumidorfinalcfeReferencia = new Paragraph("Cliente: " + nomeMostrarDest, new iTextSharp.text.Font(arial.BaseFont, 7f, TextoNegrito));
                    consumidorfinalcfeReferencia.Alignment = Element.ALIGN_LEFT;

                    exibeCliente.AddElement(dadosPrincipaiscfeReferencia);
                    exibeCliente.AddElement(dataehoracfeReferencia);
                    exibeCliente.AddElement(consumidorfinalcfeReferencia);

                    string CnpjFormatado = "";
                    // The document line appears only when ntf_cnpjcpfdest has text. Exactly 11
                    // characters gets the CPF mask, so 12345678909 becomes 123.456.789-09; every
                    // other length gets the 14-digit CNPJ mask, which zero-pads shorter values.
                    if (!string.IsNullOrEmpty(dadosNota.ntf_cnpjcpfdest))
                    {
                        if (dadosNota.ntf_cnpjcpfdest.Length != 11)
                        {

                            var documentoFormatado = Convert.ToUInt64(dadosNota.ntf_cnpjcpfdest).ToString(@"00\.000\.000\/0000\-00");
                            CnpjFormatado = documentoFormatado;
                        }
                        else
                        {
                            var documentoFormatado = Convert.ToUInt64(dadosNota.ntf_cnpjcpfdest).ToString(@"000\.000\.000\-00");
                            CnpjFormatado = documentoFormatado;
                        }

                        Paragraph documento2cge = new Paragraph("CPF/CNPJ:  " + CnpjFormatado, new iTextSharp.text.Font(arial.BaseFont, 7f, TextoNegrito));
                        exibeCliente.AddElement(documento2cge);
                    }

                    exibeCliente.AddElement(estrelas);

                    tableDadosCliente.AddCell(exibeCliente);

                    var notaFiscalItens = new List<NotaFiscalItem>();
                    NotaFiscalItemRepository notaFiscalItemRepository = new NotaFiscalItemRepository(new MelbeTroContext());
                    // Items are read for this invoice's ntf_id in the order the repository query
                    // returns them; no sort is applied here.
                    notaFiscalItens = notaFiscalItemRepository.Consultar(nfi => nfi.ntf_id == dadosNota.ntf_id).ToList();


                    PdfPCell cabecalhoItens = new PdfPCell();
                    cabecalhoItens.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cabecalhoItens.HorizontalAlignment = Element.ALIGN_LEFT;
                    cabecalhoItens.Border = 0;
                    cabecalhoItens.Padding = 0;

                    // Six-column header row. Its relative widths 12, 30, 14, 16, 13 and 13 are
                    // repeated in each item row table in the loop, so the headers stay above their
                    // values.
                    PdfPTable tableCabecalhoItens = new PdfPTable(6);
                    tableCabecalhoItens.DefaultCell.Border = 0;
                    tableCabecalhoItens.HorizontalAlignment = Element.ALIGN_LEFT;
                    float[] widths4 = { (((12 * 100) / 100)), (((30 * 100) / 100)), (((14 * 100) / 100)), (((16 * 100) / 100)), (((13 * 100) / 100)), (((13 * 100) / 100)) };
                    tableCabecalhoItens.SetWidths(widths4);
                    tableCabecalhoItens.WidthPercentage = 100;


                    PdfPCell ItensCabecalhoCodigoProduto = new PdfPCell();
                    ItensCabecalhoCodigoProduto.VerticalAlignment = Element.ALIGN_MIDDLE;
                    ItensCabecalhoCodigoProduto.HorizontalAlignment = Element.ALIGN_LEFT;
                    ItensCabecalhoCodigoProduto.Border = 0;
                    ItensCabecalhoCodigoProduto.Padding = 0;
                    Paragraph dataPgtoDescricaocfeIcone = new Paragraph("COD ", new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    dataPgtoDescricaocfeIcone.Alignment = Element.ALIGN_LEFT;
                    ItensCabecalhoCodigoProduto.AddElement(dataPgtoDescricaocfeIcone);
                    tableCabecalhoItens.AddCell(ItensCabecalhoCodigoProduto);

                    PdfPCell ItensCabecalhoDescricaoProduto = new PdfPCell();
                    ItensCabecalhoDescricaoProduto.VerticalAlignment = Element.ALIGN_MIDDLE;
                    ItensCabecalhoDescricaoProduto.HorizontalAlignment = Element.ALIGN_LEFT;
                    ItensCabecalhoDescricaoProduto.Border = 0;
                    ItensCabecalhoDescricaoProduto.Padding = 0;
                    Paragraph dataPgtoDescricaocfe = new Paragraph("PRODUTO ", new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    dataPgtoDescricaocfe.Alignment = Element.ALIGN_LEFT;
                    ItensCabecalhoDescricaoProduto.AddElement(dataPgtoDescricaocfe);
                    tableCabecalhoItens.AddCell(ItensCabecalhoDescricaoProduto);

                    PdfPCell ItensCabecalhoQtdProduto = new PdfPCell();
                    ItensCabecalhoQtdProduto.VerticalAlignment = Element.ALIGN_MIDDLE;
                    ItensCabecalhoQtdProduto.HorizontalAlignment = Element.ALIGN_LEFT;
                    ItensCabecalhoQtdProduto.Border = 0;
                    ItensCabecalhoQtdProduto.Padding = 0;
                    Paragraph dataPgtoBarrascfeICone = new Paragraph("QTD ", new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    dataPgtoBarrascfeICone.Alignment = Element.ALIGN_CENTER;
                    ItensCabecalhoQtdProduto.AddElement(dataPgtoBarrascfeICone);
                    tableCabecalhoItens.AddCell(ItensCabecalhoQtdProduto);

                    PdfPCell ItensCabecalhoValorItem = new PdfPCell();
                    ItensCabecalhoValorItem.VerticalAlignment = Element.ALIGN_MIDDLE;
                    ItensCabecalhoValorItem.HorizontalAlignment = Element.ALIGN_LEFT;
                    ItensCabecalhoValorItem.Border = 0;
                    ItensCabecalhoValorItem.Padding = 0;
                    Paragraph FormaPagtocfeICone = new Paragraph("VL. UNIT. ", new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    FormaPagtocfeICone.Alignment = Element.ALIGN_CENTER;
                    ItensCabecalhoValorItem.AddElement(FormaPagtocfeICone);
                    tableCabecalhoItens.AddCell(ItensCabecalhoValorItem);

                    PdfPCell ItensCabecalhoDesconto = new PdfPCell();
                    ItensCabecalhoDesconto.VerticalAlignment = Element.ALIGN_MIDDLE;
                    ItensCabecalhoDesconto.HorizontalAlignment = Element.ALIGN_LEFT;
                    ItensCabecalhoDesconto.Border = 0;
                    ItensCabecalhoDesconto.Padding = 0;
                    Paragraph FormaPagtocfeICone1 = new Paragraph("-DESC. ", new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    FormaPagtocfeICone1.Alignment = Element.ALIGN_LEFT;
                    ItensCabecalhoDesconto.AddElement(FormaPagtocfeICone1);
                    tableCabecalhoItens.AddCell(ItensCabecalhoDesconto);

                    PdfPCell ItensCabecalhoSubTotal = new PdfPCell();
                    ItensCabecalhoSubTotal.VerticalAlignment = Element.ALIGN_MIDDLE;
                    ItensCabecalhoSubTotal.HorizontalAlignment = Element.ALIGN_LEFT;
                    ItensCabecalhoSubTotal.Border = 0;
                    ItensCabecalhoSubTotal.Padding = 0;
                    Paragraph FormaPagtocfeICone2 = new Paragraph("TOTAL", new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    FormaPagtocfeICone2.Alignment = Element.ALIGN_LEFT;
                    ItensCabecalhoSubTotal.AddElement(FormaPagtocfeICone2);
                    tableCabecalhoItens.AddCell(ItensCabecalhoSubTotal);

                    // DocumentoPdf is a class member, so this call replaces any document it held.
                    // The writer must be attached to memoryStream before Open, and Open must come
                    // before Add.
                    DocumentoPdf = new Document(PageSize.A4);
                    DocumentoPdf.SetMargins(4, 4, 4, 4);
                    DocumentoPdf.AddCreationDate();
                    PdfWriter.GetInstance(DocumentoPdf, memoryStream);
                    DocumentoPdf.Open();

                    // One six-cell table is built per item and stacked inside the single
                    // cabecalhoItens cell. Each pass opens another repository and context for the
                    // product; a null pro_id or a missing product throws.
                    foreach (var item in notaFiscalItens)
                    {
                        var produtoRepository = new ProdutoRepository(new MelbeTroContext());
                        var dadosProduto = produtoRepository.BuscarPorId((int)item.pro_id.Value);


                        PdfPTable tableItens = new PdfPTable(6);
                        tableItens.DefaultCell.Border = 0;
                        tableItens.HorizontalAlignment = Element.ALIGN_LEFT;
                        float[] itens = { (((12 * 100) / 100)), (((30 * 100) / 100)), (((14 * 100) / 100)), (((16 * 100) / 100)), (((13 * 100) / 100)), (((13 * 100) / 100)) };
                        tableItens.SetWidths(itens);
                        tableItens.WidthPercentage = 100;

                        PdfPCell ItensCodigoProduto = new PdfPCell();
                        ItensCodigoProduto.VerticalAlignment = Element.ALIGN_MIDDLE;
                        ItensCodigoProduto.HorizontalAlignment = Element.ALIGN_LEFT;
                        ItensCodigoProduto.Border = 0;
                        ItensCodigoProduto.Padding = 0;
                        // The first column prints nfi_numeroitem from the item, not a field of the
                        // product.
                        Paragraph numItem = new Paragraph(item.nfi_numeroitem.ToString(), new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                        numItem.Alignment = Element.ALIGN_LEFT;
                        ItensCodigoProduto.AddElement(numItem);
                        tableItens.AddCell(ItensCodigoProduto);

                        PdfPCell ItensDescricaoProduto = new PdfPCell();
                        ItensDescricaoProduto.VerticalAlignment = Element.ALIGN_MIDDLE;
                        ItensDescricaoProduto.HorizontalAlignment = Element.ALIGN_LEFT;
                        ItensDescricaoProduto.Border = 0;
                        ItensDescricaoProduto.Padding = 0;
                        // A null pro_descricao throws on ToString().
                        Paragraph nomeProduto = new Paragraph(dadosProduto.pro_descricao.ToString(), new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                        nomeProduto.Alignment = Element.ALIGN_LEFT;
                        ItensDescricaoProduto.AddElement(nomeProduto);
                        tableItens.AddCell(ItensDescricaoProduto);

                        // The quantity is rounded to two decimals for display only; the line total
                        // below uses the unrounded nfi_qtde.
                        decimal quantProd = Math.Round(item.nfi_qtde, 2);
                        PdfPCell ItensQuantProduto = new PdfPCell();
                        ItensQuantProduto.VerticalAlignment = Element.ALIGN_MIDDLE;
                        ItensQuantProduto.HorizontalAlignment = Element.ALIGN_CENTER;
                        ItensQuantProduto.Border = 0;
                        ItensQuantProduto.Padding = 0;
                        Paragraph quantProdpP = new Paragraph(quantProd + " X", new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                        quantProdpP.Alignment = Element.ALIGN_RIGHT;
                        ItensQuantProduto.AddElement(quantProdpP);
                        tableItens.AddCell(ItensQuantProduto);

                        PdfPCell ItensValorItem = new PdfPCell();
                        ItensValorItem.VerticalAlignment = Element.ALIGN_MIDDLE;
                        ItensValorItem.HorizontalAlignment = Element.ALIGN_LEFT;
                        ItensValorItem.Border = 0;
                        ItensValorItem.Padding = 0;
                        // Unit price and discount go through ValorHelper.RetornarFormatadoSemRS
                        // with two decimals, while the grand total further down uses
                        // RetornarFormatado.
                        Paragraph valorItem = new Paragraph(ValorHelper.RetornarFormatadoSemRS(item.nfi_valorunitario.Value, 2).ToString(), new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                        valorItem.Alignment = Element.ALIGN_CENTER;
                        ItensValorItem.AddElement(valorItem);
                        tableItens.AddCell(ItensValorItem);


                        PdfPCell ItensDesconto = new PdfPCell();
                        ItensDesconto.VerticalAlignment = Element.ALIGN_MIDDLE;
                        ItensDesconto.HorizontalAlignment = Element.ALIGN_LEFT;
                        ItensDesconto.Border = 0;
                        ItensDesconto.Padding = 0;
                        Paragraph valorDesconto = new Paragraph(ValorHelper.RetornarFormatadoSemRS(item.nfi_valordesconto.Value, 2).ToString(), new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                        valorDesconto.Alignment = Element.ALIGN_CENTER;
                        ItensDesconto.AddElement(valorDesconto);
                        tableItens.AddCell(ItensDesconto);

                        // Line total = quantity × unit price − discount + other charges. Example:
                        // 2 × 10.50 = 21.00, minus a 1.00 discount plus 0.50 other gives 20.50.
                        // Each of these nullable amounts is read with .Value and throws when null.
                        decimal subtotalI = item.nfi_qtde * item.nfi_valorunitario.Value;
                        decimal subtotalcomDesc = subtotalI - item.nfi_valordesconto.Value;
                        decimal subtotalcomOtherC = subtotalcomDesc + item.nfi_valoroutros.Value;

                        PdfPCell ItensUnitario = new PdfPCell();
                        ItensUnitario.VerticalAlignment = Element.ALIGN_MIDDLE;
                        ItensUnitario.HorizontalAlignment = Element.ALIGN_LEFT;
                        ItensUnitario.Border = 0;
                        ItensUnitario.Padding = 0;
                        total = subtotalcomOtherC;
                        // Formatted with "0.00" in the current culture and padded with trailing
                        // spaces to at least 8 characters.
                        Paragraph valorUnitario = new Paragraph(total.ToString("0.00").PadRight(8, ' '), new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                        valorUnitario.Alignment = Element.ALIGN_CENTER;
                        ItensUnitario.AddElement(valorUnitario);
                        tableItens.AddCell(ItensUnitario);
                        // The grand total adds freight and insurance on top of each printed line
                        // total. With freight 3.00 and insurance 0, the 20.50 row above adds
                        // 23.50, so the total can exceed the sum of the TOTAL column.
                        totalComTaxa = totalComTaxa + (subtotalcomOtherC + item.nfi_valorfrete.Value + item.nfi_valorseguro.Value);

                        cabecalhoItens.AddElement(tableItens);
                    }



                    // Two-cell totals row with the label on the left and the accumulated
                    // totalComTaxa on the right; with no items it shows zero.
                    PdfPTable tableOutros = new PdfPTable(2);
                    tableOutros.DefaultCell.Border = 0;
                    tableOutros.HorizontalAlignment = Element.ALIGN_LEFT;
                    tableOutros.SpacingBefore = 00f;
                    float[] widthsOutros = { (((40 * 100) / 100)), (((30 * 100) / 100)) };
                    tableOutros.SetWidths(widthsOutros);
                    tableOutros.WidthPercentage = 80;

                    PdfPCell cellOutrosText = new PdfPCell();
                    cellOutrosText.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellOutrosText.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellOutrosText.Border = 0;
                    cellOutrosText.Padding = 0;
                    Paragraph outrosText = new Paragraph("VALOR TOTAL ", new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    outrosText.Alignment = Element.ALIGN_RIGHT;
                    cellOutrosText.AddElement(outrosText);
                    tableOutros.AddCell(cellOutrosText);

                    PdfPCell cellOutrosValor = new PdfPCell();
                    cellOutrosValor.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellOutrosValor.HorizontalAlignment = Element.ALIGN_RIGHT;
                    cellOutrosValor.Border = 0;
                    cellOutrosValor.Padding = 0;
                    Paragraph txtOutrosValor = new Paragraph(ValorHelper.RetornarFormatado(totalComTaxa.Value, 2).ToString(), new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    txtOutrosValor.Alignment = Element.ALIGN_RIGHT;
                    cellOutrosValor.AddElement(txtOutrosValor);
                    tableOutros.AddCell(cellOutrosValor);


                    // cellEspaco starts with a separator and then receives one line per payment
                    // entry.
                    PdfPCell cellEspaco = new PdfPCell();
                    cellEspaco.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellEspaco.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellEspaco.Border = 0;
                    cellEspaco.Padding = 0;
                    cellEspaco.AddElement(estrelas);





                    var formasPagto = new List<NotaFiscalFormaPgto>();
                    NotaFiscalFormaPgtoRepository notaFormaPgtoRepository = new NotaFiscalFormaPgtoRepository(new MelbeTroContext());

                    // Each payment entry looks up its method by fpg_id in a fresh repository; a
                    // missing method throws on .fpg_descricao.
                    formasPagto = notaFormaPgtoRepository.Consultar(n => n.ntf_id == dadosNota.ntf_id).ToList();
                    foreach (var f in formasPagto)
                    {
                        FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(new MelbeTroContext());

                        var formaPagtoInser = TextoHelper.CompletarTexto(formaPagamentoRepository.BuscarPorId(f.fpg_id).fpg_descricao, TextoHelper.NumeroColuna.Cinquenta);
                        var formaPagtoInserR = "R$ ";
                        // Each line is the method description passed through
                        // TextoHelper.CompletarTexto with NumeroColuna.Cinquenta, then "R$ " and
                        // the amount, formatted and padded like the line totals.
                        Paragraph txtFormaPgto = new Paragraph(formaPagtoInser + formaPagtoInserR + f.nfp_valor.ToString("0.00").PadRight(8, ' '), new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                        cellEspaco.AddElement(txtFormaPgto);
                    }

                    // Footer table with the no-authentication notice, sized like the other
                    // single-column sections at 35%.
                    PdfPTable tableFinalDoCFE = new PdfPTable(1);
                    tableFinalDoCFE.DefaultCell.Border = 0;
                    tableFinalDoCFE.HorizontalAlignment = Element.ALIGN_LEFT;
                    tableFinalDoCFE.SpacingBefore = 00f;
                    float[] widthsFinaldoCfe = { (((80 * 100) / 100)) };
                    tableFinalDoCFE.SetWidths(widthsFinaldoCfe);
                    tableFinalDoCFE.WidthPercentage = 35;
                    PdfPCell cellFinalCfeNAOV2 = new PdfPCell();
                    cellFinalCfeNAOV2.VerticalAlignment = Element.ALIGN_MIDDLE;
                    cellFinalCfeNAOV2.HorizontalAlignment = Element.ALIGN_CENTER;
                    cellFinalCfeNAOV2.Border = 0;
                    cellFinalCfeNAOV2.Padding = 0;
                    Paragraph finaldacfeNaoValido2 = new Paragraph("É vedada a autenticação deste documento", new iTextSharp.text.Font(arial.BaseFont, 6f, TextoNegrito));
                    finaldacfeNaoValido2.Alignment = Element.ALIGN_CENTER;
                    cellFinalCfeNAOV2.AddElement(finaldacfeNaoValido2);



                    tableFinalDoCFE.AddCell(cellFinalCfeNAOV2);
                  
                    // The order of these AddCell calls fixes the top-to-bottom layout of the
                    // printed DAV.
                    master.AddCell(LogoTable);
                    master.AddCell(tablenaofiscal);
                    master.AddCell(tableDadosCliente);
                    master.AddCell(tableCabecalhoItens);
                    master.AddCell(cabecalhoItens);
                    master.AddCell(tableOutros);
                    master.AddCell(cellEspaco);
                    master.AddCell(tableFinalDoCFE);
                    

                    // The master table is added only after every section is built; Close finishes
                    // the PDF and writes it to memoryStream.
                    DocumentoPdf.Add(master);
                    DocumentoPdf.Close();

                    // MemoryStream.ToArray still returns the written bytes even if the writer
                    // closed the stream during Close.
                    return memoryStream.ToArray();
                }

                return null;
            }
            catch (Exception ex)
            {
                // Every exception caught here is thrown again, so the caller sees the lookup,
                // parsing or PDF failure.
                throw ex;
            }
          
        }
    }
}
