/*
 * Renders a DACCe PDF with iTextSharp. It first reads the correction-letter event by key and
 * sequence from EventosNfe. It then lays out the issuer, invoice and recipient from the nfeProc
 * given to the constructor, followed by the event's protocol, registration time and correction
 * text, and the fixed conditions-of-use paragraph.
 */
using System;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Application
{
    /// <summary>
    /// PDF of a carta de correção (DACCe) for the NF-e given to the constructor: the invoice and
    /// its issuer from the authorised XML, the correction text and protocol from the stored event.
    /// </summary>
    public class CceAppService
    {
        private readonly nfeProc _nfeProc;

        public CceAppService(nfeProc nfeProc)
        {
            _nfeProc = nfeProc;
        }

        /// <summary>
        /// The PDF bytes of the correction letter with this key and sequence number. The event
        /// must already be stored in EventosNfe.
        /// </summary>
        public byte[] Gerar(string chaveNFe, int sequenciaEvento)
        {
            EventosNfe evento;
            // The context is disposed right after the lookup, and afterwards only plain fields of
            // evento are read. A match needs key, sequence and the CartaCorrecao type; with
            // several matches FirstOrDefault takes one with no ordering.
            using (var contexto = new MelbeTroContext())
            {
                evento = new EventosNfeRepository(contexto)
                    .Consultar(e => e.evt_chavenfe == chaveNFe && e.evt_sequencia == sequenciaEvento && e.evt_tipoevento == (int)TipoRecepcaoEvento.CartaCorrecao)
                    .FirstOrDefault();
            }

            if (evento == null)
                throw new Exception("Carta de correção " + sequenciaEvento + " da NF-e " + chaveNFe + " não encontrada.");

            // Issuer, invoice and recipient data come from _nfeProc, while the printed key is the
            // chaveNFe argument; the two are not compared.
            var infNFe = _nfeProc.NFe.infNFe;
            var titulo = FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 12);
            var negrito = FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 9);
            var normal = FontFactory.GetFont(FontFactory.HELVETICA, 9);

            using (var ms = new MemoryStream())
            {
                var documento = new Document(PageSize.A4, 36, 36, 36, 36);
                PdfWriter.GetInstance(documento, ms);
                documento.Open();

                documento.Add(new Paragraph("CARTA DE CORREÇÃO ELETRÔNICA", titulo) { Alignment = Element.ALIGN_CENTER, SpacingAfter = 12 });
                // The issuer's document falls back to CPF when CNPJ is null, still under the CNPJ
                // label.
                documento.Add(new Paragraph("Emitente: " + infNFe.emit.xNome + " - CNPJ " + (infNFe.emit.CNPJ ?? infNFe.emit.CPF), negrito));
                documento.Add(new Paragraph("NF-e nº " + infNFe.ide.nNF + " série " + infNFe.ide.serie + " emitida em " + infNFe.ide.dhEmi, normal));
                // The recipient line is skipped when there is no dest; its document tries CNPJ,
                // then CPF, then idEstrangeiro.
                if (infNFe.dest != null)
                    documento.Add(new Paragraph("Destinatário: " + infNFe.dest.xNome + " - " + (infNFe.dest.CNPJ ?? infNFe.dest.CPF ?? infNFe.dest.idEstrangeiro), normal));
                documento.Add(new Paragraph("Chave de acesso: " + chaveNFe, normal));
                // In the dd/MM/yyyy HH:mm:ss pattern, "/" and ":" become the current culture's
                // date and time separators.
                documento.Add(new Paragraph("Sequência do evento: " + evento.evt_sequencia + "   Protocolo: " + evento.evt_protocolo + "   Registrado em: " + evento.evt_dataprocessamento.ToString("dd/MM/yyyy HH:mm:ss"), normal) { SpacingAfter = 12 });

                documento.Add(new Paragraph("CORREÇÃO", negrito));
                documento.Add(new Paragraph(evento.evt_texto, normal) { SpacingAfter = 12 });

                documento.Add(new Paragraph("CONDIÇÕES DE USO", negrito));
                documento.Add(new Paragraph("A Carta de Correção é disciplinada pelo § 1º-A do art. 7º do Convênio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularização de erro ocorrido na emissão de documento fiscal, desde que o erro não esteja relacionado com: I - as variáveis que determinam o valor do imposto tais como: base de cálculo, alíquota, diferença de preço, quantidade, valor da operação ou da prestação; II - a correção de dados cadastrais que implique mudança do remetente ou do destinatário; III - a data de emissão ou de saída.", normal));

                // Close finishes writing the PDF into ms; ToArray still works on a closed
                // MemoryStream, so the bytes are read after it.
                documento.Close();
                return ms.ToArray();
            }
        }
    }
}
