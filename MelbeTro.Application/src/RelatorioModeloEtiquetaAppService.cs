/*
 * Handles label-model records kept in a MongoDB collection and builds the product data those
 * labels print from a relational database. Editar and Excluir load the stored model by the id in a
 * dynamic payload, then compare its emp_id and loc_id with the payload's values before changing
 * anything. The two list methods share adicionaModelosLista, which picks models by company,
 * location and null scope, then filters by name. DadosEtiquetaProduto builds one SQL text whose
 * {n} placeholders index into a parameter list that grows as optional filters are appended. Each
 * method opens its own repository or context.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class RelatorioModeloEtiquetaAppService : IRelatorioModeloEtiquetaAppService
    {
        /// <summary>
        /// Returns whatever the repository finds for the id, with the stored JsonRelatorio intact,
        /// unlike the list methods.
        /// </summary>
        public RelatorioModeloEtiqueta BuscarPorId(Guid idModeloEtiqueta)
        {
            var _repository = new MongoDbRepository<RelatorioModeloEtiqueta>();

            return _repository.RetornarPorId(idModeloEtiqueta);
        }

        /// <summary>
        /// Returns null without error when no model has the payload's id; otherwise it checks
        /// scope, copies nome, quantidadeColuna and jsonRelatorio, and saves.
        /// </summary>
        public RelatorioModeloEtiqueta Editar(dynamic dadosModeloEtiqueta)
        {
            var _repository = new MongoDbRepository<RelatorioModeloEtiqueta>();

            RelatorioModeloEtiqueta modeloEtiqueta = _repository.RetornarPorId((Guid)dadosModeloEtiqueta.id);
            if (modeloEtiqueta != null)
            {
                // A model whose emp_id and loc_id are both null or 0 is a system default, so it is
                // rejected before any ownership check.
                if (modeloEtiqueta.emp_id.GetValueOrDefault() == 0 && modeloEtiqueta.loc_id.GetValueOrDefault() == 0)
                {
                    throw new Exception("Você não pode alterar um modelo padrão do sistema.");
                }

                // Ownership is checked per level: a model with emp_id 5 and no loc_id can be
                // edited by any payload with emp_id 5, whatever its loc_id.
                if (modeloEtiqueta.emp_id > 0)
                {
                    if (modeloEtiqueta.emp_id != (int)dadosModeloEtiqueta.emp_id)
                    {
                        throw new Exception("Você não tem permissão para alterar este modelo.");
                    }
                }

                if (modeloEtiqueta.loc_id > 0)
                {
                    if (modeloEtiqueta.loc_id != (long)dadosModeloEtiqueta.loc_id)
                    {
                        throw new Exception("Você não tem permissão para alterar este modelo.");
                    }
                }

                modeloEtiqueta.Nome = dadosModeloEtiqueta.nome;
                modeloEtiqueta.QuantidadeColuna = dadosModeloEtiqueta.quantidadeColuna;
                // jsonRelatorio may arrive as a nested JSON value, so it is stored as its text
                // form.
                modeloEtiqueta.JsonRelatorio = Convert.ToString(dadosModeloEtiqueta.jsonRelatorio);

                // The update is keyed by the stored Id, so the id in the payload cannot redirect
                // the write to another document.
                _repository.Alterar(modeloEtiqueta.Id, modeloEtiqueta);
            }
            return modeloEtiqueta;
        }

        /// <summary>
        /// The new model takes the company and location from the arguments, not from the payload,
        /// so it is never created as a system default while both are non-zero.
        /// </summary>
        public RelatorioModeloEtiqueta Incluir(Int32 codigoEmpresa, long codigoLocal, dynamic dadosModeloEtiqueta)
        {
            var _repository = new MongoDbRepository<RelatorioModeloEtiqueta>();

            var modeloEtiqueta = new RelatorioModeloEtiqueta();

            modeloEtiqueta.Nome = dadosModeloEtiqueta.nome;
            modeloEtiqueta.QuantidadeColuna = dadosModeloEtiqueta.quantidadeColuna;
            modeloEtiqueta.JsonRelatorio = Convert.ToString(dadosModeloEtiqueta.jsonRelatorio);
            modeloEtiqueta.emp_id = codigoEmpresa;
            modeloEtiqueta.loc_id = codigoLocal;

            _repository.Incluir(modeloEtiqueta);

            return modeloEtiqueta;
        }

        /// <summary>
        /// Uses the same default and ownership checks as Editar, so a default model cannot be
        /// deleted and a null result means nothing matched.
        /// </summary>
        public RelatorioModeloEtiqueta Excluir(dynamic dadosModeloEtiqueta)
        {
            var _repository = new MongoDbRepository<RelatorioModeloEtiqueta>();

            RelatorioModeloEtiqueta modeloEtiqueta = _repository.RetornarPorId((Guid)dadosModeloEtiqueta.id);

            if (modeloEtiqueta != null)
            {
                if (modeloEtiqueta.emp_id.GetValueOrDefault() == 0 && modeloEtiqueta.loc_id.GetValueOrDefault() == 0)
                {
                    throw new Exception("Você não pode excluir um modelo padrão do sistema.");
                }

                if (modeloEtiqueta.emp_id > 0)
                {
                    if (modeloEtiqueta.emp_id != (int)dadosModeloEtiqueta.emp_id)
                    {
                        throw new Exception("Você não tem permissão para excluir este modelo.");
                    }
                }

                if (modeloEtiqueta.loc_id > 0)
                {
                    if (modeloEtiqueta.loc_id != (long)dadosModeloEtiqueta.loc_id)
                    {
                        throw new Exception("Você não tem permissão para excluir este modelo.");
                    }
                }

                _repository.Excluir(modeloEtiqueta);

            }
            return modeloEtiqueta;
        }

        /// <summary>
        /// Passing null company and location with the flag off makes both branches of the
        /// repository filter require emp_id and loc_id to be null, so only system default models
        /// come back.
        /// </summary>
        public IQueryable<RelatorioModeloEtiqueta> ListarModeloFixo(String filtro = null, string ordem = null, Int32? pagina = null, Int32? nroRegistros = null)
        {
            var listaModelos = new List<RelatorioModeloEtiqueta>();

            listaModelos = adicionaModelosLista(listaModelos, null, null, false);

            if (!string.IsNullOrEmpty(filtro))
            {
                var pesquisa = filtro;
                // The name match ignores case by uppercasing both sides, so the filter "cx" keeps
                // a model named "Caixa 3x".
                listaModelos = listaModelos.FindAll(r => r.Nome.ToUpper().Contains(pesquisa.ToUpper()));
            }

            return listaModelos.AsQueryable();
        }

        /// <summary>
        /// Returns models of the given location plus company-wide ones (loc_id null); with
        /// mostrarModelosEmpresaEFixo set, system defaults are added too.
        /// </summary>
        public IQueryable<RelatorioModeloEtiqueta> Listar(Int32 codigoEmpresa, long codigoLocal, bool mostrarModelosEmpresaEFixo = false, String filtro = null, string ordem = null, Int32? pagina = null, Int32? nroRegistros = null)
        {
            var listaModelos = new List<RelatorioModeloEtiqueta>();

            listaModelos = adicionaModelosLista(listaModelos, codigoEmpresa, codigoLocal, mostrarModelosEmpresaEFixo);

            if (!string.IsNullOrEmpty(filtro))
            {
                var pesquisa = filtro;
                listaModelos = listaModelos.FindAll(r => r.Nome.ToUpper().Contains(pesquisa.ToUpper()));
            }

            return listaModelos.AsQueryable();
        }

        /// <summary>
        /// Runs one repository query and appends its results to listaModelos, returning that same
        /// list.
        /// </summary>
        private List<RelatorioModeloEtiqueta> adicionaModelosLista(List<RelatorioModeloEtiqueta> listaModelos, Int32? codigoEmpresa, Int64? codigoLocal, bool mostrarModelosEmpresaEFixo = false)
        {
            var _repository = new MongoDbRepository<RelatorioModeloEtiqueta>();

            IQueryable<RelatorioModeloEtiqueta> list = null;

            if (mostrarModelosEmpresaEFixo)
            {
                // Three scopes are accepted here: exact company and location, company with no
                // location, and the system defaults with neither.
                list = _repository.BuscarPor(r => (r.emp_id == codigoEmpresa && r.loc_id == codigoLocal) || (r.emp_id == codigoEmpresa && r.loc_id == null) || (r.emp_id == null && r.loc_id == null)).AsQueryable();
            }
            else
            {
                list = _repository.BuscarPor(r => (r.emp_id == codigoEmpresa && r.loc_id == codigoLocal) || (r.emp_id == codigoEmpresa && r.loc_id == null)).AsQueryable();
            }

            // Não faz o processo de mostrar os modelos que já estão na lista para não ficar duplicado
            foreach (var modelo in list)
            {
                // Não carrega o Json para não ficar pesado na hora de visualizar a lista, quando for alterar o modelo ele carrega com o Json
                modelo.JsonRelatorio = null;
                // Only models whose Id is not already in listaModelos are added, so a repeated Id
                // appears once.
                if (listaModelos.Find(r => r.Id == modelo.Id) == null)
                {
                    listaModelos.Add(modelo);
                }
            }
            return listaModelos;
        }

        /// <summary>
        /// Returns one row per active product and grade of the company, with grade modality
        /// descriptions and sale prices, narrowed by the optional ids and by custom-field filters
        /// from filtroAdicional.
        /// </summary>
        public IQueryable<DadosEtiquetaProdutoDTO> DadosEtiquetaProduto(long codigoEmpresa, long? listaPrecoId = null, long? produtoId = null, long? marcaId = null, long? grupoId = null, long? subGrupoId = null, string filtroAdicional = null)
        {
            var bancoDeDados = new MelbeTroContext();
            var repositoryProduto = new RepositoryBase<DadosEtiquetaProdutoDTO>(bancoDeDados);
            var produtoOrigem = new DadosEtiquetaProdutoDTO();


            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // listaPrecoId is always added at index 1, even when null, so later placeholders start
            // at {2} and {1} stays valid when complementoLista uses it.
            parametros.Add(listaPrecoId);

            var complementoLista = "";

            if (listaPrecoId.HasValue)
            {
                complementoLista = " and ltp.ltp_id = {1}";
            }

            // ListaPrecoGrade takes a price item for the product's own grade, ListaPrecoProduto
            // any item for the product; each takes one row via limit 1 and is limited to price
            // list {1} when one is given.
            var sqlWhere = @"select distinct 
						  Produto.pro_id, Produto.pro_codigo, Produto.pro_descricao, Marca.mar_nome, 
                          coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ' order by ModalidadeGrade.mgp_descricao asc) 
									FROM modalidadegrade 
									left join produto_ModalidadeGrade on (modalidadeGrade.mgp_id = produto_ModalidadeGrade.mgp_id ) 
									Where produto_ModalidadeGrade.prg_id = produtoGrade.prg_id), '') as mgp_descricao,		
                          ProdutoGrade.prg_id, ProdutoGrade.prg_ean, Produto.pro_ean, Produto.pro_codigoetiqueta, Produto.pro_referencia, (select lpi.lpi_valorvenda
                          From ListaPreco as ltp
                          inner join ListaPrecoItem as lpi on(lpi.ltp_id = ltp.ltp_id)
                          inner join Produto as pro on(pro.pro_id = lpi.pro_id)
                          left join ProdutoGrade as prg on(prg.prg_id = lpi.prg_id)
                          where  ProdutoGrade.prg_id = lpi.prg_id
                          and ltp.emp_id = Produto.emp_id
                          and lpi.pro_id = Produto.pro_id" + complementoLista + @" limit 1) as ListaPrecoGrade,
                          (select lpi.lpi_valorvenda
                          From ListaPreco as ltp
                          inner join ListaPrecoItem as lpi on(lpi.ltp_id = ltp.ltp_id)
                          inner join Produto as pro on(pro.pro_id = lpi.pro_id)
                          left join ProdutoGrade as prg on(prg.prg_id = lpi.prg_id)
                          where ltp.emp_id = Produto.emp_id
                          and lpi.pro_id = Produto.pro_id" + complementoLista + @" limit 1) as ListaPrecoProduto 
                          from Produto 
						  left join Marca on (Marca.mar_id = Produto.mar_id)
						  left join ProdutoGrade on (ProdutoGrade.pro_id = Produto.pro_id)
						  left join produto_modalidadegrade on (produto_modalidadegrade.prg_id = ProdutoGrade.prg_id)
						  left join ModalidadeGrade on (produto_modalidadegrade.mgp_id = ModalidadeGrade.mgp_id)
						  where Produto.emp_id = {0} 
						  and Produto.pro_ativo = true";

            if (produtoId.HasValue)
            {
                parametros.Add(produtoId.Value);
                // The placeholder index is Count - 1 after adding: with produtoId and marcaId set,
                // the product id becomes {2} and the brand {3}.
                sqlWhere += " and Produto.pro_id = {" + (parametros.Count - 1).ToString() + "}";
            }

            if (marcaId.HasValue)
            {
                parametros.Add(marcaId.Value);
                sqlWhere += " and Produto.mar_id = {" + (parametros.Count - 1).ToString() + "}";
            }

            if (grupoId.HasValue)
            {
                parametros.Add(grupoId.Value);
                sqlWhere += " and Produto.gru_id = {" + (parametros.Count - 1).ToString() + "}";
            }

            if (subGrupoId.HasValue)
            {
                parametros.Add(subGrupoId.Value);
                sqlWhere += " and Produto.sgp_id = {" + (parametros.Count - 1).ToString() + "}";
            }

            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                string retornoFiltro = string.Empty;
                // filtroAdicional is expected to be a JSON object; iterating it yields properties,
                // and item.First is each property's value holding cac_id, cac_tipocampo, condicao
                // and filtro.
                dynamic parameters = JsonConvert.DeserializeObject(filtroAdicional);
                foreach (var item in parameters)
                {
                    var campo = item.First;
                    string valorFiltro = null;

                    switch ((TipoCampoAdicional)campo["cac_tipocampo"])
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.Data:
                        case TipoCampoAdicional.Selecionar:
                            // An empty filtro leaves valorFiltro null, so no parameter is added
                            // for it further down.
                            valorFiltro = (string.IsNullOrEmpty((string)campo["filtro"])) ? null : (string)campo["filtro"];
                            break;
                        case TipoCampoAdicional.Numero:
                        case TipoCampoAdicional.ValorMonetario:
                            valorFiltro = (string.IsNullOrEmpty((string)campo["filtro"])) ? null : (string)campo["filtro"];
                            break;
                        case TipoCampoAdicional.Marcador:
                            // The Marcador text, after RemoverAcentos, RetornaLetras and
                            // uppercasing, must equal SIM to become "true"; any other non-empty
                            // text becomes "false".
                            if (!string.IsNullOrEmpty((string)campo["filtro"]))
                            {
                                if (TextoHelper.RetornaLetras(TextoHelper.RemoverAcentos((string)campo["filtro"])).ToUpper() == "SIM")
                                {
                                    valorFiltro = "true";
                                }
                                else
                                {
                                    valorFiltro = "false";
                                }
                            }
                            break;
                    }

                    string operador = string.Empty;

                    switch ((CondicaoFiltroCampoAdicional)campo["condicao"])
                    {
                        case CondicaoFiltroCampoAdicional.Igual:
                            // Equality with an empty filtro tests for a missing value, giving
                            // "pca_valor is null" without a parameter.
                            if (string.IsNullOrEmpty((string)campo["filtro"]))
                            {
                                operador = "is null";
                            }
                            else
                            {
                                operador = " = ";
                            }
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQue:
                            operador = " > ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQue:
                            operador = " < ";
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                            operador = " >= ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                            operador = " <= ";
                            break;
                        case CondicaoFiltroCampoAdicional.DiferenteDe:
                            operador = " <> ";
                            break;
                        // For pattern conditions a null valorFiltro concatenates as empty, so an
                        // empty filter for IniciaCom yields the pattern "%".
                        case CondicaoFiltroCampoAdicional.IniciaCom:
                            operador = " ilike ";
                            valorFiltro = valorFiltro + "%";
                            break;
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            operador = " ilike ";
                            valorFiltro = "%" + valorFiltro;
                            break;
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            operador = " ilike ";
                            valorFiltro = "%" + valorFiltro + "%";
                            break;
                    }

                    string parametroFiltro = string.Empty;
                    if (valorFiltro != null)
                    {
                        parametros.Add(valorFiltro);
                        // The placeholder text, for example "{4}", is inserted by string.Format as
                        // plain text, so it stays a placeholder for ComandoSql.
                        parametroFiltro = "{" + (parametros.Count - 1).ToString() + "}";
                    }

                    // cac_id is written as a number and the operator comes from the fixed set
                    // above, so only the filter value goes through the parameter list.
                    string fsql = " and campoadicional.cac_id = {0}  and ProdutoCampoAdicional.pca_valor {1} {2} {3} ";
                    string condicao = string.Format(fsql, (long)campo["cac_id"], operador, parametroFiltro, operador == "is null" ? "" : "");

                    if ((TipoCampoAdicional)campo["cac_tipocampo"] == TipoCampoAdicional.Data)
                    {
                        // Date fields are compared as dates by parsing both the stored text and
                        // the parameter with the DD-MM-YYYY pattern.
                        string fSelectData = " and campoadicional.cac_id = {0}  and to_date(ProdutoCampoAdicional.pca_valor, 'DD-MM-YYYY') {1} {2} ";
                        condicao = string.Format(fSelectData, (long)campo["cac_id"], operador, string.IsNullOrEmpty(parametroFiltro) ? string.Empty : "to_date(" + parametroFiltro + ", 'DD-MM-YYYY')");
                    }

                    if ((TipoCampoAdicional)campo["cac_tipocampo"] == TipoCampoAdicional.Numero
                        || (TipoCampoAdicional)campo["cac_tipocampo"] == TipoCampoAdicional.ValorMonetario)
                    {
                        // Number and money fields are cast to float on both sides, so "10" is
                        // greater than "9" instead of being compared as text.
                        string fSelect = " and campoadicional.cac_id = {0}  and cast(ProdutoCampoAdicional.pca_valor as float) {1} {2} ";
                        condicao = string.Format(fSelect, (long)campo["cac_id"], operador, string.IsNullOrEmpty(parametroFiltro) ? string.Empty : "cast(" + parametroFiltro + " as float)");
                    }

                    // Each field adds a subquery that yields the product id only when that product
                    // has a value for this field meeting the condition, so several fields combine
                    // with AND.
                    retornoFiltro += string.Format(@" and Produto.pro_id = (select 
                                                             (select ProdutoCampoAdicional.pro_id
                                                                from campoadicional 
                                                                left join ProdutoCampoAdicional on (ProdutoCampoAdicional.cac_id = campoadicional.cac_id)
                                                                where ProdutoCampoAdicional.pro_id = Produto.pro_id 
                                                                {0}
                                                              )
                                                            )", condicao);
                }

                sqlWhere += retornoFiltro;
            }
            // ComandoSql receives the finished SQL and the parameter list together; their order
            // must match the {n} indexes built above.
            return repositoryProduto.ComandoSql(sqlWhere, parametros).AsQueryable();
        }
    }
}
