/*
 * Turns an issued NFC-e (nfeProc) into the ordered LinhaImpressaoSpooler lines of its DANFE
 * receipt and sends them to ImpressaoNaoFiscalSpooler. ConfiguracaoDanfeNfce is fixed at
 * construction and sets the logo, whether items take one or two lines in normal and in contingency
 * emission, whether item discounts appear and whether the cancellation banner is printed.
 * MontarLinhas only reads the note, so it can be called alone to get the lines without printing;
 * Imprimir builds them and prints in one step. The lines follow a fixed order: issuer, items,
 * totals, payments, query data, consumer, identification, seller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Util;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Item layout for a note issued normally; MontarLinhas reads it only when contingencia is
    /// false.
    /// </summary>
    public enum NfceDetalheVendaNormal
    {
        UmaLinha,
        DuasLinhas
    }

    /// <summary>
    /// Item layout for a note issued in contingency; MontarLinhas reads it only when contingencia
    /// is true.
    /// </summary>
    public enum NfceDetalheVendaContigencia
    {
        UmaLinha,
        DuasLinhas
    }

    public enum NfceModoImpressao
    {
        UnicaPagina,
        MultiplasPaginas
    }

    /// <summary>
    /// Como o DANFE da NFC-e é impresso: detalhe dos itens em uma ou duas linhas, logomarca, margens.
    /// </summary>
    public class ConfiguracaoDanfeNfce
    {
        /// <summary>
        /// Only the two item layouts are required; the defaults give no font, no logo, item
        /// discounts printed, both margins 4.5, multi-page mode and no cancellation banner.
        /// </summary>
        public ConfiguracaoDanfeNfce(NfceDetalheVendaNormal detalheVendaNormal, NfceDetalheVendaContigencia detalheVendaContigencia, string fonte = null,
            byte[] logomarca = null, bool imprimeDescontoItem = true, float margemEsquerda = 4.5f, float margemDireita = 4.5f,
            NfceModoImpressao modoImpressao = NfceModoImpressao.MultiplasPaginas, bool documentoCancelado = false)
        {
            DetalheVendaNormal = detalheVendaNormal;
            DetalheVendaContigencia = detalheVendaContigencia;
            Fonte = fonte;
            Logomarca = logomarca;
            ImprimeDescontoItem = imprimeDescontoItem;
            MargemEsquerda = margemEsquerda;
            MargemDireita = margemDireita;
            ModoImpressao = modoImpressao;
            DocumentoCancelado = documentoCancelado;
        }

        public NfceDetalheVendaNormal DetalheVendaNormal { get; }
        public NfceDetalheVendaContigencia DetalheVendaContigencia { get; }
        public string Fonte { get; }
        public byte[] Logomarca { get; }
        public bool ImprimeDescontoItem { get; }
        public float MargemEsquerda { get; }
        public float MargemDireita { get; }
        public NfceModoImpressao ModoImpressao { get; }
        public bool DocumentoCancelado { get; }
    }

    /// <summary>
    /// Imprime o DANFE NFC-e (o cupom da venda) na impressora de comprovantes.
    /// </summary>
    public class DanfeAppService
    {
        private readonly nfeProc _nfeProc;
        private readonly ConfiguracaoDanfeNfce _configuracao;
        private readonly string _vendedor;

        /// <summary>
        /// The seller given here is only a fallback for Imprimir when its own vendedor argument is
        /// null.
        /// </summary>
        public DanfeAppService(nfeProc nfeProc, ConfiguracaoDanfeNfce configuracao, string vendedor)
        {
            _nfeProc = nfeProc;
            _configuracao = configuracao;
            _vendedor = vendedor;
        }

        /// <summary>
        /// A null vendedor falls back to the constructor's value, but an empty string does not, and
        /// MontarLinhas then prints no seller line.
        /// </summary>
        public void Imprimir(bool contingencia, decimal valorTroco, List<object> formasPagamento, string vendedor)
        {
            new ImpressaoNaoFiscalSpooler().Imprimir(MontarLinhas(contingencia, valorTroco, vendedor ?? _vendedor));
        }

        public List<LinhaImpressaoSpooler> MontarLinhas(bool contingencia, decimal valorTroco, string vendedor)
        {
            // det, total.ICMSTot and ide are read without null checks, so the note must carry
            // them; only emit, enderEmit, pag, dest, infNFeSupl and protNFe may be absent.
            var infNFe = _nfeProc.NFe.infNFe;
            var emit = infNFe.emit;
            var linhas = new List<LinhaImpressaoSpooler>();

            // The logo is added only for a non-empty byte array, and Image.FromStream throws if
            // those bytes are not a readable image.
            if (_configuracao.Logomarca != null && _configuracao.Logomarca.Length > 0)
                linhas.Add(new LinhaImpressaoSpooler(Image.FromStream(new MemoryStream(_configuracao.Logomarca))));
            if (emit != null)
            {
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, emit.xNome));
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, "CNPJ: " + emit.CNPJ));
                if (emit.enderEmit != null)
                    linhas.Add(new LinhaImpressaoSpooler(emit.enderEmit.xLgr + ", " + emit.enderEmit.nro + " - " + emit.enderEmit.xBairro + " - " + emit.enderEmit.xMun + "/" + emit.enderEmit.UF));
            }
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, "DANFE NFC-e - Documento Auxiliar da Nota Fiscal de Consumidor Eletrônica"));
            // The cancellation banner depends only on the configuration, not on any status inside
            // the note.
            if (_configuracao.DocumentoCancelado)
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, "NFC-e CANCELADA"));
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));

            // The contingency flag picks which configured layout applies: with contingencia true
            // and DetalheVendaContigencia DuasLinhas each item gets a description line plus a
            // quantity line, even when DetalheVendaNormal is UmaLinha.
            var duasLinhas = contingencia
                ? _configuracao.DetalheVendaContigencia == NfceDetalheVendaContigencia.DuasLinhas
                : _configuracao.DetalheVendaNormal == NfceDetalheVendaNormal.DuasLinhas;
            foreach (var item in infNFe.det)
            {
                // Quantity text has the shape qCom uCom x vUnCom, with qCom formatted with 3 as
                // the second argument and the unit price with 2.
                var quantidade = ValorHelper.RetornarFormatado(item.prod.qCom, 3) + " " + item.prod.uCom + " x " + ValorHelper.RetornarFormatado(item.prod.vUnCom, 2);
                if (duasLinhas)
                {
                    // The item number is zero-padded to three digits, so item 7 prints as 007;
                    // only the two-line layout shows cProd.
                    linhas.Add(new LinhaImpressaoSpooler(item.nItem.ToString("000") + " " + item.prod.cProd + " " + item.prod.xProd));
                    linhas.Add(new LinhaImpressaoSpooler(quantidade, null, System.Drawing.StringFormatFlags.DisplayFormatControl, 70, false));
                }
                else
                {
                    linhas.Add(new LinhaImpressaoSpooler(item.nItem.ToString("000") + " " + item.prod.xProd + " " + quantidade, null, System.Drawing.StringFormatFlags.DisplayFormatControl, 70, false));
                }
                // The item total vProd always follows on its own line, with the same
                // DirectionRightToLeft flag used for every value column.
                linhas.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(item.prod.vProd, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
                // A null vDesc counts as zero, so the two discount lines appear only when the
                // option is on and the item has a positive discount.
                if (_configuracao.ImprimeDescontoItem && item.prod.vDesc.GetValueOrDefault() > 0)
                {
                    linhas.Add(new LinhaImpressaoSpooler("Desconto", null, System.Drawing.StringFormatFlags.DisplayFormatControl, 70, false));
                    linhas.Add(new LinhaImpressaoSpooler("-" + ValorHelper.RetornarFormatado(item.prod.vDesc.Value, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
                }
            }

            var totais = infNFe.total.ICMSTot;
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
            // This counts det entries, not quantities: three units of one product count as one
            // item.
            AdicionarValor(linhas, "Qtde. total de itens", infNFe.det.Count.ToString());
            AdicionarValor(linhas, "Valor total R$", ValorHelper.RetornarFormatado(totais.vProd, 2));
            // The discount row is left out when the total discount is zero, while the amount to
            // pay is always printed.
            if (totais.vDesc > 0)
                AdicionarValor(linhas, "Descontos R$", ValorHelper.RetornarFormatado(totais.vDesc, 2));
            AdicionarValor(linhas, "Valor a Pagar R$", ValorHelper.RetornarFormatado(totais.vNF, 2));
            AdicionarValor(linhas, "FORMA PAGAMENTO", "VALOR PAGO R$");
            // A note without pag or detPag prints only the header row; each tPag is printed
            // through its ToString.
            foreach (var pagamento in infNFe.pag?.detPag ?? new List<Domain.Entities.NFe.Informacoes.Pagamento.detPag>())
                AdicionarValor(linhas, pagamento.tPag.ToString(), ValorHelper.RetornarFormatado(pagamento.vPag, 2));
            // The change comes from the caller and is printed only when positive.
            if (valorTroco > 0)
                AdicionarValor(linhas, "Troco R$", ValorHelper.RetornarFormatado(valorTroco, 2));

            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.Separador));
            // The query URL and, further down, the QR code text are printed only when infNFeSupl
            // exists.
            if (_nfeProc.NFe.infNFeSupl != null)
            {
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, "Consulte pela Chave de Acesso em"));
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, _nfeProc.NFe.infNFeSupl.urlChave));
            }
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, DFeHelper.ExtrairChaveAcesso(infNFe.Id)));

            var destinatario = infNFe.dest;
            // The document shown is the first non-null of CPF, CNPJ and idEstrangeiro; with all
            // three null the line keeps only the prefix and the name.
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, destinatario == null
                ? "CONSUMIDOR NÃO IDENTIFICADO"
                : "CONSUMIDOR " + (destinatario.CPF ?? destinatario.CNPJ ?? destinatario.idEstrangeiro) + " " + destinatario.xNome));

            var ide = infNFe.ide;
            linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, "NFC-e nº " + ide.nNF + " Série " + ide.serie + " " + ide.dhEmi));
            var protocolo = _nfeProc.protNFe?.infProt;
            // Contingency wins over a protocol: a contingency note never prints its protocol, and
            // a normal note without protNFe prints neither line.
            if (contingencia)
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, "EMITIDA EM CONTINGÊNCIA - Pendente de autorização"));
            else if (protocolo != null)
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, "Protocolo de autorização: " + protocolo.nProt + " " + protocolo.dhRecbto.ToString("dd/MM/yyyy HH:mm:ss")));
            // The homologation warning does not depend on contingency and can follow either line
            // above.
            if (ide.tpAmb == TipoAmbiente.taHomologacao)
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, "EMITIDA EM AMBIENTE DE HOMOLOGAÇÃO - SEM VALOR FISCAL"));
            if (_nfeProc.NFe.infNFeSupl != null)
                linhas.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.centralizado, _nfeProc.NFe.infNFeSupl._qrCode));
            if (!string.IsNullOrEmpty(vendedor))
                linhas.Add(new LinhaImpressaoSpooler("Vendedor: " + vendedor));
            // A final empty line closes the receipt.
            linhas.Add(new LinhaImpressaoSpooler());

            return linhas;
        }

        /// <summary>
        /// Each label/value pair becomes two lines, the label with DisplayFormatControl and the
        /// value with DirectionRightToLeft, the same pairing used for item totals.
        /// </summary>
        private static void AdicionarValor(List<LinhaImpressaoSpooler> linhas, string rotulo, string valor)
        {
            linhas.Add(new LinhaImpressaoSpooler(rotulo, null, System.Drawing.StringFormatFlags.DisplayFormatControl, null, false));
            linhas.Add(new LinhaImpressaoSpooler(valor, null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
        }
    }
}
