/*
 * Prints a list of receipt lines to the default printer, top to bottom, on a narrow roll. Imprimir
 * owns a PrintDocument whose PrintPage handler calls ImprimirPagina once per page. A captured
 * index holds the next unprinted line: a page that runs out of height returns it, and the next
 * page resumes there. Text lines can share a row as columns, in which case the column start moves
 * instead of the vertical position.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

namespace MelbeTro.PDV.Desktop.Util
{
    /// <summary>
    /// Imprime um comprovante não fiscal na impressora padrão do sistema (bobina de 80 mm).
    /// </summary>
    public class ImpressaoNaoFiscalSpooler
    {
        /// <summary>
        /// In hundredths of an inch, the unit of the page bounds, so 2.8 inches.
        /// </summary>
        private const float LarguraBobina = 280f;
        private readonly Font _fontePadrao = new Font(FontFamily.GenericMonospace, 8f);

        public void Imprimir(List<LinhaImpressaoSpooler> linhas)
        {
            using (var documento = new PrintDocument())
            {
                var indice = 0;
                documento.DocumentName = "Comprovante";
                // Storing the returned index back into indice is what makes each later page start
                // where the previous one stopped.
                documento.PrintPage += (s, e) => indice = ImprimirPagina(linhas, indice, e);
                documento.Print();
            }
        }

        private int ImprimirPagina(List<LinhaImpressaoSpooler> linhas, int indice, PrintPageEventArgs e)
        {
            var g = e.Graphics;
            // The 5-unit left margin applies only when the printer reports a left margin; a page
            // 200 wide then limits the line to 195.
            var margem = e.MarginBounds.Left > 0 ? 5f : 0f;
            var largura = System.Math.Min(LarguraBobina, e.PageBounds.Width - margem);
            float y = 5f, inicioColuna = 0f;

            for (; indice < linhas.Count; indice++)
            {
                var linha = linhas[indice];
                var fonte = linha.Negrito ? new Font(linha.Fonte ?? _fontePadrao, FontStyle.Bold) : linha.Fonte ?? _fontePadrao;
                var altura = fonte.GetHeight(g);
                // A line that would pass the bottom edge is left for the next page, where y starts
                // again at 5.
                if (y + altura > e.PageBounds.Height)
                {
                    e.HasMorePages = true;
                    return indice;
                }

                switch (linha.TipoConteudo)
                {
                    case TipoConteudoImpressaoSpooler.Imagem:
                        if (linha.Imagem != null)
                        {
                            // The image is 40% of the line width tall, and its width follows the
                            // aspect ratio capped at the line width, centered. On width 280 a
                            // 100x100 image is 112 by 112 at offset 84; a 400x100 image would be
                            // 448 wide and is capped at 280.
                            var alturaImagem = largura * 0.4f;
                            var larguraImagem = System.Math.Min(largura, alturaImagem * linha.Imagem.Width / linha.Imagem.Height);
                            g.DrawImage(linha.Imagem, margem + (largura - larguraImagem) / 2, y, larguraImagem, alturaImagem);
                            y += alturaImagem;
                        }
                        break;
                    case TipoConteudoImpressaoSpooler.LinhaHorizontal:
                    case TipoConteudoImpressaoSpooler.Separador:
                    case TipoConteudoImpressaoSpooler.Tracejado:
                        using (var caneta = new Pen(Color.Black) { DashStyle = linha.TipoConteudo == TipoConteudoImpressaoSpooler.Tracejado ? DashStyle.Dash : DashStyle.Solid })
                            g.DrawLine(caneta, margem, y + altura / 2, margem + largura, y + altura / 2);
                        y += altura;
                        break;
                    case TipoConteudoImpressaoSpooler.BarCode128:
                    case TipoConteudoImpressaoSpooler.CODIGO_BARRAS:
                    case TipoConteudoImpressaoSpooler.centralizado:
                        // The barcode kinds print their text as centered characters, the same as
                        // centralizado.
                        g.DrawString(linha.Texto ?? "", fonte, Brushes.Black, new RectangleF(margem, y, largura, altura), new StringFormat(StringFormatFlags.NoClip) { Alignment = StringAlignment.Center });
                        y += altura;
                        break;
                    case TipoConteudoImpressaoSpooler.Texto:
                        // PosicaoPerc is where this column ends, as a percentage of the width: at
                        // 60 on a width of 280 the column ends at 168, and the next line starts
                        // there.
                        var fimColuna = largura * (linha.PosicaoPerc ?? 100) / 100f;
                        // The right-to-left flag forces right alignment whatever AlinhamentoTexto
                        // says.
                        var alinhamento = (linha.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0 ? StringAlignment.Far : linha.AlinhamentoTexto;
                        var area = new RectangleF(margem + inicioColuna, y, System.Math.Max(1f, fimColuna - inicioColuna), altura);
                        // A wrapping full-width line gets a box 1000 tall so long text can run
                        // over several rows; only then does the measured height move y.
                        if (linha.QuebrarLinha && linha.PosicaoPerc == null && alinhamento != StringAlignment.Far)
                            area = new RectangleF(margem, y, largura, 1000f);
                        var formato = new StringFormat(StringFormatFlags.NoClip) { Alignment = alinhamento, LineAlignment = linha.AlinhamentoLinha };
                        var medida = g.MeasureString(linha.Texto, fonte, (int)area.Width, formato);
                        g.DrawString(linha.Texto, fonte, Brushes.Black, area, formato);
                        if (linha.QuebrarLinha)
                        {
                            y += System.Math.Max(altura, area.Height >= 1000f ? medida.Height : altura);
                            inicioColuna = 0f;
                        }
                        else if (linha.PosicaoPerc != null)
                        {
                            // Without a row break the next line is drawn at the same y, beginning
                            // where this column ended.
                            inicioColuna = fimColuna;
                        }
                        break;
                    // Linha, SPAN and HTML only leave one blank row of the line's font height.
                    default:
                        y += altura;
                        break;
                }
            }

            e.HasMorePages = false;
            return indice;
        }
    }
}
