// Stand-ins for the routes the PDV calls that no Application AppService serves, answered by ServidorApi as the others:
// RelatorioJasper/* stands in for the Jasper report server (a renderer): the report's definition from the ERP's table
// RelatorioJasper and a one-page PDF naming the report and its parameters; sincronizar/download/DownloadImagemProdutos
// zips the product images the ERP keeps (MongoDB, ProdutoImagem) that the PDV lacks by name and md5.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Ionic.Zip;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using Newtonsoft.Json.Linq;

namespace MelbeTroApi
{
    public class RelatorioJasperAppService
    {
        public RelatorioJasperDTO BuscarRelatorio(int relatorioId)
        {
            var contexto = new MelbeTroContext();
            var relatorio = contexto.Set<RelatorioJasper>().FirstOrDefault(r => r.rel_id == relatorioId);
            if (relatorio == null)
                return null;
            return new RelatorioJasperDTO
            {
                rel_id = relatorio.rel_id, grj_id = relatorio.grj_id, rel_nome = relatorio.rel_nome, rel_descricao = relatorio.rel_descricao,
                rel_nomearquivo = relatorio.rel_nomearquivo, rel_datacadastro = relatorio.rel_datacadastro,
                listaParametros = contexto.Set<RelatorioParametroJasper>().Where(p => p.rel_id == relatorioId).OrderBy(p => p.rpj_ordem).ToList()
                    .Select(p => new RelatorioParametroJasperDTO
                    {
                        rpj_id = p.rpj_id, rpj_linha = p.rpj_linha, rpj_nomeelemento = p.rpj_nomeelemento, rpj_coluna = p.rpj_coluna, rpj_label = p.rpj_label,
                        rpj_placeholder = p.rpj_placeholder, rpj_mensagemobrigatorio = p.rpj_mensagemobrigatorio, rpj_tipoelemento = p.rpj_tipoelemento,
                        rpj_obrigatorio = p.rpj_obrigatorio, rpj_options = p.rpj_options, rpj_ordem = p.rpj_ordem
                    }).ToList()
            };
        }

        /// <summary>The report as a one-page PDF (answered as base64 text) naming it, its file and its parameters.</summary>
        public byte[] RetornaDadosRelatorio(string pathRelatorio, string parametros, string tipo, string nomeRelatorio)
        {
            using (var memoria = new MemoryStream())
            {
                var documento = new Document(PageSize.A4);
                PdfWriter.GetInstance(documento, memoria);
                documento.Open();
                documento.Add(new Paragraph(nomeRelatorio + " (" + pathRelatorio + ")"));
                foreach (var parametro in string.IsNullOrEmpty(parametros) ? new JArray() : JArray.Parse(parametros))
                    documento.Add(new Paragraph(parametro["nome"] + ": " + parametro["valor"]));
                documento.Close();
                return memoria.ToArray();
            }
        }
    }

    public class DownloadAppService
    {
        /// <summary>
        /// A zip of the main image of each product of the company, named produto_&lt;pro_id&gt;.jpg as the PDV shows them,
        /// leaving out those the PDV already has (imagensExistentes: [{nome, md5}], md5 in base64).
        /// </summary>
        public MemoryStream DownloadImagemProdutos(int codigoEmpresa, long codigoLocal, string imagensExistentes)
        {
            var existentes = string.IsNullOrEmpty(imagensExistentes) ? new JArray() : JArray.Parse(imagensExistentes);
            var memoria = new MemoryStream();
            using (var zip = new ZipFile())
            {
                foreach (var imagem in new MongoDbRepository<ProdutoImagem>().BuscarPor(i => i.emp_id == codigoEmpresa)
                                           .GroupBy(i => i.pro_id).Select(g => g.OrderByDescending(i => i.principal).ThenBy(i => i.sequencia).First()))
                {
                    var bytes = imagem.imagem ?? Convert.FromBase64String(imagem.conteudoImagem);
                    var nome = "produto_" + imagem.pro_id + ".jpg";
                    var md5 = Convert.ToBase64String(MD5.Create().ComputeHash(bytes));
                    if (!existentes.Any(e => (string)e["nome"] == nome && (string)e["md5"] == md5))
                        zip.AddEntry(nome, bytes);
                }
                zip.Save(memoria);
            }
            return memoria;
        }
    }
}
