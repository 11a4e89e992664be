/*
 * Builds a printable receipt PDF for one electronic invoice, identified by its access key. It
 * reads the stored distribution XML for that key from a MongoDB-backed repository and deserializes
 * it into an nfeProc object. It also loads, through separate repositories, the invoice record, its
 * store, the store's company, each item's unit of measure and the payment record. Gerar builds
 * each receipt section as its own iTextSharp table and nests them all into one narrow outer table.
 * It then writes that table to an A4 document held in a MemoryStream and returns the bytes.
 * GerarQrCode renders the QR image that Gerar embeds, and RedimensionarLogo is a standalone
 * logo-scaling helper.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.ValueObjects;
using ZXing;
using ZXing.QrCode.Internal;
using XmlNode = System.Xml.XmlNode;

namespace MelbeTro.Application {
    /// <summary>
    /// Receipt generator. It implements the receipt service contract with iTextSharp's Document,
    /// PdfWriter and Image as the type arguments. Gerar assigns DadosXml and DocumentoPdf on every
    /// call, so these fields hold the state of the most recent call.
    /// </summary>
    public class CupomWebAppService : PdfPageEventHelper, ICupomWebAppService<Document,  PdfWriter, iTextSharp.text.Image> {
        /// <summary>
        /// Every font in the receipt is built from this font's BaseFont, with its own size (6 or 8
        /// points) and style.
        /// </summary>
        private iTextSharp.text.Font arial = FontFactory.GetFont("Arial");
        /// <summary>
        /// Left at its default of 0, which iTextSharp reads as the normal style; TextoNegrito's 1
        /// is the bold style flag.
        /// </summary>
        private int TextoRegular;
        private int TextoNegrito = 1;

        /// <summary>
        /// Created only near the end of Gerar, after every section table is built, and closed
        /// before Gerar returns.
        /// </summary>
        private iTextSharp.text.Document DocumentoPdf;
        /// <summary>
        /// The parsed invoice XML. Every section except the number, series and emission line and
        /// the payment row reads its data from this object.
        /// </summary>
        private MelbeTro.Domain.Entities.NFe.nfeProc DadosXml;

        /// <summary>
        /// Returns the finished PDF bytes, or null when no stored XML exists for the key. The
        /// invoice, store and company lookups happen before that check. Any exception inside the
        /// try block leaves the method through the catch.
        /// </summary>
        public byte[] Gerar(string chaveNFe) {
            // PdfWriter writes the PDF into this stream. ToArray still works after
            // DocumentoPdf.Close has closed the stream, because a MemoryStream keeps its buffer.
            var ms = new MemoryStream();

            XmlDocument DocumentoXml = new XmlDocument();
            // DefaultIfEmpty(null) followed by LastOrDefault yields the last matching document in
            // the order the repository returns them, or null when none match.
            XmlNfe xmlNfe = new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == chaveNFe).DefaultIfEmpty(null).LastOrDefault();

            NotaFiscalRepository repoNfe = new NotaFiscalRepository(new MelbeTroContext());
            // The invoice record's loc_id leads to the store, and the store's emp_id leads to the
            // company whose logo heads the receipt. Each repository gets its own new context.
            NotaFiscal nota = repoNfe.Buscar(ntf => ntf.ntf_chavenfe == chaveNFe);

            LocalRepository repoLocal = new LocalRepository(new MelbeTroContext());
            Local loja = repoLocal.BuscarPorId(nota.loc_id);

            EmpresaRepository repoEmpresa = new EmpresaRepository(new MelbeTroContext());
            Empresa empresa = repoEmpresa.BuscarPorId(loja.emp_id);

            // Outer single-column table that receives every section in order. At 35% of the usable
            // A4 width (595 minus 8 points of margin, so 587), it is about 205 points wide. The
            // single relative width gives the one column the whole table width.
            PdfPTable tabela = new PdfPTable(1);
            tabela.DefaultCell.Border = 0;
            tabela.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            tabela.SpacingBefore = 00;
            float[] larguraCelData = new float[] { 80f };
            tabela.SetWidths(larguraCelData);
            tabela.WidthPercentage = 35;

            // Returns before the try block, so no document or writer is ever created for a missing
            // key.
            if (xmlNfe == null)
                return null;

            try {

                // A malformed XML string throws here. InnerXml re-serializes the parsed document
                // before deserialization.
                DocumentoXml.LoadXml(xmlNfe.xmlDistribuicaoNfe);
                string xmlString = DocumentoXml.InnerXml;

                // From here on, the emitter, items, totals, recipient, protocol and QR data all
                // come from DadosXml.
                DadosXml = FuncoesXml.XmlStringParaClasse<MelbeTro.Domain.Entities.NFe.nfeProc>(xmlString);

                // Header section: an optional logo row, an empty spacer cell, the emitter block,
                // and the divider with the document title. Its sizing matches the outer table's.
                PdfPTable table = new PdfPTable(1);
                table.DefaultCell.Border = 0;
                table.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
                table.SpacingBefore = 00;
                float[] larguraCelData1 = new float[] { 80f };
                table.SetWidths(larguraCelData1);
                table.WidthPercentage = 35;

                //Celula vazia
                PdfPCell celVazia = new PdfPCell();
                // Empty borderless cell added after the logo row as a spacer before the emitter
                // block.
                celVazia.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                celVazia.Border = PdfPCell.NO_BORDER;
                celVazia.Padding = 0;

                // Fallback image bytes decoded from the embedded Base64 text. They are used only
                // when the company logo bytes fail to load or scale.
                byte[] logoPadrao = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAFQAAAASCAYAAADFavmwAAAGLklEQVR4Ae1YeWwUZRSfiqhBjsghxoKK7W4ViUb+UDSoeBhFFA8QMWoQ1FRAK273CGoUBUXxIJIYkSggBGkY6lq73RnBAxJAooJGEI0QRI6ldI/lTrF063u73+z85nXa3T9M/7LJSzPf+963837f7x1vtLa2trx4g9FxFSGzzSEB08c6lAGhul6kO23vMzbmdP+L46EiaLwlASWJSiNPwBwl9szv0pf+PH2VFk7PLSjLG8+1bVKzO9j3olabmqB9tvc819+ate5MNzs67w2SEL3LWG1RrIc7oCHzOxdAj5dM0M9yMDlkhMSeh7sY0HfJqbYC0pTfrzcOKWL/cZKqdr9VG7+6kC29T1wLpyY6ACXQuhEwRxkgKV5/9EYnoGatQx80yroSUHJiWxEARYCdD6m1wqKAAdvKIm1btdrkbXnD8kBkGIAkxHjNmRrM/aCPl9Bfl4GpJ0vp5TPgyJ/ZLmnXHTXHXu/oqYV0lFFnBqd4g5fr5hSEbZ8jJ/x7L3/xBhfEd8Rzv/7VgZYvyH8zx+B7KjIvB03lKEwfR4MUT8FwOFT2T/+XKLGWUVlGxjUiq1T4Onw6BWh7E0ohZrZg3prVvpDhV3cbfyM//C1xS3xF59Nyt5GFd0nFf4n4y6w8rYNHBd3SdX7G1Hq1Y0xnuMWh8YAEMzAj2ePq4R+CrzSLhu+/iqNZBeFf8zXCRoH3Q1FFaSvmjxHk0JOxgb/Zi2mS7Uh24cvJDW2u4+eQjbXz3b8pg/vxBd3CJn10a3zPq8w4DrmF9B+uzkgcNhhbWsbSl0x4vNUyVmgEg5JMr9pFWEfsm1IXjeL4I5sY1oGUA+ddsvVvqB3Q+GQlRBuDsX2QZXmvBvvo8RKP0RSsfdWrnQjx2vQsWYOPLt+UvEw/9B4k7y3fAPK6cijV8Ju3hFOSUq2bJ45iM4O1+eSPmsD8Gp9+h1nSAxxIANl9O/tp1YqSI0TIsMUOm4D8kPFw0sMb1cjd7Gpb0AjS8+S9Hb3kLR7/c5anAbnxLDM4zjdbe7aqaKhM/12T5i8/Y9PmWQx8gvmO9AALsKrUDt6nw/D/9DO5x5SR3Q1OA6u6TEj1tzUzRHakdqWkFd1qPmy6oZLT1NB45ilw2hzzUaR55i7Ma4r3zBOwE2XVfM4Zm8xWKtP6d0pfdkPpBcoKuXW5wd7WnHfw1nEfoGG5IGHJD9dobMIC3qOM2u5DJuN2D6gbIQtKg1iMmunnNb9hnLZ6TiHWmb8DH8FG6nYpU4S3hKi/E0uPjx9T++Hx/SGlMf5n6Ze8kxiNnL2P3yDFUKwkPL5Qv9w4uxcL8vk0NRkdRGcUdAhT9o0+KK6fQ3gJSVwZEnmPvVdM7zgKdVzGomB98Y5RFIxDZiHgPGaO1lPHaNv1N9SFNN2mS1FEnUOH16rQjmpKwB+kH4eIIjbKMYwnK4UJRwbZ/FcXjBEtCYWHFgnVaIUo7yHnMZ14g0Ns4g82lR7POw2npZy3nx5u5mqE5smPW2UUXIYvNvYjFdGb2B7lf2LYhdkW6X3PBBvUBi2QrGpP2Irl/EkBx0MpLR+HZYkp+f/fWv3hVdEYGqDaAIfzUD/gThnXvzAhmTJ9hHx3m8ErOQtJZPZDb3JOhGnOGb2rItnFZh/aDN5trJDvBHOtcxmEpq0U6twhQrYC8UXmaRD76rpqDodfKfhmXZk24fS1q4Ns2xGvObgvEumj7WKtkmkL9O6iHIhC4wSZd4HsvSnj4W0H/fvmzwB1zzVO/SzELMTshyZtVbt3w6B9t8qrwvIgmOmxJh1nNXsoYutVkfEfVxUebjGXkVQPKRQf2SKtzyGSRz8hz02ZszXQ5x8n8iI5+8ytsD+ucl+Da5VkvxV7e/p8Vh4hmEvjCrjXHu+C0FHqiyfu35cZzEAs4wu3HF5YbuVhKJNc7qmHyCvkS+7WdcLkTaFD1ffuagcdbbbVS8c9DVTjvoVuqt5XDSm2EAWffIq8lwcbqvpqA+DmKWIMqsG5XnrVZFrRVoWeOBB63vB39RGE0s7CP1EnTkeGdWSk9xm0qyuEmLr8fgNpEk2n13POm23o9SeAp2jBrtH5bNs2ew2g5IaYJtB8M84mQ8TBfZRkRRmPsaOmVbpwvkeqh3QZGbr3G+3VtGyP7SHmSJIiMsa7uqOh9eT8UUpFbuPP6DZW2PsJuNr28PzA2sHjf0pmfnQuJz30mLtEj8hmK0sbEfWeuLbrH1+e4LhuT6W+D2+5hfu7KscUcNktu93KPh18G7NPnGEkXyWzCGVf9rqXn4VYoOvVcJ3zm85hPYeB4HKvpN+SqJt4kUxSZ0JIz2j54u0iNSsWhfj3ATNhzmDJ3cRydUzfNqNKN5wMJVTQ8VKHEy8N+MT6+NhtlG8MrNKPMEnCgQsW2UoUnaZZbv2uC3zYZ0fpewSUmI7bYDYwNBgsKbVm2jZhR8vcFQ11wUqRJZj8bZSGTb5JNfYnYq6HBNgE2s6PWAJKFZbTbPCtqvb5B1nQkHj4XcNCqQiWDsqCdqlmv5Kl+9u9RpMpV0vT53KgSezbztq2SxC+rIOAnjOKVIJFAgkmIfVLeMdHBOzJ+kOHr0n3nFeo8wj5/OYrTDB0k0KTQBzDDAaGmxrRBNqxyW6gxyDsEeKHNZpQUmwZRoP+Ul6mBG0p0hu2ZZxqJzMgXxCmrg6gSixkqmnLBChrR68UpeJ9xKPo+Yav8K0lcrJ5ncnLi/PL3M3ChAtTBp3Mhu7VqbGfhOcn1l9jCZUtCLhUiHv18kd9XXUtJ1/LXr0TLA99LaMoDMO7WJZBJcH5Iy9o0hl/49xMIpzLChmtoN08qNeUbhVQdCtrtFNA+3Tvh9A2Jv4Te61pVCoTEaTcN5O6O+fQ0GgpqSEmlBcCZBLxCMwxGSTIAIYEwLhNXsmCgDa7DREt4Tq0pXWgbQCpZR2Blz/ctLX/ba96I2RJNRwMN4d2Q0H5PjMEkIRWhkQpOeTCBPqJDWcKeDAVRtRdxqJgWrCUlq7KPRjUyD3mlOL0QUu4ocdgyTsiRddg3nJ0vpnsoNomXfB3ITamGH2zBbyKkyLgyDTjTKZsOGEaM7VxJeXQgaVtuNxEFj/R+8HxDHYWYbq3FR3Gj2pJJ/5HzSMzDqQQyQHzxkpSDHEQjwWdLzDnuwOFOoh3qxSfRRXBnlX0PVntvmgsI9UmNJU7i6LbUhE2+KtnNOGsyUJzkCV0n8C+BRpCwGTn2zG0ZFpIXUHLVHowWfWXeXwmkV6YTuv1UyDmjrgXy0cSsGBXZdhsmTYyovA0JF0gNEDpdDljL+A5PvOIrXv53zMHdkzTk7YpfYgZZyOmQPIS+BLJpbF5q1N45Y6aNJ2N/7aL2+Z1rPQC+hb4xCJvZdtvrGZjbgo0ApXGjA6kUaSoyjpknRT/ZXpKK/5Eg0zHMvIAgNj7/T3MoS/NEmo23dPMtJC7s23TAJjaxHjTq3sPjlvPWkLR2Q1rS5mfMM9iYeCEZk8tdYpyWs9MHlhmHoLdLRuJnnEDsaIUyXsFZ56pPMPP3mMM+TwqOTGjYrIf5Ts9q3htRLoFrqOizXI+6A3+f05qc7MCsspgzjGhJfMA5NZP7tfcgK4fjxgpMfFlpKEaHpWeFBbz5EHFrRDk1qCNWMy5+KRKo9NB7fuqIMeYRhGCUQM7sd+JM4FFzwuRSYkOzHRTa3PkG+23FaYp7zeAbVgK+JvEoJo2iCcidV2tZOhS8n4y4dr0nfe4h3dKa2Itxs98DpVLLc6QwqRhuyqmp5gcpXCIA0a/3OpCGgdCfKFJ+4/8k1mXqYMuwRmb6ev6QJu4HEUn9JhuqtZkzIL+cUk7qqGbMzwE4PBkTfzOHNrf7DTPkP0OdRP9bXKRL4L9IFuEeGJbeXJWVPRZBzL6x0eC9/SDC0XgRT1ptkoyNsSbW1DIhEGt2QtbTKa7bV0YfBuD4dMQkO+KP8Yr+5hbujRpc/a1J8l7zsI5RqEDyaUmC0Y5lCzVaSRlGhhTqwMPFFwq75SSNDzZ+C3A+8EuOO7i9ZhaxBGIGXrTTzlqDr+fdCqjgw7Ti4SHQOiXQ6uJdmlq8tNOiYkkOi0A5bzxBRxgmgb9XlHzHyBFOSKbM6VVB4FWw9BqCq5XJZxzj+LwElSYrKbAcaqU0z3MBslSZ9gEhmXcHRojRyqDkjTI2ZRkuimdXubHtCF1O4ll1+v3XHdgcOI0w7KmOI55mSqZMVBSLHEvCxqCFQVz8FshCTeqvV4HXtNJk8yaVg3gwXUxFhaNNOSjzrEn3ETxVq+Uxt9czLPKpiFuzdWvkJTt8Lnt/AIQ97Qnhu5iKrmg6rRltQikqRT6mu6GHNmXOvEDfYU2KHMq8oiXUN8kP6QrOGp+xvfpuWgGRKBfFiVSUJbnv+QVDx7qK82HuNB4qkUF+JqrXRBDIwbHz0VAzEQ3eHJAaV1vuuMPSk7Xzff5NX05Xv0uLIrbWRRcsMCwp+8yAuBXi0lz1aKKE8+h1bSlnYNqIiIOJPj8SNkyJl2XKeLmnemtmWvgDhOWuITnZFsrzKIxrrmxIYBuZIpf6ABeLadOTqDxvAtwdKpbzibs0WKhwa3QBeKH4y8uNeoTUR3D2MXAfl8a9cm1dNJOl8IOm6tIxyYUyjmCzdunWwakMaL02qtBd8CCavVbe27r8llpHdOsb1LPNt9rHW4mr1n6TuWtIKxNBdMZ88rtC2KAx71lDZiOUBH0LR4T7Um6A16Aw/UGAG8TBSGfX/RI0H/+BjUYNC7vMoYCkR2snMxlnYzMcZiI0pJvHVuIW0xovE+WBEL5OYgD9NAqsK7Q9Zj0c5ln8SePLpBzkBXIK04ppkBqlV3/YRp1c0A8pQyg5CbtHFDVzd2sNn6thWcNNvA4GRHP/R6smxxvw7rV99x4HrIjrOcp0OvcjW6Xk2xBsIYCupNbG4R4qHyrlj2fxzBL66ZtAbIIfB5DjyTc0YM8lRWxEDYsKuxjXpL+Bf1E66XYyUBM4TzLT8EkqPIUzkD6/8IC+rqjSRDaE+hohNDpEDJnlobnOqV+ZG9npBVTOd3XpI9zMHfF0EwqNGo48n8++aDJQDu4d/T/k6W41+HSLxKmKLWV4KhAe/9P0rlZfkNmqCB4G5EmqA4THO8lJGqoEoZT31zmtDPPlZ4wvG2nyO/SaUJZOqgeX6Uo64CUk4Mj0xdYzhAw7DsD5R/k7vm6nSEEs4DTaFhwMYLXTxlQPg01zUrC7iuxI8mMyZ9jBXtk7IGOSm9ZVZgyQWEvhs6pT8OTCd8CUsEyVUfMLqTLUBn+LFaDhShK8s7kW1Dr0gCC+f4XWEx0g03a3r+hv4FTIfIrCaRK8QmLkVAqOuuaLhK8akswE+4iXo0S+KW8WAdDO1A4mM6lTAdZXoMtlNwg4SHSqqQe4+tmPjVLk1B6sXgLWfwTeGaJRSlDyOq5jE9EjjRwXKSgoXzgHAkJEH5D21+uE1AJQ71lqG8ZoWZ2y96n4RSqHmZM+LNOUKLQB3Ybhn7qfV/7vfsXR8MVHnafRfeYCGFfhJKokxdypOFfYhp9ewqIDMGZxTvJQN8bNBKfuWOKJ9Yx7b0Tof1ebD1gRtdM4z/wFvkr1tKu3XJwnwDhwspb5PXiE/e6iXCG+1KeJE88a0nNfOAfWd3KkMybIyoHBSTkE8fxWkCa6c9e4jhIPK6HQXOvdKsf8V4LkyAm8Ni/9Zs2HyNfc4lrbUHTmaG10TnZhyR6hUK0X0e7MoNZq4U5ldl6g/sphsV71Y/Nri+O+QYJa6fW/ahV8oSGTlQmiNLVOymkdsGWDKkmG9lVbPK+W95hT7+2AHXQ1ov98sF+NB3zbafJFxK2+8k9GwM7XTVCKczuQdNVqwMqkjM4PbfMxXdDy1lmnWxiaiR7kFUXU1EbPRnZ5YNuSpoBnr59JqAWtZGNWHxaKnHuz1bwXXKLTaSYW7++2lDlGGFNrpgWsCcjwcI2SkNnTFIUM1g5UNfJ6fLWB2ETM5vmCjLLHYpmHEmgqbfiu6ryqsNZBlKP9QUNqLxdsiu1PQB9EkLXhcPTd+WmSSiOaqV7bTjvcL5Ukr3qJ6a/kwAiRFYBGWzFvs6FwVvRkz6mvxKaozx+Q6jjf1ZBOhJt4oTYEdPPm3JtmO4lNYf9RX0GfrrtDoRt9mP9cNt3kZk64AjHUrJnT4/gzuYnmTRfIt6QsQdA7+ZWGt2u6UjNBGcP3Kqx4A7VlUqaAb5HP8Q7o/Tu4m4CO7OS43cmq58y2TuIcvI9cHdOTuCZtxsnYkM9pxgyC3lBngKY3OQmFdnwiVtXHRGcJGqDx4qoPBzdDDTV0NvOD6S05m2TN8cwoBzSIw1jxxEZ2ddjldWw48YaZnubXbqr+ddeK7y32BrVYWHyexUSPRjUcf4Zj6vgv3q9Xy7EBn10tKeLDtMdP9Hn2Gw93m6MdmkB5V5lF1y4ZPFS5l+cowhEGLahiwl87r+6p0KHVrfXxJ8SKSiAAzo4bGeFY8F+FAbidSeqDMfsR7kuZy/sWbxeGZbmzvGyQhk77Xy7BMTrh3Z2OOr9fdWtdyNwRxI0GWUMIfDxAjoh+ZqJGp/Mi3uyUsBvkQAAAABJRU5ErkJggg==");

                /* ADICIONAR LOGO AO CUPOM */
                if (empresa.emp_logo != null && empresa.emp_logo.Length > 0) {
                    // No logo row at all when the company has no logo bytes. When it has some,
                    // celLogo gets a value on both the success path and the catch path before it
                    // is added.
                    PdfPCell celLogo;
                    try {
                        string logoBase64 = Convert.ToBase64String(empresa.emp_logo);
                        // GetInstance parses the raw image bytes. Unreadable bytes throw here,
                        // which sends control to the fallback branch below.
                        iTextSharp.text.Image logoSistema = iTextSharp.text.Image.GetInstance(empresa.emp_logo);

                        var Largura = logoSistema.Width;
                        var Altura = logoSistema.Height;

                        // The scale factor depends on shape: 0.88 for a square image and 0.65 for
                        // any other. The results are then rounded to whole points.
                        double logoAltura = Altura * 0.88;
                        double logoLargura = Largura * 0.88;

                        if (Largura == Altura) {
                            logoAltura = Altura * 0.88;
                            logoLargura = Largura * 0.88;
                        } else if (Altura < Largura) {
                            logoAltura = Altura * 0.65;
                            logoLargura = Largura * 0.65;
                        } else {
                            logoAltura = Altura * 0.65;
                            logoLargura = Largura * 0.65;
                        }
                        // Math.Round on a double rounds halves to the nearest even number by
                        // default.
                        logoAltura = Math.Round(logoAltura);
                        logoLargura = Math.Round(logoLargura);

                        logoSistema.ScaleAbsolute(120f, 40f);

                        // The final size is each side scaled by the factor: for a 200x100 logo,
                        // 130 wide and 65 high; a 100x100 logo becomes 88x88.
                        var altura = (float)logoAltura;
                        var largura = (float)logoLargura;
                        // ScaleAbsolute sets absolute dimensions, so this call, not the earlier
                        // 120x40 one, decides the logo's final size.
                        logoSistema.ScaleAbsolute(largura, altura);

                        celLogo = new PdfPCell(logoSistema);
                        celLogo.VerticalAlignment = PdfPCell.ALIGN_CENTER;
                        celLogo.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                        celLogo.Border = PdfPCell.NO_BORDER;
                        celLogo.Padding = 0;
                        // Keeps 10 points between the logo and the emitter text. The fallback cell
                        // below has no extra bottom padding.
                        celLogo.PaddingBottom = 10;
                    } catch (Exception) {

                        // Any exception while loading or scaling the company logo lands here. The
                        // fallback image is then shown at a fixed 120 by 40 points.
                        iTextSharp.text.Image Default = iTextSharp.text.Image.GetInstance(logoPadrao);

                        var Largura = Default.Width;
                        var Altura = Default.Height;

                        Default.ScaleAbsolute(120f, 40f);

                        celLogo = new PdfPCell(Default);
                        celLogo.VerticalAlignment = PdfPCell.ALIGN_CENTER;
                        celLogo.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                        celLogo.Border = PdfPCell.NO_BORDER;
                        celLogo.Padding = 0;
                    }
                    table.AddCell(celLogo);
                }

                // Stays empty unless the emitter CNPJ has exactly 14 characters, in which case the
                // header shows "CNPJ: " followed by the formatted number.
                string cnpj = "";
                // The custom format puts back leading zeros that the numeric conversion drops.
                // 01234567000189 becomes 01.234.567/0001-89. Non-digit characters make
                // Convert.ToUInt64 throw.
                if (DadosXml.NFe.infNFe.emit.CNPJ.Length == 14)
                    cnpj = Convert.ToUInt64(DadosXml.NFe.infNFe.emit.CNPJ).ToString(@"00\.000\.000\/0000\-00");

                PdfPCell cell = new PdfPCell();
                cell.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                cell.Border = PdfPCell.NO_BORDER;
                cell.Padding = 0;
                // Emitter block: the name in 8-point bold, then CNPJ, street and number, postal
                // code with district, city and state, and phone, all centered.
                Paragraph header = new Paragraph(DadosXml.NFe.infNFe.emit.xNome, new iTextSharp.text.Font(arial.BaseFont, 8, TextoNegrito));
                // A fixed leading of 6 points with no font-size multiplier keeps the header lines
                // tightly packed.
                header.SetLeading(6.0f, 0);
                Paragraph header1 = new Paragraph("CNPJ: " + cnpj, new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito));
                header1.SetLeading(6.0f, 0);
                Paragraph header2 = new Paragraph(DadosXml.NFe.infNFe.emit.enderEmit.xLgr + ", " + DadosXml.NFe.infNFe.emit.enderEmit.nro + ", ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito));
                Paragraph header3 = new Paragraph(DadosXml.NFe.infNFe.emit.enderEmit.CEP + ", " + DadosXml.NFe.infNFe.emit.enderEmit.xBairro + ", " + DadosXml.NFe.infNFe.emit.enderEmit.xMun + ", " + DadosXml.NFe.infNFe.emit.enderEmit.UF, new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito));
                // Ten digits map straight onto the pattern: 5133334444 becomes (51) 3333-4444.
                // With eleven digits, the extra digit goes into the leftmost group, so 51999998888
                // gives (519) 9999-8888. An empty or non-numeric phone throws.
                string fone = Convert.ToUInt64(DadosXml.NFe.infNFe.emit.enderEmit.fone).ToString(@"\(00) 0000\-0000");
                Paragraph header4 = new Paragraph("TELEFONE: " + fone, new iTextSharp.text.Font(arial.BaseFont, 6, TextoRegular));
                header.Alignment = PdfPCell.ALIGN_CENTER;
                header1.Alignment = PdfPCell.ALIGN_CENTER;
                header2.Alignment = PdfPCell.ALIGN_CENTER;
                header3.Alignment = PdfPCell.ALIGN_CENTER;
                header4.Alignment = PdfPCell.ALIGN_CENTER;
                cell.AddElement(header);
                cell.AddElement(header1);
                cell.AddElement(header2);
                cell.AddElement(header3);
                cell.AddElement(header4);

                // Divider cell: a dashed line, the centered document title, then the same dashed
                // paragraph a second time.
                PdfPCell linhaCelula = new PdfPCell();
                linhaCelula.Border = PdfPCell.NO_BORDER;
                // This single Paragraph is also added directly to the outer table several times
                // later, as the separator between sections.
                Paragraph linha = new Paragraph("-------------------------------------------------");
                linha.SpacingBefore = 0;
                linha.SetLeading(5.0f, 0);
                Paragraph identificacao = new Paragraph("DOCUMENTO AUXILIAR DA NOTA FISCAL ELETRÔNICA.", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito));
                identificacao.Alignment = PdfPCell.ALIGN_CENTER;
                identificacao.SpacingBefore = 0;
                linhaCelula.AddElement(linha);
                linhaCelula.AddElement(identificacao);

                linhaCelula.AddElement(linha);

                // Fixes the header order: logo row (if present), spacer, emitter block, divider.
                table.AddCell(celVazia);
                table.AddCell(cell);
                table.AddCell(linhaCelula);

                // Column headings for the item grid. The seven relative widths add up to 100, so
                // each one is a percentage of the full width.
                PdfPTable header5 = new PdfPTable(7);
                header5.DefaultCell.Border = 0;
                header5.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
                float[] larguraCelData3 = new float[] { 12f, 29f, 9f, 8f, 16f, 13f, 13f };
                header5.SetWidths(larguraCelData3);
                header5.WidthPercentage = 100;

                PdfPCell celCod = new PdfPCell(new Phrase("COD ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                celCod.Border = PdfPCell.NO_BORDER;
                celCod.PaddingTop = 0;

                header5.AddCell(celCod);
                PdfPCell celDescricao = new PdfPCell(new Phrase("DESCRIÇÃO ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                celDescricao.Border = PdfPCell.NO_BORDER;
                celDescricao.PaddingTop = 0;

                header5.AddCell(celDescricao);
                PdfPCell celQtd = new PdfPCell(new Phrase("QTD ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                celQtd.Border = PdfPCell.NO_BORDER;
                celQtd.PaddingTop = 0;

                header5.AddCell(celQtd);
                PdfPCell celUn = new PdfPCell(new Phrase("UN ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                celUn.Border = PdfPCell.NO_BORDER;
                celUn.PaddingTop = 0;

                header5.AddCell(celUn);
                PdfPCell celVLUnit = new PdfPCell(new Phrase("VL.UNIT. ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                celVLUnit.Border = PdfPCell.NO_BORDER;
                celVLUnit.PaddingTop = 0;

                header5.AddCell(celVLUnit);
                PdfPCell celDesc = new PdfPCell(new Phrase("DESC. ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                celDesc.Border = PdfPCell.NO_BORDER;
                celDesc.PaddingTop = 0;

                header5.AddCell(celDesc);
                PdfPCell celTotal = new PdfPCell(new Phrase("TOTAL ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                celTotal.Border = PdfPCell.NO_BORDER;
                celTotal.PaddingTop = 0;

                header5.AddCell(celTotal);

                // Uses the same seven widths as header5, so every item value lines up under its
                // heading.
                PdfPTable body = new PdfPTable(7);
                body.DefaultCell.Border = 0;
                body.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
                float[] larguraCelData2 = new float[] { 12f, 29f, 9f, 8f, 16f, 13f, 13f };
                body.SetWidths(larguraCelData2);
                body.WidthPercentage = 100;

                // qtdTotal adds up the rounded quantities of all items, not the number of item
                // lines. vdesc adds up the gross vProd values.
                decimal qtdTotal = 0;
                decimal vdesc = 0;
                // A single repository serves the unit-of-measure lookup for every item in the
                // loop.
                UnidadeMedidaRepository repoum = new UnidadeMedidaRepository(new MelbeTroContext());
                UnidadeMedida um = null;
                // Every pass adds exactly seven cells, one per column: code, description,
                // quantity, unit, unit price, discount and line total. This keeps every item on
                // its own row.
                foreach (var item in DadosXml.NFe.infNFe.det) {
                    PdfPCell IEDcodProduto = new PdfPCell(new Phrase(item.prod.cProd, new iTextSharp.text.Font(arial.BaseFont, 6, TextoRegular)));
                    IEDcodProduto.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                    IEDcodProduto.Border = PdfPCell.NO_BORDER;
                    IEDcodProduto.PaddingTop = 0;
                    body.AddCell(IEDcodProduto);

                    // The description cell holds the upper-cased product name, plus a second
                    // paragraph with the item's additional information when that is present.
                    PdfPCell IEDnmeProduto = new PdfPCell();
                    IEDnmeProduto.AddElement(new Paragraph(item.prod.xProd.ToUpper(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoRegular)));
                    IEDnmeProduto.Border = PdfPCell.NO_BORDER;
                    IEDnmeProduto.PaddingTop = 0;
                    if (!String.IsNullOrEmpty(item.infAdProd))
                        IEDnmeProduto.AddElement(new Paragraph(item.infAdProd.ToUpper(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoRegular)));
                    body.AddCell(IEDnmeProduto);

                    // The commercial unit code is the lookup key, and its ump_casasdecimais sets
                    // how many decimals the quantity keeps. Math.Round on a decimal rounds halves
                    // to even, so 1.2345 with 3 places becomes 1.234.
                    um = repoum.BuscarPorId(item.prod.uCom);
                    decimal qtd = Math.Round(item.prod.qCom, um.ump_casasdecimais);
                    qtdTotal = qtdTotal + qtd;
                    // ToString here follows the current thread culture, unlike the prices, which
                    // are formatted with pt-BR.
                    PdfPCell IEDQtd = new PdfPCell(new Phrase(qtd.ToString(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoRegular)));
                    IEDQtd.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                    IEDQtd.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                    IEDQtd.Border = PdfPCell.NO_BORDER;
                    IEDQtd.PaddingTop = 0;
                    body.AddCell(IEDQtd);

                    PdfPCell IEDUN = new PdfPCell(new Phrase(item.prod.uCom, new iTextSharp.text.Font(arial.BaseFont, 6, TextoRegular)));
                    IEDUN.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                    IEDUN.Border = PdfPCell.NO_BORDER;
                    IEDUN.PaddingTop = 0;
                    body.AddCell(IEDUN);

                    // Rounded to two decimals and shown with pt-BR grouping, so 1234.5 prints as
                    // 1.234,50.
                    decimal uncomercial = Math.Round(item.prod.vUnCom, 2);
                    PdfPCell IEDvlunit = new PdfPCell(new Phrase(String.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", uncomercial), new iTextSharp.text.Font(arial.BaseFont, 6, TextoRegular)));
                    IEDvlunit.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                    IEDvlunit.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                    IEDvlunit.Border = PdfPCell.NO_BORDER;
                    IEDvlunit.PaddingTop = 0;
                    body.AddCell(IEDvlunit);

                    // A present discount prints through its own ToString, in the current culture
                    // and without rounding. An absent one prints the literal 0,00.
                    PdfPCell IEDdesc = new PdfPCell(new Phrase(item.prod.vDesc.HasValue ? item.prod.vDesc.ToString() : "0,00", new iTextSharp.text.Font(arial.BaseFont, 6, TextoRegular)));
                    IEDdesc.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                    IEDdesc.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                    IEDdesc.Border = PdfPCell.NO_BORDER;
                    IEDdesc.PaddingTop = 0;
                    body.AddCell(IEDdesc);

                    // The line total is vProd plus vOutro minus vDesc, with a missing optional
                    // value counted as 0. For example, vProd 10.00, vOutro 0.50 and vDesc 1.00
                    // give 9.50, shown as 9,50.
                    decimal vOutro = item.prod.vOutro.HasValue ? item.prod.vOutro.Value : 0;
                    decimal vDesc = item.prod.vDesc.HasValue ? item.prod.vDesc.Value : 0;
                    decimal subtotal = item.prod.vProd + vOutro - vDesc;
                    string itemIEDsubtotal = String.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", subtotal);
                    vdesc = vdesc + item.prod.vProd;
                    PdfPCell IEDTotal = new PdfPCell(new Phrase(itemIEDsubtotal, new iTextSharp.text.Font(arial.BaseFont, 6, TextoRegular)));
                    IEDTotal.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                    IEDTotal.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                    IEDTotal.Border = PdfPCell.NO_BORDER;
                    IEDTotal.PaddingTop = 0;
                    body.AddCell(IEDTotal);
                }

                // Totals section with a label column and a value column in a 60:20 ratio, that is
                // 75% and 25%.
                PdfPTable Totais = new PdfPTable(2);
                Totais.DefaultCell.Border = 0;
                Totais.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
                float[] larguraCelData4 = new float[] { 60f, 20f };
                Totais.SetWidths(larguraCelData4);
                Totais.WidthPercentage = 800;

                //QTD TOTAL DE ITENS
                PdfPCell tOTDESC = new PdfPCell(new Phrase("QTD TOTAL DE ITENS ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                tOTDESC.Border = PdfPCell.NO_BORDER;
                tOTDESC.PaddingTop = 0;

                Totais.AddCell(tOTDESC);
                // Shows the summed quantities. For example, lines with quantities 1.5 and 2 print
                // 3.5. It is formatted in the current culture.
                PdfPCell celtOTDESC = new PdfPCell(new Phrase(qtdTotal.ToString(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                celtOTDESC.Border = PdfPCell.NO_BORDER;
                celtOTDESC.PaddingTop = 0;
                celtOTDESC.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;

                Totais.AddCell(celtOTDESC);

                //VALOR TOTAL
                string TotalSTR = String.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", DadosXml.NFe.infNFe.total.ICMSTot.vNF);
                // The printed total is the invoice total vNF taken from the XML, not the sum of
                // the line totals computed above.
                PdfPCell tOt = new PdfPCell(new Phrase("VALOR TOTAL R$ ", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                tOt.Border = PdfPCell.NO_BORDER;
                tOt.PaddingTop = 0;

                Totais.AddCell(tOt);
                PdfPCell TotalStrPDF = new PdfPCell(new Phrase(TotalSTR, new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                TotalStrPDF.Border = PdfPCell.NO_BORDER;
                TotalStrPDF.PaddingTop = 0;
                TotalStrPDF.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;

                Totais.AddCell(TotalStrPDF);

                //FORMA DE PAGAMENTO
                PdfPCell cElFPG = new PdfPCell(new Phrase("FORMA DE PAGAMENTO", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                cElFPG.Border = PdfPCell.NO_BORDER;
                cElFPG.PaddingTop = 0;

                Totais.AddCell(cElFPG);

                PdfPCell viPg = new PdfPCell(new Phrase("VALOR PAGO", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                viPg.Border = PdfPCell.NO_BORDER;
                viPg.PaddingTop = 0;
                viPg.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;

                viPg.VerticalAlignment = PdfPCell.ALIGN_RIGHT; Totais.AddCell(viPg);


                // The receipt prints one payment row, taken from the record Buscar returns for
                // this invoice's ntf_id. That record's fpg_id then gives the payment method's
                // description.
                NotaFiscalFormaPgto nfPG = new NotaFiscalFormaPgtoRepository(new MelbeTroContext()).Buscar(nfp => nfp.ntf_id == nota.ntf_id);
                FormaPagamentoRepository repo = new FormaPagamentoRepository(new MelbeTroContext());
                FormaPagamento fpg = repo.BuscarPorId(nfPG.fpg_id);

                // The amount actually paid, formatted with pt-BR grouping and two decimals like
                // the other monetary values.
                string pagoFPG = String.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:N}", nfPG.nfp_valor);

                PdfPCell cElFPG2 = new PdfPCell(new Phrase(fpg.fpg_descricao, new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                cElFPG2.Border = PdfPCell.NO_BORDER;
                cElFPG2.PaddingTop = 0;
                Totais.AddCell(cElFPG2);


                PdfPCell viPg2 = new PdfPCell(new Phrase(pagoFPG, new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                viPg2.Border = PdfPCell.NO_BORDER;
                viPg2.PaddingTop = 0;
                viPg2.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                Totais.AddCell(viPg2);


                // Key section: a fixed lookup instruction line, then the access key printed
                // exactly as Gerar received it.
                PdfPTable chave = new PdfPTable(1);
                chave.DefaultCell.Border = 0;
                chave.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                float[] larguraCelData2XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX = new float[] { 80f };
                chave.SetWidths(larguraCelData2XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX);
                chave.WidthPercentage = 35;

                PdfPCell conChave = new PdfPCell(new Phrase("Consulte Pela Chave De Acesso em www.sefaz.rs.gov.br/NFCE", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                conChave.Border = PdfPCell.NO_BORDER;
                conChave.PaddingTop = 0;
                conChave.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                chave.AddCell(conChave);


                PdfPCell celChave = new PdfPCell(new Phrase(chaveNFe, new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                celChave.Border = PdfPCell.NO_BORDER;
                celChave.PaddingTop = 0;
                celChave.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                chave.AddCell(celChave);

                //Dados Consumidor
                PdfPTable body1 = new PdfPTable(1);
                // Consumer section: a heading, an optional document line, then the name line.
                body1.DefaultCell.Border = 0;
                body1.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                float[] larguraCelData5 = new float[] { 80f };
                body1.SetWidths(larguraCelData5);
                body1.WidthPercentage = 35;

                PdfPCell consumidor = new PdfPCell(new Phrase("DADOS CONSUMIDOR", new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                consumidor.Border = PdfPCell.NO_BORDER;
                consumidor.PaddingTop = 0;
                consumidor.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                body1.AddCell(consumidor);


                // Stays empty when the XML has no recipient at all, so the name line reads just
                // "NOME: ".
                string nome = "";

                if (DadosXml.NFe.infNFe.dest != null) {

                    // A recipient with none of CPF, CNPJ or foreign ID is labelled as unidentified
                    // and gets no document line.
                    if (String.IsNullOrEmpty(DadosXml.NFe.infNFe.dest.CPF) && String.IsNullOrEmpty(DadosXml.NFe.infNFe.dest.CNPJ) && String.IsNullOrEmpty(DadosXml.NFe.infNFe.dest.idEstrangeiro)) {
                        nome = "CONSUMIDOR NÃO IDENTIFICADO";
                    } else {

                        // CPF takes precedence over CNPJ, so at most one document line is printed.
                        // A recipient with only a foreign ID gets no document line but still shows
                        // its xNome.
                        if (!String.IsNullOrEmpty(DadosXml.NFe.infNFe.dest.CPF)) {
                            CPF cpf = new CPF(DadosXml.NFe.infNFe.dest.CPF);
                            PdfPCell cpfCel = new PdfPCell(new Phrase("CPF: " + cpf.RetornaCpfFormatado(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                            cpfCel.Border = PdfPCell.NO_BORDER;
                            cpfCel.PaddingTop = 0;
                            cpfCel.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                            body1.AddCell(cpfCel);
                        } else if (!String.IsNullOrEmpty(DadosXml.NFe.infNFe.dest.CNPJ)) {
                            CNPJ cnp = new CNPJ(DadosXml.NFe.infNFe.dest.CNPJ);
                            PdfPCell cnpjCel = new PdfPCell(new Phrase("CNPJ: " + cnp.RetornaCnpjFormatado(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                            cnpjCel.Border = PdfPCell.NO_BORDER;
                            cnpjCel.PaddingTop = 0;
                            cnpjCel.HorizontalAlignment = PdfPCell.ALIGN_CENTER;

                            body1.AddCell(cnpjCel);
                        }
                        nome = DadosXml.NFe.infNFe.dest.xNome;
                    }
                }

                PdfPCell nomeCelula = new PdfPCell(new Phrase("NOME: " + nome, new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                nomeCelula.Border = PdfPCell.NO_BORDER;
                nomeCelula.PaddingTop = 0;
                nomeCelula.HorizontalAlignment = PdfPCell.ALIGN_CENTER;

                body1.AddCell(nomeCelula);

                //Dados NFCE
                PdfPTable body2 = new PdfPTable(1);
                body2.DefaultCell.Border = 0;
                body2.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                float[] larguraCelData6 = new float[] { 80f };
                body2.SetWidths(larguraCelData6);
                body2.WidthPercentage = 35;

                // Three-column row (30/30/40) for number, series and emission. It is nested as a
                // single cell of body2.
                PdfPTable body3 = new PdfPTable(3);
                body3.DefaultCell.Border = 0;
                body3.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                float[] larguraCelData7 = new float[] { 30, 30, 40 };
                body3.SetWidths(larguraCelData7);
                body3.WidthPercentage = 100;

                // Number, series and emission date come from the database record, not the XML, and
                // print in the current culture.
                PdfPCell cNFE = new PdfPCell(new Phrase("NFC-e Nº " + nota.ntf_numero.ToString(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                cNFE.Border = PdfPCell.NO_BORDER;
                cNFE.PaddingTop = 0;
                cNFE.HorizontalAlignment = PdfPCell.ALIGN_LEFT;

                body3.AddCell(cNFE);

                PdfPCell cNFSer = new PdfPCell(new Phrase("Série " + nota.ntf_serie.ToString(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                cNFSer.Border = PdfPCell.NO_BORDER;
                cNFSer.PaddingTop = 0;
                cNFSer.HorizontalAlignment = PdfPCell.ALIGN_LEFT;

                body3.AddCell(cNFSer);

                PdfPCell cNFMes = new PdfPCell(new Phrase("Emissão " + nota.ntf_dataemissao.ToString(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                cNFMes.Border = PdfPCell.NO_BORDER;
                cNFMes.PaddingTop = 0;
                cNFMes.HorizontalAlignment = PdfPCell.ALIGN_LEFT;

                body3.AddCell(cNFMes);

                body2.AddCell(body3);

                // The authorization protocol also comes from the database record.
                PdfPCell ProtocoloAuto = new PdfPCell(new Phrase("Protocolo De Autorização: " + nota.ntf_protocolonfe, new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                ProtocoloAuto.Border = PdfPCell.NO_BORDER;
                ProtocoloAuto.PaddingTop = 0;
                ProtocoloAuto.HorizontalAlignment = PdfPCell.ALIGN_CENTER;

                body2.AddCell(ProtocoloAuto);

                // The receipt timestamp is parsed from the protocol text. A value carrying a UTC
                // offset is converted to the server's local time before it is shown as short date
                // and short time.
                PdfPCell DataAuto = new PdfPCell(new Phrase("Data De Autorização: " + Convert.ToDateTime(DadosXml.protNFe.infProt.dhRecbto).ToShortDateString() + " " + Convert.ToDateTime(DadosXml.protNFe.infProt.dhRecbto).ToShortTimeString(), new iTextSharp.text.Font(arial.BaseFont, 6, TextoNegrito)));
                DataAuto.Border = PdfPCell.NO_BORDER;
                DataAuto.PaddingTop = 0;
                DataAuto.HorizontalAlignment = PdfPCell.ALIGN_CENTER;

                body2.AddCell(DataAuto);
                //Dados NFCE Fim

                //QRCode
                PdfPTable qrcode = new PdfPTable(1);
                // QR section: one centered cell holding the generated image.
                qrcode.DefaultCell.Border = 0;
                qrcode.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                float[] larguraCelData8 = new float[] { 80f };
                qrcode.SetWidths(larguraCelData8);
                qrcode.WidthPercentage = 35;

                // The payload is the QR text stored in the XML's supplementary block, rendered at
                // 115 by 115 pixels.
                var imgQRcode = GerarQrCode(115, 115, DadosXml.NFe.infNFeSupl._qrCode);
                // The bitmap goes into the PDF as its encoded bytes.
                PdfPCell celQRCode = new PdfPCell(iTextSharp.text.Image.GetInstance((byte[])new System.Drawing.ImageConverter().ConvertTo(imgQRcode, typeof(byte[]))));

                celQRCode.Border = PdfPCell.NO_BORDER;
                celQRCode.PaddingTop = 0;
                celQRCode.HorizontalAlignment = PdfPCell.ALIGN_CENTER;

                qrcode.AddCell(celQRCode);

                // Writing starts only now, once every section exists. The receipt sits at the left
                // of an A4 page with 4-point margins, and a long item list flows onto further
                // pages.
                DocumentoPdf = new Document(PageSize.A4);
                DocumentoPdf.SetMargins(4, 4, 4, 4);
                DocumentoPdf.AddCreationDate();
                // The writer must be attached before Open. The required order is GetInstance,
                // Open, Add, Close, or the content never reaches the stream.
                PdfWriter.GetInstance(DocumentoPdf, ms);
                DocumentoPdf.Open();

                // Final section order: header, item headings, items, separator, totals, separator,
                // key, consumer, invoice data, separator, QR code, separator.
                tabela.AddCell(table);
                tabela.AddCell(header5);
                tabela.AddCell(body);
                tabela.AddCell(linha);
                tabela.AddCell(Totais);
                tabela.AddCell(linha);
                tabela.AddCell(chave);
                tabela.AddCell(body1);
                tabela.AddCell(body2);
                tabela.AddCell(linha);
                tabela.AddCell(qrcode);
                tabela.AddCell(linha);

                DocumentoPdf.Add(tabela);

                // Close finishes the PDF structure in the stream. Reading the bytes before this
                // would return an incomplete file.
                DocumentoPdf.Close();

                return ms.ToArray();

            } catch (Exception ex) {
                throw ex;
            }
        }

        #region Funções Auxiliares
        /// <summary>
        /// Gera qrCode
        /// </summary>
        /// <param name="larg">Largura da imagem</param>
        /// <param name="alt">Altura da imagem</param>
        /// <param name="qrCode">String que irá ser transformada em QrCode</param>
        /// <returns>Imagem do QrCode</returns>
        public static System.Drawing.Image GerarQrCode(int larg, int alt, string qrCode) {
            // Configures a ZXing writer for a QR image of the requested pixel size.
            var writer = new BarcodeWriter();
            var options = new ZXing.Common.EncodingOptions {
                Width = larg,
                Height = alt,
                Margin = 0
            };
            // Level L is the lowest error-correction level, which leaves the most capacity for the
            // payload at a given size.
            options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.L);

            // Margin 0, set above, removes the quiet zone, so the modules reach the image edges.
            writer.Options = options;

            // QR code encoding format
            writer.Format = BarcodeFormat.QR_CODE;

            // Write renders the payload text as a bitmap of the configured size, and that bitmap
            // is wrapped in a new Bitmap to be returned.
            return new Bitmap(writer.Write(qrCode));
        }

        /// <summary>
        /// Shrinks the longer side by 10% of itself, rounded, and scales the other side in
        /// proportion. For example, height 40 and width 120 give a width of 108 and a height of
        /// 108*40/120 = 36. Height 200 and width 50 give 180 and 45. A 100 by 100 image becomes 90
        /// by 90. It scales the image passed in and returns that same object.
        /// </summary>
        public static iTextSharp.text.Image RedimensionarLogo(iTextSharp.text.Image logo, float altura, float largura) {
            iTextSharp.text.Image logoRedimensionada = logo;
            if (largura > altura) {
                double Y = largura * 0.1;
                // Rounded before subtracting, so the reduction is a whole number of points.
                Y = Math.Round(Y);
                var LARG = largura - (float)Y;
                var AL = (LARG * altura) / largura;
                // In this branch only the derived height is rounded. The width keeps whatever
                // fraction the subtraction left.
                AL = (float)Math.Round((Double)AL);
                logoRedimensionada.ScaleAbsolute(LARG, AL);
            } else if (altura > largura) {
                double Y = altura * 0.1;
                Y = Math.Round(Y);
                var AL = altura - (float)Y;
                var LARG = (AL * largura) / altura;
                // Mirrors the wide case: here the derived width is rounded and the height is left
                // as computed.
                LARG = (float)Math.Round((Double)LARG);
                logoRedimensionada.ScaleAbsolute(LARG, AL);
            } else {
                // Equal sides: each is reduced by its own rounded 10%, so the image stays square.
                double Y = altura * 0.1;
                Y = Math.Round(Y);
                double X = largura * 0.1;
                X = Math.Round(X);
                var AL = altura - (float)Y;
                var LARG = largura - (float)X;
                logoRedimensionada.ScaleAbsolute(LARG, AL);
            }
            return logoRedimensionada;
        }

        #endregion

    }
}
