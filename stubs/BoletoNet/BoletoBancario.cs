// Stand-in for Boleto.Net (BoletoNet.BoletoBancario): a boleto ready to print. The printed form is a plain PDF page per
// boleto (a booklet leaf per boleto when FormatoCarne is set), written with iTextSharp: bank, digitable line, the
// beneficiary, payer, dates and values, the instructions and the Interleaved 2 of 5 barcode.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace BoletoNet
{
    public class BoletoBancario
    {
        public short CodigoBanco { get; set; }
        public Boleto Boleto { get; set; }
        public bool MostrarCodigoCarteira { get; set; }
        /// <summary>
        /// FormatoCarne is never read in this stub, so the three-per-page layout comes only from
        /// tipoImpressao 3, while in Boleto.Net this flag switches the boleto to its booklet
        /// layout.
        /// </summary>
        public bool FormatoCarne { get; set; }
        /// <summary>
        /// OcultarInstrucoes and OcultarReciboSacado are never read in this stub. Instructions
        /// always print and no payer's receipt is drawn at all, while in Boleto.Net these flags
        /// hide those parts.
        /// </summary>
        public bool OcultarInstrucoes { get; set; }
        public bool OcultarReciboSacado { get; set; }
        public bool MostrarComprovanteEntrega { get; set; }

        public IBanco Banco { get { return Boleto != null && Boleto.Banco != null ? Boleto.Banco : new Banco(CodigoBanco); } }
        public Sacado Sacado { get { return Boleto.Sacado; } }
        public Cedente Cedente { get { return Boleto.Cedente; } }

        /// <summary>
        /// PDF com os boletos da lista. tipoImpressao 3 (carnê) põe três boletos por página; os demais, um por página.
        /// </summary>
        public byte[] MontaBytesListaBoletosPDF(List<BoletoBancario> boletos, string titulo, string cabecalho, string rodape,
            bool ocultarCabecalho, bool ocultarRodape, int tipoImpressao, float escala)
        {
            var cultura = new CultureInfo("pt-BR");
            var fonte = FontFactory.GetFont(FontFactory.HELVETICA, 8);
            var negrito = FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 10);

            using (var ms = new MemoryStream())
            {
                var documento = new Document(PageSize.A4, 30, 30, 30, 30);
                var escritor = PdfWriter.GetInstance(documento, ms);
                documento.AddTitle(titulo ?? "");
                documento.Open();

                int porPagina = tipoImpressao == 3 ? 3 : 1, contador = 0;

                foreach (var boletoBancario in boletos)
                {
                    var boleto = boletoBancario.Boleto;

                    if (string.IsNullOrEmpty(boleto.CodigoBarra.Codigo))
                        boleto.Valida();

                    if (contador > 0 && contador % porPagina == 0)
                        documento.NewPage();
                    contador++;

                    var tabela = new PdfPTable(2) { WidthPercentage = 100 };
                    tabela.SetWidths(new float[] { 3, 1 });

                    var topo = new PdfPCell(new Phrase(boletoBancario.Banco.Nome + "  |  " + boleto.CodigoBarra.CodigoBanco + "  |  " + boleto.CodigoBarra.LinhaDigitavel, negrito)) { Colspan = 2 };
                    tabela.AddCell(topo);
                    Celula(tabela, fonte, "Local de pagamento", boleto.LocalPagamento, "Vencimento", boleto.DataVencimento.ToString("dd/MM/yyyy"));
                    Celula(tabela, fonte, "Beneficiário", boleto.Cedente.Nome + " - " + boleto.Cedente.CPFCNPJ,
                        "Agência / Código do beneficiário", boleto.Cedente.ContaBancaria.Agencia + " / " + boleto.Cedente.Codigo);
                    Celula(tabela, fonte, "Data do documento / Nº do documento / Espécie / Aceite",
                        boleto.DataDocumento.ToString("dd/MM/yyyy") + " / " + boleto.NumeroDocumento + " / " + (boleto.EspecieDocumento != null ? boleto.EspecieDocumento.Sigla : "") + " / " + boleto.Aceite,
                        "Nosso número", boleto.NossoNumero);
                    Celula(tabela, fonte, "Carteira / Espécie", (MostrarCodigoCarteira ? boleto.Carteira : "") + " / " + boleto.Especie,
                        "Valor do documento", boleto.ValorBoleto.ToString("N2", cultura));

                    var instrucoes = "";
                    foreach (var instrucao in boleto.Instrucoes)
                        instrucoes += instrucao.Descricao + "\n";
                    Celula(tabela, fonte, "Instruções", instrucoes, "(-) Desconto", boleto.ValorDesconto > 0 ? boleto.ValorDesconto.ToString("N2", cultura) : "");

                    var sacado = boleto.Sacado;
                    var endereco = sacado.Endereco;
                    var pagador = new PdfPCell(new Phrase("Pagador: " + sacado.Nome + " - " + sacado.CPFCNPJ + "\n" + endereco.End + ", " + endereco.Numero
                        + " " + endereco.Complemento + " - " + endereco.Bairro + " - " + endereco.Cidade + "/" + endereco.UF + " - CEP " + endereco.CEP, fonte)) { Colspan = 2 };
                    tabela.AddCell(pagador);
                    documento.Add(tabela);

                    var codigoBarras = new BarcodeInter25 { Code = boleto.CodigoBarra.Codigo, BarHeight = 40, Font = null };
                    var imagem = codigoBarras.CreateImageWithBarcode(escritor.DirectContent, null, null);
                    imagem.ScalePercent(escala > 0 ? escala : 100f);
                    documento.Add(imagem);
                    documento.Add(new Paragraph(boletoBancario.MostrarComprovanteEntrega ? "Autenticação mecânica - Ficha de compensação" : " ", fonte));
                    documento.Add(new Paragraph(new string('-', 120), fonte));
                }

                documento.Close();
                return ms.ToArray();
            }
        }

        private static void Celula(PdfPTable tabela, Font fonte, string rotulo, string valor, string rotuloDireita, string valorDireita)
        {
            tabela.AddCell(new PdfPCell(new Phrase(rotulo + "\n" + valor, fonte)));
            tabela.AddCell(new PdfPCell(new Phrase(rotuloDireita + "\n" + valorDireita, fonte)));
        }
    }
}
