/*
 * Describes one line of a non-fiscal receipt as read by ImpressaoNaoFiscalSpooler: its kind, its
 * text or image, font, alignments, column end percentage and whether the row ends after it. The
 * constructors are the only place the properties are set. Every text overload funnels into the
 * eight-parameter constructor, which supplies defaults for whatever the overload leaves out.
 */
using System.Drawing;

namespace MelbeTro.PDV.Desktop.Util
{
    /// <summary>
    /// The printer draws Texto, Imagem, the three rule kinds and the centered kinds; Linha, SPAN
    /// and HTML only advance one row.
    /// </summary>
    public enum TipoConteudoImpressaoSpooler
    {
        Texto,
        Imagem,
        Linha,
        SPAN,
        HTML,
        LinhaHorizontal,
        Separador,
        Tracejado,
        centralizado,
        BarCode128,
        CODIGO_BARRAS
    }

    /// <summary>
    /// Uma linha de um comprovante não fiscal. Um texto com positionPerc (addPalavra, tamanho) termina na posição
    /// (em % da largura) informada; com noWordWrap (addLinha, quebrarLinha, temTokenQuebraLinha) false, a linha
    /// seguinte é impressa na mesma altura (rótulo e valor lado a lado); applyBold imprime o texto em negrito.
    /// </summary>
    public class LinhaImpressaoSpooler
    {
        public TipoConteudoImpressaoSpooler TipoConteudo { get; private set; }
        public string Texto { get; private set; }
        public Image Imagem { get; private set; }
        public Font Fonte { get; private set; }
        public StringFormatFlags FormatFlags { get; private set; }
        public StringAlignment AlinhamentoTexto { get; private set; }
        public StringAlignment AlinhamentoLinha { get; private set; }
        public int? PosicaoPerc { get; private set; }
        /// <summary>
        /// Starts true, so image lines and lines built from only a kind end their row; only the
        /// main text constructor changes it.
        /// </summary>
        public bool QuebrarLinha { get; private set; } = true;
        public bool Negrito { get; private set; }

        /// <summary>
        /// With a single string argument this resolves to the main text constructor with every
        /// default, giving an empty text line that advances one font height.
        /// </summary>
        public LinhaImpressaoSpooler() : this("")
        {
        }

        public LinhaImpressaoSpooler(Image imagem)
        {
            TipoConteudo = TipoConteudoImpressaoSpooler.Imagem;
            Imagem = imagem;
        }

        public LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler tipoConteudo, string texto = "")
        {
            TipoConteudo = tipoConteudo;
            Texto = texto;
        }

        public LinhaImpressaoSpooler(string text, Font font = null, StringFormatFlags formatFlags = StringFormatFlags.DisplayFormatControl,
            StringAlignment textAlignment = StringAlignment.Near, StringAlignment lineAlignment = StringAlignment.Near, int? positionPerc = null, bool? noWordWrap = null, bool applyBold = false)
        {
            TipoConteudo = TipoConteudoImpressaoSpooler.Texto;
            Texto = text ?? "";
            Fonte = font;
            FormatFlags = formatFlags;
            AlinhamentoTexto = textAlignment;
            AlinhamentoLinha = lineAlignment;
            PosicaoPerc = positionPerc;
            // Sem indicação, uma coluna (positionPerc abaixo de 100) continua a linha e o resto a termina.
            QuebrarLinha = noWordWrap ?? (positionPerc == null || positionPerc >= 100);
            Negrito = applyBold;
        }

        /// <summary>
        /// The cast to bool? sends the call to the main constructor; without it the call would
        /// resolve back to this same constructor.
        /// </summary>
        public LinhaImpressaoSpooler(string text, Font font, StringFormatFlags formatFlags, StringAlignment textAlignment, StringAlignment lineAlignment, int? positionPerc, bool temTokenQuebraLinha)
            : this(text, font, formatFlags, textAlignment, lineAlignment, positionPerc, (bool?)temTokenQuebraLinha)
        {
        }

        /// <summary>
        /// tamanho is the column end percentage, and both alignments are fixed to Near.
        /// </summary>
        public LinhaImpressaoSpooler(string text, Font font, StringFormatFlags formatFlags, int? tamanho, bool? quebrarLinha = null)
            : this(text, font, formatFlags, StringAlignment.Near, StringAlignment.Near, tamanho, quebrarLinha)
        {
        }

        /// <summary>
        /// The flags are fixed to DisplayFormatControl.
        /// </summary>
        public LinhaImpressaoSpooler(string text, Font font, StringAlignment textAlignment, StringAlignment lineAlignment, int? positionPerc, bool? quebrarLinha = null)
            : this(text, font, StringFormatFlags.DisplayFormatControl, textAlignment, lineAlignment, positionPerc, quebrarLinha)
        {
        }

        /// <summary>
        /// Uses the default font; addPalavra becomes the column percentage and addLinha the row
        /// break.
        /// </summary>
        public LinhaImpressaoSpooler(string text, StringFormatFlags displayFormatFlags, int? addPalavra = null, bool? addLinha = null)
            : this(text, null, displayFormatFlags, addPalavra, addLinha)
        {
        }

        /// <summary>
        /// With no percentage and no row flag, the line ends its row.
        /// </summary>
        public LinhaImpressaoSpooler(string text, StringFormatFlags drawStyle)
            : this(text, null, drawStyle, null)
        {
        }
    }
}
