/*
 * Product queries and maintenance for the application service. They cover CEST lookup by NCM, a
 * paged download of active goods for sync, deactivation, code and EAN helpers, cost and
 * sales-ranking queries, and the list, count and apply operations of bulk tax maintenance. Most
 * methods build SQL with {n} placeholders whose values are passed by position in a parametros
 * list, so the order of the Add calls must match the numbers in the text. Public methods mostly
 * open their own MelbeTroContext, while GerarCodigoProdutoEmpresa and
 * AlterarDadosManutencaoProduto use the shared _contexto.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.ProdutoCRM;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Data.UoW;
using UnidadeMedida = MelbeTro.Domain.Entities.UnidadeMedida;
using Produto = MelbeTro.Domain.Entities.Produto;
using CestNcmDTO = MelbeTro.Domain.DTO.CestNcmDTO;

namespace MelbeTro.Application
{
    public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
    {
        /// <summary>
        /// Returns each CEST linked to the given NCM code once, through distinct; ncmCodigo fills
        /// {0}.
        /// </summary>
        public IEnumerable<CestNcmDTO> BuscarCest(string ncmCodigo)
        {
            var repositorio = new RepositoryBase<CestNcmDTO>(new MelbeTroContext());
            var parametros = new List<object>();
            parametros.Add(ncmCodigo);
            var sql = @" select distinct cest.cet_id, cest.cet_descricao, cestncm.cen_id, cestncm.cen_ncm  from cestncm 
                               inner join cest ON(cest.cet_id = cestncm.cet_id) 
                               where cestncm.cen_ncm = {0}";
            return repositorio.ComandoSql(sql, parametros);
        }

        public IQueryable<Produto> ListarTodosProdutosEmpresa(int codigoEmpresa)
        {
            var repositorioProd = new RepositoryBase<Produto>(new MelbeTroContext());
            // The query is returned unexecuted and runs when the caller enumerates it, on the
            // context created here.
            return repositorioProd.Consultar(prd => prd.emp_id == codigoEmpresa);
        }

        #region Downlooad Entidade
        /// <summary>
        /// Sync download of the company's active, non-service products. The NCM code is exposed as
        /// pro_ncm through a left join, so products without an NCM are still sent.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var repositorio = new RepositoryBase<ProdutoPdvDTO>(new MelbeTroContext());
            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            var sql = @"SELECT Produto.pro_id, Produto.pro_codigo, Produto.pro_ean, Produto.pro_referencia, Produto.pro_descricao, Produto.mar_id, Ncm.ncm_codigo as pro_ncm,
                 Produto.ump_id, Produto.cen_id, Produto.orm_id, Produto.pis_id, Produto.pro_codigoetiqueta, Produto.pro_ativo, Produto.pro_usabalanca, Produto.sgp_id, Produto.pro_modelo,
                 Produto.csv_id, Produto.ncm_id, Produto.cei_id, Produto.pro_produto, Produto.pro_servico, Produto.pro_materiaprima, Produto.pro_kitcomposicao, Produto.pro_observacao, 
                 Produto.pro_fci, Produto.gru_id, Produto.pro_eaninvalido, Produto.pro_escalanaorelevante, Produto.pro_cnpjfabricante, Produto.pro_usagrade, Produto.pro_fabricacaopropria, Produto.pro_controlelote,Produto.trb_id
                   FROM Produto
                   left join Ncm on (Ncm.ncm_id = Produto.ncm_id) 
                 where Produto.emp_id = {0} AND Produto.pro_ativo = true and Produto.pro_servico = false";
            // When a sync date is given, only rows with a later data_sincro are sent; the date is
            // added second so that it binds to {1}.
            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                sql += " AND Produto.data_sincro > {1}";
            }

            // Paging and the total count come from ComandoSqlPaginacao, with +PRO_ID as the
            // ordering key.
            var dados = repositorio.ComandoSqlPaginacao(sql, parametros, pagina, nroRegistros, "+PRO_ID");

            return new RetornoSincroDTO()
            {
                dados = dados.dados,
                total = dados.total
            };
        }

        #endregion

        /// <summary>
        /// Sets pro_ativo to false, commits at once and returns the edited entity; DownloadDados
        /// then stops sending this product.
        /// </summary>
        public Produto InativarProduto(long idProduto)
        {
            var repositorio = new RepositoryBase<Produto>(new MelbeTroContext());
            var produto = repositorio.BuscarPorId(idProduto);
            produto.SetPro_Ativo(false);
            repositorio.Editar(produto);
            repositorio.Commit();
            return produto;
        }

        public UnidadeMedida BuscaUnidadeMedidaProduto(long idProduto)
        {
            var repository = new RepositoryBase<Produto>(new MelbeTroContext());

            // The product and its unit are read through two separate contexts, and the product's
            // ump_id selects the unit.
            Produto produto = repository.BuscarPorId(idProduto);

            var repositorioUm = new RepositoryBase<UnidadeMedida>(new MelbeTroContext());
            return repositorioUm.BuscarPorId(produto.ump_id);
        }

        private long GerarCodigoProdutoEmpresa(int codigoEmpresa)
        {
            var repository = new ProdutoRepository(_contexto);

            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // Takes the company's product with the highest pro_codigo and returns that code plus
            // one, so 41 gives 42. A company with no products starts at 1.
            var ultimo = repository.ComandoSql("Select Produto.* from Produto where emp_id = {0} order by pro_codigo desc limit 1", parametros).DefaultIfEmpty(null).LastOrDefault();
            if (ultimo == null)
            {
                return 1;
            }
            return ultimo.pro_codigo + 1;
        }

        public string RetornaUltimoEANProduto(string numeroFiltro, int codigoEmpresa)
        {
            var repository = new RepositoryBase<dynamic>(new MelbeTroContext());

            // Quotes in the prefix are doubled because the prefix is written straight into the SQL
            // text. A null prefix becomes empty and matches every EAN.
            var filtroSeguro = (numeroFiltro ?? "").Replace("'", "''");

            // Takes the highest matching grade EAN and the highest matching product EAN, then the
            // higher of the two. The comparison is textual, so for prefix 789 the values 7899 and
            // 78910 give 7899.
            var sql = "select codigoean from (" +
            "  (select prg_ean as codigoean from produtograde" +
            "  inner join produto on (produto.pro_id = produtograde.pro_id and produto.emp_id = " + codigoEmpresa + ") " +
            " where prg_ean ilike '" + filtroSeguro + "%' order by codigoean desc limit 1) union all " +
            " (select Cast(pro_ean as varchar(20))  as codigoean from Produto " +
            $" where emp_id = {codigoEmpresa} and pro_ean ilike '{filtroSeguro}%' order by codigoean desc limit 1) " +
            ") as x order by codigoean desc limit 1";

            List<Dictionary<string, object>> dados = repository.QueryDinamica(sql);

            // Returns null when neither table has a matching EAN.
            if (dados.Count == 0)
            {
                return null;
            }

            return dados.LastOrDefault()["codigoean"].ToString();
        }

        public Produto BuscarDados(int codigoEmpresa, long idProduto)
        {
            var bancoContexto = new MelbeTroContext();
            var repository = new ProdutoRepository(bancoContexto);
            // All related data is loaded through this single context: the grades, the NCM and each
            // grade's ModalidadesGrades.
            Produto produto = repository.Buscar(p => p.emp_id == codigoEmpresa && p.pro_id == idProduto);

            repository.carregarDadosRelacionados(produto, "ProdutosGrades");
            // The NCM is loaded only when ncm_id is set, because the column is nullable.
            if (produto.ncm_id != null)
            {
                var repositorioNcm = new NcmRepository(bancoContexto);
                produto.Ncm = repositorioNcm.BuscarPorId((long)produto.ncm_id);
            }
            var repositorioModalidadesGrade = new ProdutoGradeRepository(bancoContexto);
            foreach (ProdutoGrade item in produto.ProdutosGrades)
            {
                repositorioModalidadesGrade.carregarDadosRelacionados(item, "ModalidadesGrades");
            }

            return produto;
        }

        public CustosProdutoCRMDTO BuscarUltimoCustoProduto(long codigoLocal, long idProduto)
        {
            var parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(idProduto);
            var repository = new RepositoryBase<CustosProdutoCRMDTO>(new MelbeTroContext());
            // The latest stock position by pre_dataposicao supplies the costs. Parameters are
            // added local then product, matching loc_id = {0} and pro_id = {1}. The result is the
            // default when the product has no stock row at that local.
            var sql = @"select pre_custoultimacompra, pre_custocomicms, pre_custosemicms, pre_valorcustoinformado, pre_valorcustomedio
                        from ProdutoEstoque where pro_id = {1} and loc_id = {0} order by pre_dataposicao desc limit 1";
            return repository.ComandoSql(sql, parametros).FirstOrDefault();
        }

        public string RetornaProdutosMaisMenosVendidos(long codigoLocal, string ordem, DateTime? dataInicial = null, DateTime? dataFinal = null, int numeroRegistros = 10)
        {
            var repository = new RepositoryBase<ListaProdutosMaisMenosVendidosDTO>(new MelbeTroContext());
            var parametros = new List<object>();
            parametros.Add(codigoLocal);

            var orderBy = "desc";
            var campoOrder = "valor";

            int pagina = 1;

            // ordem names the sort column with an optional sign: any minus sorts ascending,
            // otherwise the sort is descending, so -quantidade gives "order by quantidade asc".
            // Names that fail the identifier pattern fall back to valor, because the column is
            // spliced into the SQL text.
            if (!string.IsNullOrEmpty(ordem))
            {
                if (ordem.Contains("-"))
                {
                    orderBy = "asc";
                }
                campoOrder = ordem.Replace("-", "").Replace("+", "");
                if (!Regex.IsMatch(campoOrder, @"^[A-Za-z_][A-Za-z0-9_.]*$"))
                {
                    campoOrder = "valor";
                }
            }

            if (dataInicial == null)
            {
                // Without a start date, the default DateTime converted to local time is used,
                // which leaves the range practically without a lower bound. Without an end date,
                // the range runs to now.
                dataInicial = (new DateTime()).ToLocalTime();
            }
            parametros.Add(dataInicial);

            if (dataFinal == null)
            {
                dataFinal = DateTime.Now;
            }
            parametros.Add(dataFinal);

            // valor per product is unit price times quantity plus freight, insurance and other
            // charges, minus discount. It is summed over the qualifying invoice items of the local
            // whose emission date, cast to date, falls in the range.
            var sql = @" select NotaFiscalItem.pro_id, Produto.pro_descricao, Produto.ump_id, UnidadeMedida.ump_casasdecimais,
                            coalesce(sum(((coalesce(NotaFiscalItem.nfi_valorunitario,0) * coalesce(NotaFiscalItem.nfi_qtde,0)) + coalesce(NotaFiscalItem.nfi_valorfrete,0) + coalesce(NotaFiscalItem.nfi_valorseguro,0) + coalesce(NotaFiscalItem.nfi_valoroutros,0)) - NotaFiscalItem.nfi_valordesconto),0) as valor, 
                            coalesce(sum(NotaFiscalItem.nfi_qtde),0) as quantidade
                            from NotaFiscalItem
                            inner join NotaFiscal on (NotaFiscalItem.ntf_id = NotaFiscal.ntf_id)
                            inner join Produto on (NotaFiscalItem.pro_id = Produto.pro_id)
                            inner join UnidadeMedida on (Produto.ump_id = UnidadeMedida.ump_id)
                            where NotaFiscal.ntf_tipooperacao = 1 and NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_status = 1 and NotaFiscal.ntf_finalidade = 1
                            and cast(NotaFiscal.ntf_dataemissao as date) between {1} and {2} and NotaFiscal.loc_id ={0}
                            group by NotaFiscalItem.pro_id,Produto.pro_descricao, Produto.ump_id, UnidadeMedida.ump_casasdecimais";

            sql += " order by " + campoOrder + " " + orderBy;

            // pagina is fixed at 1, so the offset is always 0 and only the first numeroRegistros
            // rows are returned; for example, 10 gives "OFFSET 0 ROWS FETCH NEXT 10 ROWS ONLY".
            sql += " OFFSET " + ((pagina - 1) * numeroRegistros).ToString() + " ROWS FETCH NEXT " + numeroRegistros.ToString() + " ROWS ONLY";

            // The rows are returned as a JSON string rather than as objects.
            return JsonConvert.SerializeObject(repository.ComandoSql(sql, parametros));
        }

        public IQueryable<Produto> ListaProdutoFiltroNfEntrada(int codigoEmpresa, string filtro)
        {
            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // The filter is wrapped in % for a contains match on code, EAN or description. A null
            // or empty filter gives %% and lists every active product of the company.
            parametros.Add("%" + filtro + "%");

            var repository = new RepositoryBase<Produto>(new MelbeTroContext());

            var sql = @"SELECT * from Produto WHERE emp_id = {0} AND pro_ativo = true AND (cast(pro_codigo as text) like {1} OR pro_ean ilike {1} OR pro_descricao ilike {1})";
            return repository.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Lists products for bulk tax maintenance together with the ICMS rule for the local's
        /// state. All eight parameters are always added in the order of placeholders {0} to {7},
        /// and each optional filter appends its clause only when supplied.
        /// </summary>
        public IQueryable<MelbeTro.Domain.DTO.ProdutoManutencaoDTO> ListaProdutoManutencao(int codigoEmpresa, long codigoLocal, string filtro, string filtroNcm, string filtroCest, long? IdIcms, long? IdNcm, long? IdCest, bool? SomenteNcmInativos = false, string ordem = null)
        {
            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            parametros.Add("%" + filtro + "%");
            parametros.Add("%" + filtroNcm + "%");
            parametros.Add("%" + filtroCest + "%");
            parametros.Add(IdIcms);
            parametros.Add(IdNcm);
            parametros.Add(IdCest);

            var repository = new RepositoryBase<MelbeTro.Domain.DTO.ProdutoManutencaoDTO>(new MelbeTroContext());

            // The inner joins keep only products that have an NCM and an ICMS row for the UF of
            // the local's state registration; CEST is optional through the left join.
            var sql = @"select produto.pro_id, produto.pro_codigo, produto.pro_descricao, ncm.ncm_codigo, cestncm.cet_id,tributacaoicms.icm_id, tributacaoicms.icm_descricao  from produto
                            inner join ncm on (produto.ncm_id = ncm.ncm_id)
                            left join cestncm on (produto.cen_id = cestncm.cen_id)
                            inner join icmsufproduto on(produto.pro_id = icmsufproduto.pro_id and icmsufproduto.iup_uf = (select loc_inscricaoestadual_ufestado  from local where loc_id  = {1}))
                            inner join tributacaoicms on(icmsufproduto.icm_id = tributacaoicms.icm_id)
                        where produto.emp_id ={0} ";



            if (!string.IsNullOrEmpty(filtro))
            {
                sql += " AND (cast(pro_codigo as text) like {2} OR pro_ean ilike {2} OR pro_descricao ilike {2})";
            }

            if (!string.IsNullOrEmpty(filtroNcm))
            {
                sql += " and ncm.ncm_codigo ilike {3}";
            }

            if (!string.IsNullOrEmpty(filtroCest))
            {
                sql += " and cestncm.cet_id ilike {4}";
            }

            // SomenteNcmInativos is nullable, so only an explicit true adds the inactive-NCM
            // clause.
            if (SomenteNcmInativos == true)
            {
                sql += " and ncm.ncm_ativo = false";
            }

            if (IdIcms != null)
            {
                sql += " and tributacaoicms.icm_id = {5}";
            }

            if (IdNcm != null)
            {
                sql += " and produto.ncm_id = {6}";
            }

            if (IdCest != null)
            {
                sql += " and cestncm.cen_id = {7}";
            }

            // The first character of ordem is the direction, with - for DESC and anything else
            // ASC; the rest is the column, so +pro_codigo gives ORDER BY pro_codigo ASC. A
            // one-character value, or a column that fails the identifier pattern, adds no
            // ordering.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1, ordem.Length - 1), @"^[A-Za-z_][A-Za-z0-9_.]*$"))
            {
                sql += $" ORDER BY {ordem.Substring(1, ordem.Length - 1)} {(ordem[0] == '-' ? "DESC" : "ASC")}";
            }

            return repository.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Counts distinct products under the same joins and filters as ListaProdutoManutencao,
        /// except the CEST text and inactive-NCM filters. Because there is no filtroCest, the later
        /// placeholders shift: IdIcms is {4} here against {5} there.
        /// </summary>
        public int TotalRegistrosProdutoManutencao(int codigoEmpresa, long codigoLocal, string filtro, string filtroNcm, long? IdIcms, long? IdNcm, long? IdCest)
        {
            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            parametros.Add("%" + filtro + "%");
            parametros.Add("%" + filtroNcm + "%");
            parametros.Add(IdIcms);
            parametros.Add(IdNcm);
            parametros.Add(IdCest);

            var repository = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            var sql = @"select COUNT(DISTINCT produto.pro_id) as TotalRegistros from produto
                            inner join ncm on (produto.ncm_id = ncm.ncm_id)
                            left join cestncm on (produto.cen_id = cestncm.cen_id)
                            inner join icmsufproduto on(produto.pro_id = icmsufproduto.pro_id and icmsufproduto.iup_uf = (select loc_inscricaoestadual_ufestado  from local where loc_id  = {1}))
                            inner join tributacaoicms on(icmsufproduto.icm_id = tributacaoicms.icm_id)
                        where produto.emp_id ={0}  ";

            if (!string.IsNullOrEmpty(filtro))
            {
                sql += " AND (cast(pro_codigo as text) like {2} OR pro_ean ilike {2} OR pro_descricao ilike {2})";
            }

            if (!string.IsNullOrEmpty(filtroNcm))
            {
                sql += " and ncm.ncm_codigo ilike {3}";
            }

            if (IdIcms != null)
            {
                sql += " and tributacaoicms.icm_id = {4}";
            }

            if (IdNcm != null)
            {
                sql += " and produto.ncm_id = {5}";
            }

            if (IdCest != null)
            {
                sql += " and cestncm.cen_id = {6}";
            }

            // COUNT returns exactly one row, and First reads it.
            return repository.ComandoSql(sql, parametros).First().TotalRegistros;
        }

        /// <summary>
        /// Applies one ICMS change and/or one NCM/CEST change to every listed product at the local.
        /// Returns true after committing, or false after rolling back if any step throws. With
        /// neither icm_id nor ncm_id it only commits.
        /// </summary>
        public bool ManutencaoProduto(long codigoLocal, MelbeTro.Domain.DTO.API.ProdutoManutencaoDTO dados)
        {
            using (var unitOfWork = new UnitOfWork())
            {
                try
                {
                    // The ICMS, validity and local services share the unit of work's context, so
                    // their changes commit or roll back together.
                    IcmsUfProdutoAppService icmsProdutoService = new IcmsUfProdutoAppService(unitOfWork.contexto);
                    VigenciaFiscalItemAppService vigenciaFiscalItemService = new VigenciaFiscalItemAppService(unitOfWork.contexto);
                    LocalAppService localAppService = new LocalAppService(unitOfWork.contexto);
                    var ufLocal = localAppService.RetornaUfLocal(codigoLocal);

                    if (dados.icm_id != null || dados.ncm_id != null)
                    {
                        // Without a fiscal validity period, the ICMS rule for the local's UF is
                        // written directly. With one, a validity item recording the product's
                        // current icm_id and the new one is added instead.
                        if (dados.vig_id == null)
                        {
                            foreach (var produto in dados.produtos)
                            {
                                if (dados.icm_id != null)
                                {
                                    icmsProdutoService.IncluirAlterar(produto.pro_id, ufLocal, (long)dados.icm_id);
                                }
                                if (dados.ncm_id != null)
                                {
                                    // NCM and CEST changes go through
                                    // AlterarDadosManutencaoProduto, which saves each product
                                    // through _contexto.
                                    AlterarDadosManutencaoProduto(produto.pro_id, dados.ncm_id, dados.cen_id);
                                }
                            }
                        }
                        else
                        {
                            foreach (var produto in dados.produtos)
                            {
                                if (dados.icm_id != null)
                                {
                                    vigenciaFiscalItemService.Incluir((int)dados.vig_id, produto.pro_id, produto.icm_id, (long)dados.icm_id);
                                }
                                if (dados.ncm_id != null)
                                {
                                    AlterarDadosManutencaoProduto(produto.pro_id, dados.ncm_id, dados.cen_id);
                                }
                            }
                        }
                    }
                    unitOfWork.Commit();
                    return true;
                }
                catch (Exception)
                {
                    unitOfWork.Rollback();
                    return false;
                }
            }
        }

        /// <summary>
        /// Loads the product, sets NCM and CEST, and saves at once. Both setters run only when
        /// IdNcm is given, so whenever the NCM changes the CEST is overwritten with IdCest, even
        /// when IdCest is null.
        /// </summary>
        private void AlterarDadosManutencaoProduto(long IdProduto, long? IdNcm, int? IdCest)
        {
            ProdutoRepository repository = new ProdutoRepository(_contexto);

            Produto Produto = repository.BuscarPorId(IdProduto);

            if (IdNcm != null)
            {
                Produto.SetNcm_Id(IdNcm);
            }

            if (IdNcm != null)
            {
                Produto.SetCen_Id(IdCest);
            }

            repository.Editar(Produto);
            repository.Salvar();
        }

    }
}
