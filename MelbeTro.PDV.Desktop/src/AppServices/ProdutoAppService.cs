/*
 * Serves the point-of-sale screens with product data from the local SQLite database, returned as
 * JSON strings. Most queries are built as SQL text and run through RepositorioBase.ComandoSql into
 * DTOs. Price-aware methods first call BuscaTabelaPrecoPadrao, which resolves the default price
 * list once and caches it in static Program fields for later calls. Free-text values are passed
 * through EscaparSql before they are placed inside quoted literals. Separately, product images are
 * synced with the remote API by comparing MD5 hashes, and lot balances are refreshed from the API
 * into the local table before they are listed.
 */
using Ionic.Zip;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Each method opens its own repository over a new BancoDados unless it uses one of the fields
    /// below, so no query shares state with another except the cached price list in Program.
    /// </summary>
    public class ProdutoAppService
    {
        /// <summary>
        /// Typed as ProdutoDTO so raw SQL in ListarProdutoCodigo can return joined columns such as
        /// the price and the grade text.
        /// </summary>
        private RepositorioBase<ProdutoDTO> _repositorioProduto = new RepositorioBase<ProdutoDTO>(new BancoDados());
        RepositorioBase<Produto> repositorio = new RepositorioBase<Produto>(new BancoDados());
        /// <summary>
        /// Receives lot rows pulled from the API in BuscaSaldoLotesAPI, which upserts them one by
        /// one.
        /// </summary>
        RepositorioBase<ProdutoLote> repositorioLote = new RepositorioBase<ProdutoLote>(new BancoDados());
        RepositorioBase<MelbeTro.Data.Local.Entidades.ConfigPdv> repositorioConfig = new RepositorioBase<ConfigPdv>(new BancoDados());
        /// <summary>
        /// Replaced in the constructor, so the instance created here is never what callers see.
        /// </summary>
        MelbeTro.Data.Local.Entidades.ConfigPdv configPdv = new ConfigPdv();

        public ProdutoAppService()
        {
            // DefaultIfEmpty(null) makes configPdv null instead of throwing when the ConfigPdv
            // table is empty.
            configPdv = repositorioConfig.ListarTodos().DefaultIfEmpty(null).FirstOrDefault();
        }

        /// <summary>
        /// Returns every Produto row with no active flag or price filter applied.
        /// </summary>
        public string BuscaProduto() {
            return JsonConvert.SerializeObject(repositorio.ListarTodos());
        }

        /// <summary>
        /// Resolves the default price list id: a list flagged ltp_principal, preferring one bound
        /// to Program.CodigoLocal and then one with no location. A non-null result is cached in
        /// Program.CodigoListaPrecoPadraoLocal, so every later call returns the cached value
        /// without querying.
        /// </summary>
        private long? BuscaTabelaPrecoPadrao() {
            // While nothing is cached this query runs on each call, including calls that end by
            // throwing.
            if (Program.CodigoListaPrecoPadraoLocal  == null) {
                var _listaPreco = new RepositorioBase<MelbeTro.Data.Local.Entidades.ListaPreco>(new BancoDados()).Consultar<MelbeTro.Data.Local.Entidades.ListaPreco>(l => l.ltp_principal == true);

                long? _codigoListaPreco;
                _codigoListaPreco = null;
                if (_listaPreco.Any())
                {
                    //Se só tem um então não precisa consultar o número de registros, já pega ele mesmo
                    if (_listaPreco.Count() == 1)
                    {
                        // A single principal list is taken whatever its loc_id, even if it belongs
                        // to another location.
                        _codigoListaPreco = _listaPreco.FirstOrDefault().ltp_id;
                    }
                    else
                    {
                        // With several principal lists, the one for this terminal's location wins;
                        // DefaultIfEmpty(null) plus ?. leaves null when none match instead of
                        // throwing.
                        _codigoListaPreco = (_listaPreco
                            .Where(l => l.loc_id == Program.CodigoLocal)
                            .DefaultIfEmpty(null)
                            .FirstOrDefault())?.ltp_id;
                    }
                    //Validação para se a tabela de preço buscar só ela e não for local
                    if (_codigoListaPreco == null)
                    {
                        // Example: principal lists A (loc_id 5) and B (loc_id null) with
                        // CodigoLocal 7; the location search finds nothing, so B is chosen here.
                        _codigoListaPreco = (_listaPreco.Where(l => l.loc_id == null).DefaultIfEmpty(null).FirstOrDefault())?.ltp_id;
                    }

                    // Both the string and the nullable forms are stored; when no list matched, the
                    // string becomes empty and the long stays null, so the cache is not set.
                    Program.CodigoPrecoPadraoLocal = "" + _codigoListaPreco;
                    Program.CodigoListaPrecoPadraoLocal = _codigoListaPreco;
                }
                // Reached with null both when there is no principal list at all and when none fits
                // the location, so every price query fails before any SQL is built.
                if (_codigoListaPreco == null)
                    throw new ArgumentException("Lista de preço não encontrada para o local!");

                return _codigoListaPreco;
            } else
                return Program.CodigoListaPrecoPadraoLocal;
        }

        /// <summary>
        /// Counts active products priced in the default list that match filtro, using the same
        /// matching as the search; the joins mean a product with grades is counted once per grade
        /// row.
        /// </summary>
        public int TotalRegistrosFiltro(string filtro) {
            var _codigoListaPreco = BuscaTabelaPrecoPadrao();

            // The ltp_id test is in WHERE, so rows without a price item in the default list are
            // dropped even though the join is a left join.
            string _sql = @" select Count(produto.pro_id) as total
                            from produto
                            left join produtograde on(produtograde.pro_id = produto.pro_id)
                            left join listaprecoitem on(produto.pro_id = Listaprecoitem.pro_id and coalesce(produtograde.prg_id,0) = coalesce(Listaprecoitem.prg_id,0))                            
                            where  produto.pro_ativo = 1 and Listaprecoitem.ltp_id =  "+ _codigoListaPreco;


            // filtro drives two inputs: the escaped text for LIKE tests, and its digits only for
            // code and EAN tests.
            if (!string.IsNullOrEmpty(filtro))
            {
                // The digits are converted to a number so they can be compared to pro_codigo as a
                // number; 0 means there is no code to test.
                var _filtro = TextoHelper.RetornaNumeros(filtro);
                long _filtroCodigo = Convert.ToInt64(_filtro);
                var _filtroSql = EscaparSql(filtro);

                _sql += @" and (produto.pro_descricao like '%" + _filtroSql +
                    "%' or produto.pro_codigoetiqueta like '%" + _filtroSql +
                    "%' or produto.pro_modelo like '%" + _filtroSql +
                    "%' or produto.pro_referencia like '%"+ _filtroSql +
                    "%' ";
                // Example: filtro "abc123" adds pro_codigo = 123 as an extra OR alongside the text
                // LIKEs.
                if (_filtroCodigo != 0)
                {
                    _sql += " or produto.pro_codigo = " + _filtroCodigo;
                }
                // The EAN test uses only the digits, so "789-1" searches EANs containing "7891".
                if (!string.IsNullOrEmpty(_filtro))
                {
                    _sql += @" or produto.pro_ean like '%" + _filtro + "%'";
                }
                _sql += @" )";
            }
            // ListaProdutoComGradeePrecoDTO is reused only for its total column; First() assumes
            // the count query always returns one row.
            var _repositorio = new RepositorioBase<ListaProdutoComGradeePrecoDTO>(new BancoDados());
            var _total = _repositorio.ComandoSql(_sql).First().total;
            return _total.Value;
        }


        /// <summary>
        /// Lists the active components of kit IdProduto: ProdutoKitComposicao.pro_id is the kit and
        /// pro_iditemkit is each component product.
        /// </summary>
        public string RetornaDadosKitComposicao(long IdProduto)
        {
            // Price and quantity come from the composition row (pkc_valorunitario is renamed
            // lpi_valorvenda), not from a price list; grade holds the component grade's attribute
            // descriptions joined by GROUP_CONCAT, and descricaokit is the kit's own description.
            string _sql = @"select ProdutoKitComposicao.pkc_id,ProdutoKitComposicao.pro_id as pro_idkit,produto.pro_id, produto.pro_descricao, produto.pro_codigo,produto.pro_usabalanca,produto.pro_kitcomposicao,produto.pro_ean, produto.ump_id,produto.pro_codigoetiqueta,produto.pro_ean, produto.ump_id,
                                (select GROUP_CONCAT(ModalidadeGrade.mgp_descricao) from ModalidadeGrade
                                    left join ProdutoModalidadeGrade on (ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id)
                                    where ProdutoGrade.pro_id = Produto.pro_id and  ProdutoModalidadeGrade.prg_id = ProdutoGrade.prg_id
                                    and ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id
                                ) as grade ,
	                            ( select Produto.pro_descricao from Produto
		                                    where ProdutoKitComposicao.pro_id = Produto.pro_id
			                             ) as descricaokit,
                            produtograde.prg_id, produtograde.prg_codigoetiqueta,
                            ProdutoKitComposicao.pkc_valorunitario as lpi_valorvenda, ProdutoKitComposicao.pkc_qtde
                                from produto
                                inner join ProdutoKitComposicao on(ProdutoKitComposicao.pro_iditemkit = Produto.pro_id and ProdutoKitComposicao.pkc_ativo = 1)
                                left join produtograde on(produtograde.pro_id = ProdutoKitComposicao.pro_iditemkit and produtograde.prg_id = ProdutoKitComposicao.prg_id and ProdutoGrade.prg_ativa = 1)
                            where produto.pro_ativo = 1 and ProdutoKitComposicao.pro_id = " + IdProduto;


            var _repositorio = new RepositorioBase<ListaProdutosKitDTO>(new BancoDados());
            return JsonConvert.SerializeObject(_repositorio.ComandoSql(_sql));
        }

        /// <summary>
        /// Returns one page of products priced in the default list together with the total match
        /// count, as a RetornoPaginacao in JSON.
        /// </summary>
        public string ListarComPaginacao(int pagina, int nroRegistros, string ordem, string filtro = null) {

            var _codigoListaPreco = BuscaTabelaPrecoPadrao();
            var _repositorio = new RepositorioBase<ListaProdutoComGradeePrecoDTO>(new BancoDados());
            IQueryable<ListaProdutoComGradeePrecoDTO> ret;
            var OrdemDirecao = "asc";
            var ordemCampo = "valor";

            // ordem carries its direction as a sign: "-valor" gives valor desc and "+pro_codigo"
            // gives pro_codigo asc; any other text is used as the column name unchanged.
            if (!string.IsNullOrEmpty(ordem))
            {
                if (ordem.Contains("-"))
                    OrdemDirecao = "desc";
                ordemCampo = ordem.Replace("-", "").Replace("+", "");
            }
            //Filtro deve considerar apenas letras caso o filtro contenha numeros
            var filtrotLestras = TextoHelper.RetornaLetras(filtro);

            // The grade descriptions are merged into descricaograde, and the price is formatted by
            // SQLite printf with two decimals, so lpi_valorvenda comes back as text.
            string _sql = @" select distinct produto.pro_id, produto.pro_descricao, produto.pro_codigo,produto.pro_usabalanca,produto.pro_kitcomposicao, produtograde.prg_id, produtograde.prg_codigoetiqueta, produto.pro_controlelote,
                                produto.pro_codigoetiqueta,produtograde.prg_ean,
                                produto.pro_ean, produto.ump_id, Listaprecoitem.ltp_id,
                            (
                            select GROUP_CONCAT(ModalidadeGrade.mgp_descricao) from ModalidadeGrade
                            left join ProdutoModalidadeGrade on(ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id)
                            where ProdutoGrade.pro_id = Produto.pro_id and  ProdutoModalidadeGrade.prg_id = ProdutoGrade.prg_id
                            and ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id
                            ) as descricaograde ,
                            printf(' % .2f', listaprecoitem.lpi_valorvenda) AS lpi_valorvenda
                            from produto
                            left join produtograde on(produtograde.pro_id = produto.pro_id and ProdutoGrade.prg_ativa =1)
                            left join listaprecoitem on(produto.pro_id = Listaprecoitem.pro_id and coalesce(produtograde.prg_id,0) = coalesce(Listaprecoitem.prg_id,0))                            
                            where listaprecoitem.ltp_id =  "+ _codigoListaPreco;

            // The active-product condition and the text matches are appended only when filtro is
            // non-empty.
            if (!string.IsNullOrEmpty(filtro))
            {
                // Digits taken from filtro feed the code and EAN tests, which are added below only
                // when filtro has no letters at all.
                var _filtro = TextoHelper.RetornaNumeros(filtro);
                long _filtroCodigo = Convert.ToInt64(_filtro);
                var _filtroSql = EscaparSql(filtro);

                _sql += @" and produto.pro_ativo = 1 and (produto.pro_descricao like '%" + _filtroSql +
                    "%' or produto.pro_codigoetiqueta like '%" + _filtroSql +
                    "%' or produto.pro_referencia like '%" + _filtroSql +
                    "%' or produtograde.prg_codigoetiqueta like '%" + _filtroSql +
                    "%' ";
                //Só vai lançar o número caso não tenha descrição, se tiver descrição só busca por descrição.  Ficando assim o cenario
                // SE TIVER DESCRICAO B Busca por Descrição
                // SE TIVER SOMENTE NUMEROS ou Tiver Numeros e letra/letras. Busca por Numero
                if (filtrotLestras == "")
                {
                    if (_filtroCodigo != 0)
                    {
                        _sql += " or produto.pro_codigo = " + _filtroCodigo;
                    }
                    if (!string.IsNullOrEmpty(_filtro))
                    {
                        _sql += @" or produto.pro_ean like '%" + _filtro + "%' or produtograde.prg_ean like '%" + _filtro + "%'";
                    }
                }
                _sql += @")";
            }
            // The count wraps the query before ORDER BY and LIMIT are added, so total covers every
            // matching row, not only the page.
            var _sqlTotal = "select count(*) as total from (" + _sql + ")";
            // ordemCampo is never empty once ordem is set, so this test in effect depends on ordem
            // alone.
            if (!string.IsNullOrEmpty(ordem) && !string.IsNullOrEmpty(ordemCampo))
            {
                _sql += @" order by " + ordemCampo + " " + OrdemDirecao;
            }
            else
            {
                _sql += @" order by produto.pro_descricao asc";
            }
            // offset is left for SQLite to compute: pagina 3 with nroRegistros 20 gives limit 20
            // offset (2 * 20), so rows 41 to 60 are returned; pagina 0 gives a negative offset.
            _sql += " limit " + nroRegistros + " offset(" + (pagina - 1) + " * " + nroRegistros + ")";
            ret = _repositorio.ComandoSql(_sql);

            // The SQL ORDER BY decides which rows fall on the page; OrderBy("pro_descricao") then
            // reorders only the fetched page by description.
            var retornoPaginacao = new RetornoPaginacao<ListaProdutoComGradeePrecoDTO>
            {
                dados = ret.OrderBy("pro_descricao"),
                
                total = _repositorio.ComandoSql(_sqlTotal).First().total.Value
            };
            return JsonConvert.SerializeObject(retornoPaginacao);
        }

        /// <summary>
        /// Finds products by matching the value against Produto.pro_id or a grade EAN; the inner
        /// join on ProdutoGrade means products with no grade row are never returned.
        /// </summary>
        public string ListarProdutoCodigoEan(string codigoEan)
        {
            string _Sql = $@"SELECT Produto.pro_id, Produto.pro_descricao FROM ProdutoGrade inner join Produto on(ProdutoGrade.pro_id = Produto.pro_id)
            WHERE Produto.pro_id = '{EscaparSql(codigoEan)}' or ProdutoGrade.prg_ean = '{EscaparSql(codigoEan)}'";

            return JsonConvert.SerializeObject(repositorio.ComandoSql(_Sql));
        }

        /// <summary>
        /// Reads a 13-character scale barcode: the first par_numerodigitos + 1 characters are the
        /// product EAN, and positions 7 to 11 hold a number. Returns null when the code is not 13
        /// long, the parameter is unset or no product has that EAN.
        /// </summary>
        private ProdutoBalancaDTO VericarSeEANProdutoBalanca(string codigoEan)
        {
            var paramEmpresaAppService = new ParametrosEmpresaAppService();
            var _parametroEmpresa = paramEmpresaAppService.RetornaDadosParametrosEmpresa();
            ProdutoBalancaDTO _infoEanBalanca = null;
            MelbeTro.Data.Local.Entidades.Produto _produto = null;

            if (!string.IsNullOrEmpty(codigoEan) && codigoEan.Length == 13)
            {
                if (_parametroEmpresa.par_numerodigitos.HasValue)
                {
                    // Example: par_numerodigitos 6 takes the first 7 characters; for
                    // "2001234012508" that gives "2001234", which must equal a stored pro_ean.
                    string _codBarrasProduto = codigoEan.Substring(0, _parametroEmpresa.par_numerodigitos.Value + 1);

                    if (!string.IsNullOrEmpty(_codBarrasProduto))
                        _produto = repositorio.Buscar(p => p.pro_ean == _codBarrasProduto);

                    if (_produto != null)
                    {
                        _infoEanBalanca = new ProdutoBalancaDTO() { ean = _codBarrasProduto, pro_id = _produto.pro_id };

                        // When par_pesoouvalor is 1 the five digits become
                        // quantidadeProdutoBalanca, otherwise valorProdutoBalanca; both are raw
                        // integers here and are scaled in ListarProdutoCodigo.
                        if (_parametroEmpresa.par_pesoouvalor == 1)
                        {
                            // In the example "2001234012508" this yields "01250", parsed as 1250;
                            // the last character is not read.
                            string _peso = codigoEan.Substring(7, 5);
                            _infoEanBalanca.quantidadeProdutoBalanca = decimal.Parse(_peso);
                        }
                        else
                        {
                            var _valor = codigoEan.Substring(7, 5);
                            _infoEanBalanca.valorProdutoBalanca = decimal.Parse(_valor);
                        }
                    }
                }
            }
            return _infoEanBalanca;
        }


        /// <summary>
        /// Looks up one active product priced in the default list by scanned code, trying the
        /// scale-barcode format first. Adds an image path and, for scale codes, the quantity and
        /// value decoded from the barcode.
        /// </summary>
        public string ListarProdutoCodigo(string codigoEan)
        {
            var _codigoListaPreco = BuscaTabelaPrecoPadrao();
            ProdutoBalancaDTO _infoEanBalanca = VericarSeEANProdutoBalanca(codigoEan);
            // Its result only gates the pro_codigo and pro_id comparisons below.
            int _integerCodigoEan = TextoHelper.ContemLetrasENumeros(codigoEan);
            string _Sql = @"SELECT Produto.pro_id,ProdutoGrade.prg_id,ProdutoGrade.prg_ean, Produto.pro_descricao,  Produto.pro_codigo, Produto.pro_referencia, Produto.pro_codigoetiqueta,
                            Produto.pro_ean, Produto.ump_id, Produto.pro_usabalanca, UnidadeMedida.ump_casasdecimais,ListaPrecoItem.lpi_valorvenda,Produto.pro_usagrade,
                            (select GROUP_CONCAT(ModalidadeGrade.mgp_descricao) from ModalidadeGrade
                                    left join ProdutoModalidadeGrade on (ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id)
                                    where ProdutoGrade.pro_id = Produto.pro_id and  ProdutoModalidadeGrade.prg_id = ProdutoGrade.prg_id
                                    and ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id
                                ) as grade
                 FROM Produto 
                 inner join UnidadeMedida on(Produto.ump_id = UnidadeMedida.ump_id)
                 left join ProdutoGrade on (Produto.pro_id = ProdutoGrade.pro_id and ProdutoGrade.prg_ativa = 1)
                 left join listaprecoitem on(produto.pro_id = Listaprecoitem.pro_id and coalesce(produtograde.prg_id,0) = coalesce(Listaprecoitem.prg_id,0))   
                 WHERE Produto.pro_ativo = 1 and listaprecoitem.ltp_id =  "+ _codigoListaPreco;

            // A normal code is matched against the product or grade EAN and label code, all as
            // quoted text.
            if (_infoEanBalanca == null)
            {
                var _codigoEanSql = EscaparSql(codigoEan);
                _Sql += " AND (Produto.pro_ean = '" + _codigoEanSql + "' OR ProdutoGrade.prg_ean = '" + _codigoEanSql + "' OR Produto.pro_codigoetiqueta = '" + _codigoEanSql + "' OR ProdutoGrade.prg_codigoetiqueta = '" + _codigoEanSql + "'";
                // When the helper returns 2, pro_codigo and pro_id are also tried; pro_id is
                // compared without quotes, so the escaped code is placed into the SQL as bare
                // text.
                if (_integerCodigoEan == 2)
                {
                    _Sql += " OR Produto.pro_codigo = '" + _codigoEanSql + "' OR Produto.pro_id = " + _codigoEanSql;
                }
                _Sql += ")";
            }
            else
            {
                // A scale code identifies the product only by the pro_id found in
                // VericarSeEANProdutoBalanca.
                _Sql += " AND Produto.pro_id = " + _infoEanBalanca.pro_id;
            }
            // With several matching rows (for example one per active grade) only the first is
            // used; no match gives null, which serializes as JSON null.
            var _produtoDto = _repositorioProduto.ComandoSql(_Sql).DefaultIfEmpty(null).FirstOrDefault();

            if (_produtoDto != null)
            {
                // The image is looked up on disk under UI\img\produtos as produto_<pro_id>.jpg,
                // and the returned path is relative to the UI folder, with the logo used as the
                // fallback.
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\UI\\img\\produtos\\produto_" + _produtoDto.pro_id + ".jpg"))
                {
                    _produtoDto.imagemProduto = "./img/produtos/produto_" + _produtoDto.pro_id + ".jpg";
                }
                else
                {
                    _produtoDto.imagemProduto = "./img/img-logo.jpg";
                }

                // A missing ump_casasdecimais is set to 3 here, so the DTO sent back shows 3 too.
                if (_infoEanBalanca != null)
                {
                    string _decimais = "";
                    if(_produtoDto.ump_casasdecimais == null)
                        _produtoDto.ump_casasdecimais = 3;
                    // _decimais is empty, so PadLeft yields that many zeros: 3 decimals gives
                    // "1000" and _potencia 1000.
                    int _potencia = int.Parse("1" + _decimais.PadLeft((int)_produtoDto.ump_casasdecimais, '0'));

                    if (_infoEanBalanca.quantidadeProdutoBalanca.HasValue)
                    {
                        // Example: raw 1250 with 3 decimals becomes quantity 1.25, and the unit
                        // price is copied as the value.
                        _produtoDto.quantidadeProdutoBalanca = _infoEanBalanca.quantidadeProdutoBalanca.Value / _potencia;
                        _produtoDto.valorProdutoBalanca = _produtoDto.lpi_valorvenda;
                    }
                    else if (_infoEanBalanca.valorProdutoBalanca.HasValue)
                    {
                        // Example: raw 1250 is read as 12.50 in currency; with a unit price of
                        // 5.00 the quantity is 12.50 / 5.00 = 2.5, passed to
                        // ValorHelper.Arredondar with the unit's decimal count.
                        _produtoDto.valorProdutoBalanca = _infoEanBalanca.valorProdutoBalanca.Value / 100;
                        _produtoDto.quantidadeProdutoBalanca = ValorHelper.Arredondar(_produtoDto.valorProdutoBalanca / _produtoDto.lpi_valorvenda, (int)_produtoDto.ump_casasdecimais);
                    }
                }
            }
            return JsonConvert.SerializeObject(_produtoDto);
        }


        /// <summary>
        /// Sends the name and MD5 of every local product image to the API and extracts the zip it
        /// returns into the image folder, overwriting files.
        /// </summary>
        public void atualizarImagensProdutos()
        {
            List<object> _imagensProdutos = new List<object>();
             var pastaSelecionada = AppDomain.CurrentDomain.BaseDirectory + "\\UI\\img\\produtos";
            //Varre todas as pastas/subpastas e monta uma lista com o nome e o Md5 de cada imagem

            foreach (var file in Directory.GetFiles(pastaSelecionada, "*.*", SearchOption.AllDirectories).ToList())
            {
                // Each hash is the Base64 of the MD5 of the file bytes; only the file name is
                // sent, not its subfolder.
                using (FileStream fs = File.OpenRead(file))
                {
                    var md5 = MD5.Create().ComputeHash(fs);
                    dynamic imagemExistente = new JObject();
                    imagemExistente.nome = Path.GetFileName(file);
                    imagemExistente.md5 = Convert.ToBase64String(md5);
                    _imagensProdutos.Add(imagemExistente);
                }
            }

            // The whole list goes into the query string, URL-escaped, together with the company
            // and location codes from Program.
            HttpWebRequest httpWebRequest3 = (HttpWebRequest)WebRequest.Create(Program.ApiMelbeTro + "sincronizar/download/DownloadImagemProdutos?codigoEmpresa=" + Program.CodigoEmpresa + "&codigoLocal=" + Program.CodigoLocal + "&imagensExistentes=" + Uri.EscapeDataString(JsonConvert.SerializeObject(_imagensProdutos)));
            httpWebRequest3.Method = "GET";
            httpWebRequest3.ContentType = "application/zip";
            HttpWebResponse httpWebResponse3 = (HttpWebResponse)httpWebRequest3.GetResponse();
            Stream responseStream3 = httpWebResponse3.GetResponseStream();
            // The response is copied into memory and rewound to position 0 so ZipFile.Read can
            // read it from the start.
            MemoryStream memoryStream = new MemoryStream();
            responseStream3.CopyTo(memoryStream);
            new StreamReader(httpWebResponse3.GetResponseStream(), Encoding.Default);
            memoryStream.Flush();
            memoryStream.Position = 0L;

            ZipFile zipFile = ZipFile.Read(memoryStream);
            foreach (ZipEntry entrada in zipFile)
            {
                // Entries whose path resolves outside the image folder are skipped before
                // extraction.
                if (!DestinoDentroDaPasta(pastaSelecionada, entrada.FileName))
                    continue;
                entrada.Extract(pastaSelecionada, ExtractExistingFileAction.OverwriteSilently);
            }

        }

        /// <summary>
        /// True only when nomeEntrada, combined with pasta and fully resolved, still lies under
        /// pasta. Example: with pasta C:\app\img, "a\b.jpg" resolves inside it, while "..\x.jpg"
        /// resolves to C:\app\x.jpg and fails.
        /// </summary>
        private static bool DestinoDentroDaPasta(string pasta, string nomeEntrada)
        {
            if (string.IsNullOrEmpty(nomeEntrada))
                return false;
            var pastaBase = Path.GetFullPath(pasta);
            // The trailing separator stops a sibling folder sharing the prefix, such as
            // C:\app\img2, from passing the StartsWith test.
            if (!pastaBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                pastaBase += Path.DirectorySeparatorChar;
            var destino = Path.GetFullPath(Path.Combine(pastaBase, nomeEntrada));
            // The comparison ignores case, matching how Windows paths compare.
            return destino.StartsWith(pastaBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Lists favourite products in prf_ordem order with their price in the default list; the
        /// inner joins drop favourites that have no price item.
        /// </summary>
        public string ListarProdutosFavoritos()
        {
            var _codigoListaPreco = BuscaTabelaPrecoPadrao();
            var _repositorio = new RepositorioBase<ProdutoFavoritoDTO>(new BancoDados());
            // The price join does not match on prg_id, so a product with several price rows in the
            // list appears once per row.
            string _Sql = @"SELECT Produto.pro_id, Produto.pro_codigo, Produto.pro_descricao, ListaPrecoItem.lpi_valorvenda FROM Produto
                            inner join ListaPrecoItem on(Produto.pro_id = ListaPrecoItem.pro_id)                            
                            inner join ProdutosFavoritos on(Produto.pro_id = ProdutosFavoritos.pro_id) 
                            where ListaPrecoItem.ltp_id =  " + _codigoListaPreco + " ORDER BY ProdutosFavoritos.prf_ordem ASC";

            var ret = _repositorio.ComandoSql(_Sql);
            foreach (var item in ret)
            {
                // Missing images fall back to img-sem-item.png here, not to the logo used in
                // ListarProdutoCodigo.
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\UI\\img\\produtos\\produto_" + item.pro_id + ".jpg"))
                {
                    item.arquivoImagem = "./img/produtos/produto_" + item.pro_id + ".jpg";
                }
                else {
                    item.arquivoImagem = "./img/img-sem-item.png";
                }
            }
            return JsonConvert.SerializeObject(ret);

        }

        /// <summary>
        /// Retorna grade do produto
        ///  Sim, infelizmente o preço da grade está na lista de preço,também não gostei
        /// </summary>
        /// <param name="produtoId"></param>
        /// <param name="produtoGradeId"></param>
        /// <param name="idListaPreco"></param>
        /// <returns></returns>
        public string ListaGradesProduto(int produtoId, int? produtoGradeId = null, int? idListaPreco = null)
        {

            // The default list is resolved even when idListaPreco is given, so with no default
            // list this method throws before reading any grade.
            var _codigoListaPreco = BuscaTabelaPrecoPadrao();

            var _repositorio = new RepositorioBase<GradeProdutoPdvDTO>(new BancoDados());
            var _repositorioListaPreco = new RepositorioBase<ListaPrecoItem>(new BancoDados());

            string _sql = @"select ProdutoGrade.prg_ativa,ProdutoGrade.prg_codigoetiqueta, ProdutoGrade.prg_ean as ean, ProdutoGrade.prg_valorvenda, ProdutoGrade.pro_id, ProdutoGrade.prg_id
            from ProdutoGrade
            where  ProdutoGrade.prg_ativa = 1 and ProdutoGrade.pro_id = " + produtoId;

            // Without produtoGradeId every active grade of the product is returned.
            if (produtoGradeId != null)
                _sql += "  and ProdutoGrade.prg_id = " + produtoGradeId.ToString();

            var _listaGrades = new List<GradeProdutoPdvDTO>();

            // Each grade costs three queries: its price item, and its attributes through a new
            // repository per grade.
            foreach (var _itemGrades in _repositorio.ComandoSql(_sql))
            {
                string _sqlListaPreco = @"select ListaPrecoItem.* from ListaPrecoItem 
                                        where ListaPrecoItem.prg_id = " + _itemGrades.prg_id;

                // An explicit idListaPreco takes precedence over the default list.
                if (idListaPreco != null)
                    _sqlListaPreco += " and ListaPrecoItem.ltp_id = " + idListaPreco.ToString();
                else
                    _sqlListaPreco += " and ListaPrecoItem.ltp_id = " + _codigoListaPreco;

                var _listaPreco = _repositorioListaPreco.ComandoSql(_sqlListaPreco).FirstOrDefault();

                // The second lookup builds the same SQL as the first, so it returns the same
                // result.
                if (_listaPreco == null)
                {
                    _sqlListaPreco = @"select ListaPrecoItem.* from ListaPrecoItem 
                                        where  ListaPrecoItem.prg_id = " + _itemGrades.prg_id;
                    if (idListaPreco != null)
                        _sqlListaPreco += " and ListaPrecoItem.ltp_id = " + idListaPreco.ToString();
                    else
                        _sqlListaPreco += " and ListaPrecoItem.ltp_id = " + _codigoListaPreco;

                    _listaPreco = _repositorioListaPreco.ComandoSql(_sqlListaPreco).FirstOrDefault();
                }

                // valorVenda stays null when the grade has no price item in the chosen list.
                var _gradesProduto = new GradeProdutoPdvDTO
                {
                    prg_id = _itemGrades.prg_id,
                    pro_id = _itemGrades.pro_id,
                    ean = _itemGrades.ean,
                    valorVenda = _listaPreco == null ? null : (decimal?)_listaPreco.lpi_valorvenda,
                };
                _gradesProduto.atributos = new List<AtributosGradeProdutoPdvDTO>();
                // The inner join keeps only attributes linked to this grade through
                // ProdutoModalidadeGrade.
                var _sql2 = @"select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao,ModalidadeGrade.mgp_imprimenaetiqueta from ModalidadeGrade 
                                            inner join ProdutoModalidadeGrade on(ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id) 
                                            where ProdutoModalidadeGrade.prg_id = " + _itemGrades.prg_id;


                var _repositorio2 = new RepositorioBase<AtributosGradeProdutoPdvDTO>(new BancoDados());

                foreach (var _itemAtributosGrade in _repositorio2.ComandoSql(_sql2))
                {
                    AtributosGradeProdutoPdvDTO _temp = new AtributosGradeProdutoPdvDTO();
                    _temp.mgp_id = _itemAtributosGrade.mgp_id;
                    _temp.mgp_descricao = _itemAtributosGrade.mgp_descricao;
                    _temp.mgp_imprimenaetiqueta = _itemAtributosGrade.mgp_imprimenaetiqueta = _itemAtributosGrade.mgp_imprimenaetiqueta;
                    _gradesProduto.atributos.Add(_temp);
                }
                _listaGrades.Add(_gradesProduto);
            }
            return JsonConvert.SerializeObject(_listaGrades);
        }

        /// <summary>
        /// Returns the product's price in the default list, or 0 when no row matches.
        /// </summary>
        public decimal RetornaPrecoPadraoProduto(int produtoId, int? produtoGradeId = null) {

            var _codigoListaPreco = BuscaTabelaPrecoPadrao();
            string _sql = @"SELECT ListaPrecoItem.lpi_valorvenda FROM ListaPrecoItem
                            WHERE ListaPrecoItem.ltp_id = " + _codigoListaPreco + " and ListaPrecoItem.pro_id = " + produtoId;
            // Without produtoGradeId there is no prg_id condition, so when several grade rows
            // exist the first row returned is used.
            if (produtoGradeId != null)
                _sql += " AND ListaPrecoItem.prg_id = " + produtoGradeId;

            var _repositorio = new RepositorioBase<PrecoPadraoDTO>(new BancoDados());
            return _repositorio.ComandoSql(_sql).DefaultIfEmpty(new PrecoPadraoDTO { lpi_valorvenda = 0.0M }).FirstOrDefault().lpi_valorvenda;
        }

        /// <summary>
        /// Returns the price items in the default list whose grade EAN equals codigoEan, with the
        /// product's description and the grade's own prg_valorvenda.
        /// </summary>
        public string RetornaPrecoProdutoEan(string codigoEan) {
            var _codigoListaPreco = BuscaTabelaPrecoPadrao();
            // The WHERE test on ProdutoGrade.prg_ean drops items with no matching grade, even
            // though the join is a left join.
            string _sql = "SELECT distinct ListaPrecoItem.lpi_valorvenda, Produto.pro_id, Produto.pro_descricao, ProdutoGrade.prg_valorvenda  FROM ListaPrecoItem" +
                            " left join ProdutoGrade on (ListaPrecoItem.pro_id = ProdutoGrade.pro_id and ListaPrecoItem.prg_id = ProdutoGrade.prg_id)"+
                            " left join Produto on (ListaPrecoItem.pro_id = Produto.pro_id)"+
                            " WHERE ListaPrecoItem.ltp_id = "+ _codigoListaPreco +
                            " and ProdutoGrade.prg_ean = '" + EscaparSql(codigoEan) + "'";

            var _repositorio = new RepositorioBase<PrecoProdutoDTO>(new BancoDados());
            var _precoProduto = _repositorio.ComandoSql(_sql).AsQueryable();

            return JsonConvert.SerializeObject( _precoProduto );
        }

        /// <summary>
        /// Returns the price items in a list for a product, with the list's name, flags and
        /// validity dates.
        /// </summary>
        public string ListaPrecoProduto(int? codigoProduto, int? codigoProdutoGrade, int? codigoCliente, int? codigoVendedor, int? idListaPreco = null) {
            var _codigoListaPreco = BuscaTabelaPrecoPadrao();

            var _repositorio = new RepositorioBase<ListaPrecoItemPdvDTO>(new BancoDados());
            string _sql = @"SELECT Produto.pro_id, Produto.pro_descricao,  Produto.pro_codigo, Produto.pro_referencia, Produto.pro_codigoetiqueta, Produto.pro_ean, 
                          ListaPrecoItem.lpi_valorvenda, ListaPreco.ltp_id, ListaPreco.ltp_nome, ListaPreco.ltp_principal,
                          ListaPreco.ltp_datainicial, ListaPreco.ltp_datafinal 
                          FROM ListaPrecoItem	
                          inner join Produto on(ListaPrecoItem.pro_id = Produto.pro_id)  
                          inner join ListaPreco on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id)";

            // The client and vendor tables are joined on the given ids, but none of their columns
            // are selected or tested.
            if (codigoCliente != null)
            {
                _sql += " left join ListaPrecoCliente on(ListaPrecoCliente.ltp_id = ListaPreco.ltp_id and ListaPrecoCliente.cli_id = " + codigoCliente + ")  ";
            }

            if (codigoVendedor != null)
            {
                _sql += " left join ListaPrecoVendedor on(ListaPreco.ltp_id = ListaPrecoVendedor.ltp_id and ListaPrecoVendedor.ven_id = " + codigoVendedor + ") ";
            }

            if (codigoProduto != null)
            {
                // A list applies only when today falls within its date range, and a missing start
                // or end date is replaced by a fixed far-off bound. The numeric code is compared
                // to pro_codigo, pro_ean, pro_codigoetiqueta and pro_id.
                _sql += " WHERE Produto.pro_ativo = 1 AND (date('now','localtime') between coalesce(date(ListaPreco.ltp_datainicial),'1900-01-01') and coalesce(date(ListaPreco.ltp_datafinal),'2500-31-12' )) AND (Produto.pro_codigo = " + codigoProduto +
                                " OR Produto.pro_ean = " + codigoProduto +
                                "  OR Produto.pro_codigoetiqueta = " + codigoProduto +
                                "  OR Produto.pro_id = " + codigoProduto +
                                ")";
            }

            // Only one list is used: idListaPreco when given, otherwise the default list.
            if (idListaPreco != null)
                _sql += " and ListaPreco.ltp_id =" + idListaPreco;
            else
                _sql += " and ListaPreco.ltp_id =" + _codigoListaPreco;

            if (codigoProdutoGrade != null)
            {
                _sql += " and ListaPrecoItem.prg_id =" + codigoProdutoGrade;
            }
            else
            {
                // Without a grade id only product-level items, whose prg_id is null, are returned.
                _sql += " and ListaPrecoItem.prg_id is null";
            }

            return JsonConvert.SerializeObject(_repositorio.ComandoSql(_sql).AsQueryable());
        }

        /// <summary>
        /// Ranks products by sales totals for a date range and returns the first numeroRegistros
        /// rows. Defaults to the highest valor first.
        /// </summary>
        public string RetornaProdutosMaisMenosVendidos(string ordem, string dataInicial = null, string dataFinal = null , int numeroRegistros = 10)
        {
            var _repositorio = new RepositorioBase<ListaProdutosMaisMenosVendidosDTO>(new BancoDados());
            var OrdemDirecao = "desc";
            var ordemCampo = "valor";

            // The sign works the opposite way to ListarComPaginacao: "-" here gives ascending
            // order, listing the least sold first.
            if (!string.IsNullOrEmpty(ordem))
            {
                if (ordem.Contains("-"))
                    OrdemDirecao = "asc";
                ordemCampo = ordem.Replace("-", "").Replace("+", "");
            }
            // Any field name with characters outside letters, digits, underscore and dot falls
            // back to valor.
            if (!Regex.IsMatch(ordemCampo, @"^[A-Za-z0-9_\.]+$"))
                ordemCampo = "valor";

            // Missing dates default to today as returned by DataHelpers.RetornaDataInvertida, so
            // the default range is one day.
            if(string.IsNullOrEmpty(dataInicial))
                dataInicial = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());

            if (string.IsNullOrEmpty(dataFinal))
                dataFinal = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());

            // Rows with ntf_finalidade 1 add and rows with 4 subtract; the line value is unit ×
            // qty + freight + insurance + other − discount. Example: 2 × 10.00 + 1.00 − 3.00 =
            // 18.00. Notes with ntf_status 2 are excluded, and coalesce returns 0 for a group
            // whose sums are null.
            string _sql = @"
                            select 
                                NotaFiscalItem.pro_id, 
                                Produto.pro_descricao, 
                                Produto.ump_id, 
                                UnidadeMedida.ump_casasdecimais,

                                coalesce(sum(
                                    case 
                                        when NotaFiscal.ntf_finalidade = 1 then
                                            ((NotaFiscalItem.nfi_valorunitario * NotaFiscalItem.nfi_qtde) 
                                            + NotaFiscalItem.nfi_valorfrete 
                                            + NotaFiscalItem.nfi_valorseguro 
                                            + NotaFiscalItem.nfi_valoroutros 
                                            - NotaFiscalItem.nfi_valordesconto)

                                        when NotaFiscal.ntf_finalidade = 4 then
                                            -((NotaFiscalItem.nfi_valorunitario * NotaFiscalItem.nfi_qtde) 
                                            + NotaFiscalItem.nfi_valorfrete 
                                            + NotaFiscalItem.nfi_valorseguro 
                                            + NotaFiscalItem.nfi_valoroutros 
                                            - NotaFiscalItem.nfi_valordesconto)
                                    end
                                ),0) as valor,

                                coalesce(sum(
                                    case 
                                        when NotaFiscal.ntf_finalidade = 1 then NotaFiscalItem.nfi_qtde
                                        when NotaFiscal.ntf_finalidade = 4 then -NotaFiscalItem.nfi_qtde
                                    end
                                ),0) as quantidade

                            from NotaFiscalItem
                            inner join NotaFiscal on (NotaFiscalItem.NotaFiscalId = NotaFiscal.Id)
                            inner join Produto on (NotaFiscalItem.pro_id = Produto.pro_id)
                            inner join UnidadeMedida on (Produto.ump_id = UnidadeMedida.ump_id)

                            where NotaFiscal.ntf_status <> 2
                            and NotaFiscal.ntf_finalidade in (1,4)
                            and  date(NotaFiscal.ntf_dataemissao) >= '" + EscaparSql(dataInicial) +
                            "' and  date(NotaFiscal.ntf_dataemissao)  <='"+ EscaparSql(dataFinal) +
                            @"'
                            group by NotaFiscalItem.pro_id";

            // numeroRegistros is an int, so the limit is always numeric text.
            _sql += @" order by " + ordemCampo + " " + OrdemDirecao + " limit " + numeroRegistros;
            

            return JsonConvert.SerializeObject(_repositorio.ComandoSql(_sql));
        }

        /// <summary>
        /// Deserializes filtros into ProdutoFiltroDTO and returns active products filtered by
        /// group, subgroup and brand, ordered by description.
        /// </summary>
        public string Buscar(dynamic filtros)
        {
            try
            {
                var _repositorio = new RepositorioBase<Produto>(new BancoDados());
                IQueryable<Produto> ret = null;
                ProdutoFiltroDTO _filtro = new JavaScriptSerializer().Deserialize<ProdutoFiltroDTO>(filtros);
                string _sql = "SELECT * from Produto where pro_ativo = 1 ";
                if (_filtro.gru_id != null)
                {
                    _sql += string.Format("and gru_id = {0} ", _filtro.gru_id);

                    // The subgroup condition is applied only together with a group id.
                    if (_filtro.sgp_id != null)
                    {
                        _sql += string.Format("and sgp_id = {0} ", _filtro.sgp_id);
                    }
                }
                if (_filtro.mar_id != null)
                {
                    _sql += string.Format("and mar_id = {0} ", _filtro.mar_id);
                }
                _sql += "ORDER BY pro_descricao asc";

                ret = _repositorio.ComandoSql(_sql);

                // total comes from TotalRegistros on the repository, not from a count of the
                // filtered query.
                var retornoPaginacao = new RetornoPaginacao<Produto>
                {
                    dados = ret.OrderBy("pro_descricao"),
                    total = _repositorio.TotalRegistros()
                };
                return JsonConvert.SerializeObject(retornoPaginacao);
            }
            catch (Exception e)
            {

                throw e;
            }

        }

        /// <summary>
        /// Returns one page of active products priced in list codigoListaPreco, optionally filtered
        /// by text.
        /// </summary>
        public string BuscaProdutosListaDePreco(int pagina, int nroRegistros, string ordem, int codigoListaPreco, string filtro = null) {

            var _repositorio = new RepositorioBase<ListaProdutosPorListaDePrecoDTO>(new BancoDados());

            string _sql = @"SELECT DISTINCT Produto.pro_id,
                                  Produto.pro_descricao,
                                  ListaPrecoItem.ltp_id,
                                  Produto.pro_codigo,
                                  Produto.pro_referencia,
                                  Produto.pro_ean,
                                  Produto.pro_codigoetiqueta
                           FROM ListaPrecoItem 
                           JOIN Produto ON (ListaPrecoItem.pro_id = Produto.pro_id)
                           WHERE ltp_id = " + codigoListaPreco + " and Produto.pro_ativo = 1 ";

            // The same escaped text is matched against the description, EAN, code and reference
            // with LIKE.
            if (!string.IsNullOrEmpty(filtro))
            {
                var _filtroSql = EscaparSql(filtro);
                _sql += "and (Produto.pro_descricao like '%" + _filtroSql + "%' or Produto.pro_ean like '%" + _filtroSql +
                    "%' or Produto.pro_codigo like '%" + _filtroSql +
                    "%' or Produto.pro_referencia like '%" + _filtroSql +
                    "%') ";
            }

            _sql += "ORDER BY Produto.pro_descricao ASC";

            // Example: pagina 2 with nroRegistros 50 gives limit 50 offset (1 * 50).
            _sql += " limit " + nroRegistros + " offset(" + (pagina - 1) + " * " + nroRegistros + ")";

            var ret = _repositorio.ComandoSql(_sql).ToList();

            // The total is computed from codigoListaPreco alone, so filtro does not change it.
            var retornoPaginacao = new RetornoPaginacao<ListaProdutosPorListaDePrecoDTO>
            {
                dados = ret,
                total = TotalRegistrosProdutoListaDePrecoPaginacao(codigoListaPreco)
            };
            return JsonConvert.SerializeObject(retornoPaginacao);

        }

        /// <summary>
        /// Same product selection as BuscaProdutosListaDePreco for the whole list, with no filter
        /// and no paging.
        /// </summary>
        public string BuscaProdutosListaDePrecoSemPaginacao(int codigoListaPreco) {

            var _repositorio = new RepositorioBase<ListaProdutosPorListaDePrecoDTO>(new BancoDados());

            string _sql = @"SELECT DISTINCT Produto.pro_id,
                                  Produto.pro_descricao,
                                  ListaPrecoItem.ltp_id,
                                  Produto.pro_codigo,
                                  Produto.pro_referencia,
                                  Produto.pro_ean,
                                  Produto.pro_codigoetiqueta
                           FROM ListaPrecoItem 
                           JOIN Produto ON (ListaPrecoItem.pro_id = Produto.pro_id)
                           WHERE ltp_id = " + codigoListaPreco + " and Produto.pro_ativo = 1 " + 
                           "ORDER BY Produto.pro_descricao ASC";
            
            
            return JsonConvert.SerializeObject(_repositorio.ComandoSql(_sql).AsQueryable());
        }

        /// <summary>
        /// Pages active products for stock lookup through ConsultarComPaginacao with a LINQ
        /// predicate instead of SQL text, ordered by description.
        /// </summary>
        public string ListarComPaginacaoConsultaEstoque(int pagina, int nroRegistros, string ordem, string filtro = null) {
            var repositorio = new RepositorioBase<Produto>(new BancoDados());
            IQueryable<Produto> ret;

            if (!string.IsNullOrEmpty(filtro))
            {
                var filtroNumeros = TextoHelper.RetornaNumeros(filtro);
                // The digits of filtro act as a number for pro_codigo and pro_id, and as text for
                // EAN and NCM; the other fields use the full filtro.
                long filtroCodigo = Convert.ToInt64(filtroNumeros);

                ret = repositorio.ConsultarComPaginacao<Produto>(pagina, nroRegistros, p =>
                    (p.pro_descricao.Contains(filtro) || p.pro_codigo == filtroCodigo || p.pro_ean.Contains(filtroNumeros) || p.pro_codigoetiqueta.Contains(filtro) || p.pro_modelo.Contains(filtro) || p.pro_ncm.Contains(filtroNumeros) || p.pro_referencia.Contains(filtro) || p.pro_id == filtroCodigo) && p.pro_ativo == true, p => p.pro_descricao);
            }
            else
            {
                ret = repositorio.ConsultarComPaginacao<Produto>(pagina, nroRegistros, p => p.pro_ativo == true, p => p.pro_descricao);
            }

            // total comes from TotalRegistros on the repository and does not depend on filtro.
            var retornoPaginacao = new RetornoPaginacao<Produto>
            {
                dados = ret.OrderBy("pro_descricao"),
                total = repositorio.TotalRegistros()
            };
            return JsonConvert.SerializeObject(retornoPaginacao);
        }






        /// <summary>
        /// Counts the rows of list codigoListaPreco whose product is active; it counts price items,
        /// so a product with several items counts more than once.
        /// </summary>
        private int TotalRegistrosProdutoListaDePrecoPaginacao(long codigoListaPreco)
        {
            string _sql = $@"select count(Produto.pro_id) as total
                            from ListaPrecoItem
                            JOIN Produto on(ListaPrecoItem.pro_id = Produto.pro_id)
                            where ltp_id = {codigoListaPreco} and Produto.pro_ativo = 1";
            var _repositorio = new RepositorioBase<TotalRegistrosDTO>(new BancoDados());
            return _repositorio.ComandoSql(_sql).First().total;
        }

        /* Método que monta a lista de Lotes para o front
         * Se estiver no modo online ele consulta o banco na api e atualiza a tabela sqlite de lotes
         * depois disso ele monta a lista lendo da tabela de lotes e manda para o front
         */
        public string ListaLotesProdutoComSaldo(long IdProduto)
        {
            // The API refresh runs first so that the local query below sees updated balances when
            // online.
            BuscaSaldoLotesAPI(IdProduto);

            RepositorioBase<ProdutoLote> repositorio = new RepositorioBase<ProdutoLote>(new BancoDados());

            // Only lots with a positive balance are listed, earliest expiry date first.
            return JsonConvert.SerializeObject(repositorio.Consultar<ProdutoLote>(p=>p.pro_id == IdProduto && p.prl_saldo > 0).OrderBy(p=>p.prl_datavencimento));
        }

        //Método que busca o saldo na API para atualizar a base local(o método Consultar na API traz o saldo conforme a data de movimento.
        public void BuscaSaldoLotesAPI(long IdProduto)
        {
            // The API is called only when a connection is detected and Program.connectionApi is
            // set.
            if (Internet.Conectado() && Program.connectionApi)
            {
                var retorno = new Http().Get(Program.ApiMelbeTro + "ProdutoLote/ConsultarSaldoLotes?IdProduto=" + IdProduto, true);
                // A non-OK status leaves the local lots unchanged.
                if (retorno.Item1 == System.Net.HttpStatusCode.OK)
                {
                    var content = retorno.Item2;

                    var listaLotes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ProdutoLote>>(retorno.Item2);
                    if (listaLotes != null)
                    {
                        foreach (var item in listaLotes)
                        {
                            // Each lot is inserted or updated locally; lots missing from the
                            // response are not removed.
                            repositorioLote.IncluirOuEditar(item);
                        }
                    }
                }
            }
            //Se está offine pega apenas do banco de dados local.
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted SQL string literal, for example
        /// O'Brien becomes O''Brien; null returns null.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor?.Replace("'", "''");
        }

    }
}
