/*
 * Imports products from a base64 spreadsheet inside one unit of work. For each row it resolves
 * brand, unit, LC 116 service, group, subgroup and NCM ids from the row's text, then builds and
 * saves a Produto. It may link ICMS taxation for the local's state through
 * IcmsUfProdutoAppService, then adds the price to the company's principal price list and records
 * an initial stock entry. The first failing row stops the import and rolls back the whole unit of
 * work. The returned ValidacaoImportacaoDTO then carries the message and row number when one was
 * recorded; otherwise the result is null.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace MelbeTro.Application
{
    public class ImportarDadosProduto : ImportarDados
    {
        private MelbeTroContext _contexto;
        /// <summary>
        /// _contexto is used only to generate product codes.
        /// </summary>
        public ImportarDadosProduto(MelbeTroContext contexto = null)
        {
            _contexto = (contexto != null ? contexto : new MelbeTroContext());
        }

        public override ValidacaoImportacaoDTO Importar(int empresa, long local, string dados)
        {
            // Every repository below shares this unit of work's context, so Commit or Rollback
            // covers all rows together.
            using (var unitOfWork = new Data.UoW.UnitOfWork())
            {
                var validacao = new ValidacaoImportacaoDTO();
                validacao.possuiErro = false;

                try
                {
                    var repositorioMarca = new MarcaRepository(unitOfWork.contexto);
                    var repositorioUnidadeMedida = new UnidadeMedidaRepository(unitOfWork.contexto);
                    var repositorioServicoLc116 = new ServicoLc116Repository(unitOfWork.contexto);
                    var repositorioGrupo = new GrupoRepository(unitOfWork.contexto);
                    var repositorioSubGrupo = new SubgrupoRepository(unitOfWork.contexto);
                    var repositorioNcm = new NcmRepository(unitOfWork.contexto);
                    var repositorioProduto = new ProdutoRepository(unitOfWork.contexto);
                    var repositorioListaPreco = new ListaPrecoRepository(unitOfWork.contexto);
                    var repositorioListaPrecoItem = new ListaPrecoItemRepository(unitOfWork.contexto);
                    var repositorioProdutoEstoque = new ProdutoEstoqueRepository(unitOfWork.contexto);


                    var produtos = ExcelHelper.PlanilhaParaDataTable(System.Convert.FromBase64String(dados.Split(',')[1]));

                    // Row counter for error reports, incremented before each row: the first
                    // DataRow is reported as 4, the third as 6.
                    int i = 3;
                    foreach (DataRow linha in produtos.Rows)
                    {
                        i++;
                        // An empty barcode column (4) ends the import at that row; later rows are
                        // not read, even if they are filled.
                        if (String.IsNullOrEmpty(linha[4].ToString())) break;

                        long? codLinhaLocalDestino = null;
                        long? codigoMarca = null;
                        string codigoUnidadeMedida = null;
                        long? codServicoLc116 = null;
                        long? codNcm = null;
                        long? codGrupo = null;
                        long? codSubgrupo = null;
                        decimal custoMedio = 0;
                        decimal custoRepos = 0;

                        // Column 11 must build a valid NCM. If the constructor throws, the message
                        // and row are recorded and the exception is rethrown, so the outer catch
                        // rolls back and returns them.
                        var ncmCodigo = new NCM("00000");
                        try
                        {
                            ncmCodigo = new NCM(linha[11].ToString());
                        }
                        catch (Exception ex)
                        {
                            validacao.mensagem = ex.Message;
                            validacao.linha = i;
                            validacao.possuiErro = true;
                            throw ex;
                        }

                        if (!String.IsNullOrEmpty(linha[5].ToString()))
                        {
                            var descMarca = linha[5].ToString().Trim(); 

                            // The brand matches on company, trimmed name and active flag; no match
                            // leaves codigoMarca null instead of failing.
                            var marca = repositorioMarca.Buscar(m => m.emp_id == empresa && m.mar_nome.ToString().Trim() == descMarca && m.mar_ativa == true);

                            if (marca != null)
                            {
                                codigoMarca = marca.mar_id;
                            }
                        }


                        if (!String.IsNullOrEmpty(linha[9].ToString().Trim()))
                        {
                            var unidadeMedidaDescricao = linha[9].ToString();
                            // The emptiness check trims the text, but the lookup uses the cell
                            // text as it is.
                            var unidadeMedida = repositorioUnidadeMedida.Buscar(u => u.ump_descricao == unidadeMedidaDescricao);

                            if (unidadeMedida != null)
                            {
                                codigoUnidadeMedida = unidadeMedida.ump_id;
                            }
                        }

                        if (!String.IsNullOrEmpty(linha[15].ToString().Trim()))
                        {
                            // A non-numeric code throws here. No message is recorded first, so the
                            // outer catch rolls back and the method returns null.
                            var id = !String.IsNullOrEmpty(linha[15].ToString()) ? Convert.ToInt32(linha[15].ToString()) : 0;

                            var lc116 = repositorioServicoLc116.Buscar(s => s.csv_id == id);

                            if (lc116 != null)
                            {
                                codServicoLc116 = lc116.csv_id;
                            }
                        }


                        if (!String.IsNullOrEmpty(linha[7].ToString().Trim()))
                        {
                            var grupoDescricao = linha[7].ToString();

                            // Group and subgroup are matched by name only, with no company filter,
                            // and stay null when not found.
                            var grupo = repositorioGrupo.Buscar(g => g.gru_nome == grupoDescricao);

                            if (grupo != null)
                            {
                                codGrupo = grupo.gru_id;
                            }
                        }

                        if (!String.IsNullOrEmpty(linha[8].ToString().Trim()))
                        {
                            var subGrupoDescricao = linha[8].ToString();

                            var subGrupo = repositorioSubGrupo.Buscar(s => s.sgp_nome == subGrupoDescricao);

                            if (subGrupo != null)
                            {
                                codSubgrupo = subGrupo.sgp_id;
                            }
                        }

                        // The NCM is matched on company and code; with no match, codNcm stays
                        // null.
                        var ncm = repositorioNcm.Buscar(n => n.emp_id == empresa && n.ncm_codigo.CodigoNcm == ncmCodigo.CodigoNcm);

                        if (ncm != null)
                        {
                            codNcm = ncm.ncm_id;
                        }

                        // Keeps the text before the first '-', trimmed, e.g. 'UN - Unidade' gives
                        // 'UN'.
                        var unidadeMedidaPadrao = linha[10].ToString().Split('-')[0].Trim();
                        var primeiroRegistro = linha[1].ToString();
                        var descricao = linha[6].ToString();
                        var descricaoAbreviada = linha[3].ToString();
                        var codigoBarra = linha[4].ToString();
                        var CodigoReferenciaProduto = linha[2].ToString();
                        var codigoServico = linha[20].ToString();
                        var ufEmitente = linha[16].ToString();
                        // These flags are true only for 'SIM' in any letter case; any other text,
                        // blank included, is false.
                        var permiteFracionar = linha[12].ToString().ToUpper().Equals("SIM");
                        var controlaLote = linha[13].ToString().ToUpper().Equals("SIM");
                        var permiteVendaIsento = linha[14].ToString().ToUpper().Equals("SIM");
                        // A blank column 0 yields 0, which is replaced below by a generated
                        // company code; non-numeric text throws and ends the import with a null
                        // result.
                        var codigo = !String.IsNullOrEmpty(linha[0].ToString()) ? Convert.ToInt64(linha[0].ToString()) : 0;
                        // CST and CSOSN become null when blank; non-blank values are kept
                        // untrimmed and decide below whether ICMS is linked.
                        string cst = !String.IsNullOrEmpty(linha[21].ToString().Trim()) ? linha[21].ToString() : null;
                        string csosn = !String.IsNullOrEmpty(linha[22].ToString().Trim()) ? linha[22].ToString() : null;

                        if (codigo == 0)
                            codigo = new ImportarDadosProduto(unitOfWork.contexto).GerarCodigoProdutoEmpresa(empresa);

                        Produto produto = null;

                        try
                        {
                            produto = new Produto(empresa,
                                                  codSubgrupo,
                                                  codGrupo,
                                                  codigoMarca,
                                                  unidadeMedidaPadrao,
                                                  null,
                                                  codigoUnidadeMedida,
                                                  null,
                                                  codNcm,
                                                  null,
                                                  null,
                                                  codigo,
                                                  primeiroRegistro,
                                                  CodigoReferenciaProduto,
                                                  codigoBarra,
                                                  descricaoAbreviada,
                                                  descricao,
                                                  permiteFracionar,
                                                  controlaLote,
                                                  permiteVendaIsento,
                                                  true,
                                                  codigoServico,
                                                  ufEmitente, false, null);

                            // Saving before the unit of work commits lets the ICMS, price and
                            // stock records below use produto.pro_id; a later failure still rolls
                            // this back.
                            repositorioProduto.Inserir(produto);
                            repositorioProduto.Salvar();

                        }
                        catch (Exception ex)
                        {
                            validacao.mensagem = ex.Message;
                            validacao.linha = i;
                            validacao.possuiErro = true;
                            throw ex;
                        }

                        // ICMS is linked only when the row gives a CST or a CSOSN.
                        if (cst != null || csosn != null)
                        {
                            IcmsOrigemDestinoRepository icmOrigemDestinoRepositorio = new IcmsOrigemDestinoRepository(unitOfWork.contexto);
                            LocalRepository localRepositorio = new LocalRepository(unitOfWork.contexto);

                            Local localEntidade = localRepositorio.BuscarPorId(local);

                            // Looks for this company's taxation whose origin and destination UF
                            // both equal the local's state; rows with a cso_id are compared with
                            // csosn, the rest with cst.
                            var icmOrigemDestino = icmOrigemDestinoRepositorio.Buscar(icm =>
                                ((icm.cso_id != null) ? icm.cso_id == csosn : icm.cst_id == cst ) &&
                                    icm.iod_uforigem == localEntidade.loc_inscricaoestadual.UfEstado
                                    && icm.iod_ufdestino == localEntidade.loc_inscricaoestadual.UfEstado
                                    && icm.TributacaoIcms.emp_id == empresa);

                            // Built on the same context, so its Salvar falls inside this unit of
                            // work.
                            IcmsUfProdutoAppService icmsUfProdutoAppService = new IcmsUfProdutoAppService(unitOfWork.contexto);

                            if (icmOrigemDestino != null)
                            {
                                var icmsUfProduto = new Domain.DTO.API.IcmsUfProduto();
                                icmsUfProduto.loc_id = (int)local;
                                icmsUfProduto.icm_id = new Domain.DTO.API.TributacaoIcms();
                                icmsUfProduto.icm_id.icm_id = icmOrigemDestino.icm_id;
                                // Incluir resolves the UF again from loc_id and creates or updates
                                // the product's row for that state.
                                icmsUfProdutoAppService.Incluir(produto.pro_id, icmsUfProduto);
                            }
                            else
                            {
                                // With no matching taxation, the message names CST when one was
                                // given, else CSOSN. A bare exception then sends control to the
                                // rollback, which returns this validation.
                                if (cst != null)
                                    validacao.mensagem = "CST informado não encontrado";
                                else
                                    validacao.mensagem = "CSOSN informado não encontrado";

                                validacao.linha = i;
                                validacao.possuiErro = true;
                                throw new Exception();
                            }
                        }


                        // The company must have a principal price list; without one, the next
                        // statement fails and the import returns null after rollback.
                        var listaPrecoPrincipal = repositorioListaPreco.Buscar(p => p.emp_id == empresa && p.ltp_principal == true);

                        // Prices are parsed with the invariant culture, so '.' is the decimal
                        // separator, e.g. '19.90' → 19.90; a blank cell gives zero.
                        var precoVenda = !String.IsNullOrEmpty(linha[17].ToString()) ? decimal.Parse(linha[17].ToString(), CultureInfo.InvariantCulture) : decimal.Zero;

                        var listaPrecoItem = new ListaPrecoItem(listaPrecoPrincipal.ltp_id,
                                                                 produto.pro_id,
                                                                 null,
                                                                 precoVenda, null, false, null);

                        repositorioListaPrecoItem.Inserir(listaPrecoItem);
                        repositorioListaPrecoItem.Salvar();


                         // Column 19 feeds custoMedio and column 18 feeds custoRepos, both parsed
                         // like the price, with a blank cell giving zero.
                         custoMedio = !String.IsNullOrEmpty(linha[19].ToString()) ? Convert.ToDecimal(linha[19].ToString(), CultureInfo.InvariantCulture) : decimal.Zero;

                        custoRepos = !String.IsNullOrEmpty(linha[18].ToString()) ? decimal.Parse(linha[18].ToString(), CultureInfo.InvariantCulture) : decimal.Zero;

                          

                        // Initial stock entry for the importing local: custoRepos fills three cost
                        // arguments, and the date is default(DateTime), that is DateTime.MinValue.
                        var produtoEstoque = new ProdutoEstoque(local,
                            null,
                            produto.pro_id,
                            null,
                            null,
                            TipoRegistroEstoque.EstoqueInicial,
                            custoMedio,
                            custoRepos,
                            custoRepos,
                            null,
                            null,
                            default(DateTime),
                            "Registro Inicial p/ Posição de Estoque - Importação via xlsx",
                            custoRepos,
                            false);

                        repositorioProdutoEstoque.Inserir(produtoEstoque);
                        repositorioProdutoEstoque.Salvar();
                    }
                    // Reached only when every row up to the first blank barcode succeeded; the
                    // returned validation has possuiErro false and no message.
                    unitOfWork.Commit();
                    return validacao;
                }
                catch (Exception ex)
                {
                    // Every failure ends here: the whole import is undone, and the validation is
                    // returned only if a message was recorded. Unexpected errors, such as a bad
                    // number or a missing price list, give null.
                    unitOfWork.Rollback();
                    return (!string.IsNullOrEmpty(validacao.mensagem)) ? validacao : null;
                }
            }
        }

        public override bool TipoEntidade(string entidade)
        {
            // Case-insensitive, so 'Produto' or 'PRODUTO' selects this importer.
            return entidade.ToLower() == "produto";
        }
        /// <summary>
        /// Next product code for a company: the raw SQL takes the row with the highest pro_codigo,
        /// e.g. 57 gives 58. With no products, the empty result becomes null and the code starts at
        /// 1.
        /// </summary>
        private long GerarCodigoProdutoEmpresa(int codigoEmpresa)
        {
            var repProduto = new ProdutoRepository(_contexto);
            // {0} is filled from the parameter list with the company id; DefaultIfEmpty(null)
            // turns an empty result into a single null, so LastOrDefault yields null.
            var prodt = repProduto.ComandoSql("Select Produto.* from Produto where emp_id = {0} order by pro_codigo desc limit 1",new System.Collections.Generic.List<object>{ codigoEmpresa }).DefaultIfEmpty(null).LastOrDefault();

            if (prodt == null)
                return 1;

            return prodt.pro_codigo + 1;
        }
    }
}
