/*
 * Serves product data over HTTP: stock totals for a product or one of its grades, a paged and
 * filtered product list, and a lookup by barcode. Every handler runs the same steps in order. It
 * adds CORS headers, answers an OPTIONS preflight with 200, checks the caller through
 * Autenticacao, then reads query-string parameters and replies with JSON. Stock figures come from
 * EstoqueAppService, while the list and barcode lookups build SQL text and run it through
 * RepositorioBase on a new BancoDados per request. For grade rows, a second query per row joins
 * that grade's modality descriptions into one field.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.RestServer.DTO;
using System;
using System.Text;

namespace MelbeTro.PDV.Desktop.RestServer
{
    /// <summary>
    /// Grapevine finds this class through RestResource and maps each RestRoute method to its path;
    /// the class keeps no fields, so each call builds its own services and repositories.
    /// </summary>
    [RestResource]
    public class ProdutosResource
    {
        [RestRoute(PathInfo = "/consultaestoqueproduto")]
        public IHttpContext ConsultaEstoqueProduto(IHttpContext context)
        {

            // The headers are added before any early return so the preflight answer below carries
            // them, since a browser on another origin refuses the real request when the preflight
            // lacks them.
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            // Preflight is answered before authentication because browsers send it without the
            // Authorization header.
            if (context.Request.HttpMethod == HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.Ok;
                context.Response.SendResponse("Ok");
                return context;
            }

            // AutenticaUsuario returns whether the caller is valid; on false the handler stops and
            // returns what RetornaErroAutenticacao produces, so no data is read.
            var usuario_valido = Autenticacao.AutenticaUsuario(context);

            if (!usuario_valido)
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }
            
            // codigoProduto is required: Get returns null when the parameter is absent and
            // long.Parse then throws, as it does for non-numeric text such as "12a".
            string codigoProduto = context.Request.QueryString.Get("codigoProduto");

            var estoqueService = new EstoqueAppService();
            // The object from ConsultarEstoqueApi is serialized as is, so the JSON shape follows
            // that type.
            var estoqueTotal = estoqueService.ConsultarEstoqueApi(long.Parse(codigoProduto));

            context.Response.ContentType = ContentType.JSON;
            context.Response.SendResponse(JsonConvert.SerializeObject(estoqueTotal));

            return context;
        }

        [RestRoute(PathInfo = "/consultaestoqueprodutograde")]
        public IHttpContext ConsultaEstoqueProdutoGrade(IHttpContext context)
        {

            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");


            if (context.Request.HttpMethod == HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.Ok;
                context.Response.SendResponse("Ok");
                return context;
            }

            var usuario_valido = Autenticacao.AutenticaUsuario(context);

            if (!usuario_valido)
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }
            
            string codigoProduto = context.Request.QueryString.Get("codigoProduto");
            string codigoProdutoGrade = context.Request.QueryString.Get("codigoProdutoGrade");


            var estoqueService = new EstoqueAppService();
            // Convert.ToInt64 returns 0 for a null string, so a request without codigoProdutoGrade
            // passes 0 and proid is never null here; non-numeric text throws FormatException.
            long? proid = Convert.ToInt64(codigoProdutoGrade);
            var estoqueTotal = estoqueService.ConsultarEstoqueGradesApi(long.Parse(codigoProduto), proid);

            context.Response.ContentType = ContentType.JSON;
            // Unlike /consultaestoqueproduto, this reply sets UTF-8 explicitly, as the list and
            // barcode replies below do.
            context.Response.ContentEncoding = Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(estoqueTotal));

            return context;
        }

        [RestRoute(PathInfo = "/produtos")]
        public IHttpContext DownloadDados(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.Ok;
                context.Response.SendResponse("Ok");
                return context;
            }

            var usuario_valido = Autenticacao.AutenticaUsuario(context);

            if (!usuario_valido)
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var repositorio = new RepositorioBase<ProdutoDTO>(new BancoDados());
            
            var filtro = context.Request.QueryString.Get("filtro");
            var nroRegistros = context.Request.QueryString.Get("nroRegistros");
            var pagina = context.Request.QueryString.Get("pagina");

            // With no filtro the variable stays null or empty and concatenates as an empty string,
            // so the query lists every active product.
            if (!string.IsNullOrEmpty(filtro))
            {
                // Single quotes are doubled so a quote in the search text is read as a character
                // inside the quoted SQL values, e.g. O'Neil becomes O''Neil.
                filtro = filtro.Replace("'", "''");
                // The search text must match product code, product EAN, grade EAN, reference or
                // label code exactly, or appear anywhere in the description through LIKE '%...%',
                // so "caneta" finds any description containing it.
                filtro = " AND (Produto.pro_codigo = '" + filtro + "' OR Produto.pro_ean = '" + filtro + "' OR ProdutoGrade.prg_ean = '" + filtro + "' OR Produto.pro_referencia = '" + filtro + "' OR Produto.pro_codigoetiqueta = '" + filtro + "' OR Produto.pro_descricao LIKE '%"+filtro+"%')";
            }

            // Paging is 1-based: LIMIT nroRegistros OFFSET (pagina - 1) * nroRegistros, so
            // nroRegistros=20 and pagina=3 give LIMIT 20 OFFSET 40, rows 41 to 60; int.Parse
            // throws if either is missing. The LEFT JOIN on ProdutoGrade gives one row per grade,
            // or one row with null grade columns for a product without grades. ean prefers a
            // non-empty grade barcode; valorvenda comes from the main price list item for that
            // grade when pro_usagrade is 1, otherwise from the item with no grade.
            var sql = @"SELECT Produto.pro_id, Produto.pro_descricao, Produto.pro_codigo, Produto.pro_ean, 
                           CASE 
                                WHEN (ProdutoGrade.prg_ean <> '') THEN ProdutoGrade.prg_ean
                                ELSE Produto.pro_ean
                           END AS ean,
                           ProdutoGrade.prg_valorvenda,
                           CASE
                                WHEN (Produto.pro_usagrade = 1) THEN (SELECT pg.lpi_valorvenda FROM ListaPrecoItem as pg where pg.pro_id = Produto.pro_id AND pg.prg_id = ProdutoGrade.prg_id AND pg.ltp_id IN (SELECT ltp_id FROM ListaPreco WHERE ListaPreco.ltp_principal = 1))
                                ELSE (SELECT pg.lpi_valorvenda FROM ListaPrecoItem as pg where pg.pro_id = Produto.pro_id AND pg.prg_id IS NULL AND pg.ltp_id IN (SELECT ltp_id FROM ListaPreco WHERE ListaPreco.ltp_principal = 1))
                           END AS valorvenda, ProdutoGrade.prg_id, Produto.ump_id, Marca.mar_nome, GrupoProduto.gru_nome, SubgrupoProduto.sgp_nome
                           FROM Produto
                           LEFT JOIN ProdutoGrade ON (Produto.pro_id = ProdutoGrade.pro_id)
                           LEFT JOIN Marca ON (Marca.mar_id = Produto.mar_id)
                           LEFT JOIN SubgrupoProduto ON (SubgrupoProduto.sgp_id = Produto.sgp_id)
                           LEFT JOIN GrupoProduto on (SubgrupoProduto.gru_id = GrupoProduto.gru_id)
                           WHERE Produto.pro_ativo = 1 " + filtro + @" LIMIT " + int.Parse(nroRegistros) + " OFFSET " + ((int.Parse(pagina)-1) * int.Parse(nroRegistros)).ToString();

            var resultado = repositorio.ComandoSql(sql);

            // Created once and reused for every row's modality query in the loop below.
            var repositorioModalidade = new RepositorioBase<ModalidadeGrade>(new BancoDados());

            foreach(var p in resultado)
            {
                // Rows without a grade keep modalidade as the main query returned it; each grade
                // row costs one extra query.
                if (p.prg_id.HasValue)
                {
                    // Filtering on ProdutoModalidadeGrade.prg_id keeps only modalities linked to
                    // this grade; prg_id is numeric, so it is appended without quotes.
                    var sqlModalidade = @"SELECT ModalidadeGrade.mgp_descricao
                                             FROM ModalidadeGrade
                                             LEFT JOIN ProdutoModalidadeGrade ON (ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id)
                                             WHERE ProdutoModalidadeGrade.prg_id = " + p.prg_id.ToString();

                    var resultadoModalidades = repositorioModalidade.ComandoSql(sqlModalidade);

                    foreach (var m in resultadoModalidades)
                    {
                        // Descriptions are joined with " | " in the order the query returns them:
                        // "M" then "Azul" gives "M | Azul".
                        if (string.IsNullOrEmpty(p.modalidade))
                        {
                            p.modalidade = m.mgp_descricao;
                        }
                        else
                        {
                            p.modalidade = p.modalidade + " | " + m.mgp_descricao;
                        }
                    }
                }
            }

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;

            // Serialized after the loop, so each DTO already carries its joined modalidade.
            context.Response.SendResponse(JsonConvert.SerializeObject(resultado));

            return context;
        }

        [RestRoute(PathInfo = "/produto")]
        public IHttpContext BuscaProdutoPorEan(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.Ok;
                context.Response.SendResponse("Ok");
                return context;
            }

            var usuario_valido = Autenticacao.AutenticaUsuario(context);

            if (!usuario_valido)
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var repositorio = new RepositorioBase<ProdutoDTO>(new BancoDados());

            // ean?.Replace keeps a missing parameter null, and null concatenates as an empty
            // string, so the query then looks for an empty EAN.
            var ean = context.Request.QueryString.Get("ean");
            ean = ean?.Replace("'", "''");

            // Unlike /produtos, price comes from INNER JOINs on ListaPrecoItem and the main
            // ListaPreco, so only products with a main price list entry are returned. coalesce
            // turns a null grade id on either side into 0, pairing a product without grades with
            // its gradeless price item. valorvenda prefers the grade's own price when above 0,
            // e.g. prg_valorvenda 0 and lpi_valorvenda 9.90 gives 9.90. There is no paging, and
            // either barcode can match.
            var sql = @"SELECT Produto.pro_id, Produto.pro_descricao, Produto.pro_codigo, Produto.pro_ean, 
                           CASE 
                                WHEN (ProdutoGrade.prg_ean <> '') THEN ProdutoGrade.prg_ean
                                ELSE Produto.pro_ean
                           END AS ean,
                           ListaPrecoItem.lpi_valorvenda, ProdutoGrade.prg_valorvenda,
                           CASE
                                WHEN (ProdutoGrade.prg_valorvenda > 0) THEN ProdutoGrade.prg_valorvenda
                                ELSE ListaPrecoItem.lpi_valorvenda
                           END AS valorvenda, ProdutoGrade.prg_id, Produto.ump_id, Marca.mar_nome, GrupoProduto.gru_nome, SubgrupoProduto.sgp_nome
                           FROM Produto
                           LEFT JOIN Marca ON (Marca.mar_id = Produto.mar_id)
                           LEFT JOIN SubgrupoProduto ON (SubgrupoProduto.sgp_id = Produto.sgp_id)
                           LEFT JOIN GrupoProduto on (SubgrupoProduto.gru_id = GrupoProduto.gru_id)
                           INNER JOIN ListaPrecoItem ON (Produto.pro_id = ListaPrecoItem.pro_id and coalesce(ProdutoGrade.prg_id,0) = coalesce(ListaPrecoItem.prg_id,0) )
                           INNER JOIN ListaPreco ON (ListaPrecoItem.ltp_id = ListaPreco.ltp_id AND ListaPreco.ltp_principal = 1)
                           LEFT JOIN ProdutoGrade ON (Produto.pro_id = ProdutoGrade.pro_id)
                           WHERE Produto.pro_ativo = 1 AND (Produto.pro_ean = '"+ ean +"' OR ProdutoGrade.prg_ean = '"+ean+"')";

            var resultado = repositorio.ComandoSql(sql);

            var repositorioModalidade = new RepositorioBase<ModalidadeGrade>(new BancoDados());

            foreach (var p in resultado)
            {
                // The modality step from /produtos: one extra query per grade row, with
                // descriptions joined by " | ".
                if (p.prg_id.HasValue)
                {
                    var sqlModalidade = @"SELECT ModalidadeGrade.mgp_descricao
                                             FROM ModalidadeGrade
                                             LEFT JOIN ProdutoModalidadeGrade ON (ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id)
                                             WHERE ProdutoModalidadeGrade.prg_id = " + p.prg_id.ToString();

                    var resultadoModalidades = repositorioModalidade.ComandoSql(sqlModalidade);

                    foreach (var m in resultadoModalidades)
                    {
                        if (string.IsNullOrEmpty(p.modalidade))
                        {
                            p.modalidade = m.mgp_descricao;
                        }
                        else
                        {
                            p.modalidade = p.modalidade + " | " + m.mgp_descricao;
                        }
                    }
                }
            }

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;

            // A barcode with no match is still sent as JSON, an empty array, not as an error.
            context.Response.SendResponse(JsonConvert.SerializeObject(resultado));

            return context;
        }
    }
}
