/*
 * Applies one bulk price change to the items of a single price list owned by a company. The change
 * can be narrowed to a brand, group or subgroup, and to products whose additional-field values
 * match JSON filters. A select is built that pairs each matching item id with its new price, an
 * SQL expression over lpi_valorvenda chosen by the update type. That select is then wrapped in an
 * update ... from statement. Caller values go into a positional list whose indexes become the {n}
 * placeholders, so the order values are added must match the numbers written into the SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Data.Context;
using System.Data.SqlClient;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json;
using System.Globalization;

namespace MelbeTro.Application
{
    public partial class ListaPrecoAppService : EntidadeDownloadAppService, IListaPrecoAppService
    {
        /// <summary>
        /// Returns true once the update is committed; errors surface as exceptions. Each nullable
        /// id that is set adds one product filter, and a non-empty filtroAdicional adds one
        /// subquery per JSON entry.
        /// </summary>
        public bool AtualizarPrecosProdutos(long codigoEmpresa, long listaPrecoId, TipoAtualizacaoPreco tipoAtualizacaoPreco, decimal reajustarValor, long? marcaId = null, long? grupoId = null, long? subGrupoId = null, string filtroAdicional = null)
        {
            // Every update type rejects zero or negative values, so a decrease is chosen through
            // the type, never through a negative sign.
            if(reajustarValor <= 0)
            {
                throw new Exception("O Valor para realizar o reajuste de preços deve ser maior que zero.");
            }

            // A new context is created for each call, and the SQL run on it only persists through
            // the Commit at the end.
            RepositoryBase<ListaPrecoItem> repositorioListaPrecho = new RepositoryBase<ListaPrecoItem>(new MelbeTroContext());

            List<Object> parametros = new List<object>();

            // Indexes 0 and 1 are fixed: {0} is the company and {1} is the list id in the where
            // clause below. Optional filters therefore start at index 2.
            parametros.Add(codigoEmpresa);
            parametros.Add(listaPrecoId);

            string valorParaAtualizar = string.Empty;

            // Percentage types take reajustarValor as a fraction: 0.1 on a price of 50 gives 50 +
            // 50 * 0.1 = 55 when increasing and 45 when decreasing. Invariant culture writes the
            // decimal point as '.', so the number stays valid SQL under a comma-decimal culture.
            switch (tipoAtualizacaoPreco)
            {
                case TipoAtualizacaoPreco.FixarPreco:
                    // Fixing the price sets every matched item to the same literal, for example
                    // 19.90.
                    valorParaAtualizar = reajustarValor.ToString(CultureInfo.InvariantCulture);
                    break;
                case TipoAtualizacaoPreco.AumentarPrecoEmValor:
                    valorParaAtualizar = string.Format("lpi_valorvenda + "+reajustarValor.ToString(CultureInfo.InvariantCulture));
                    break;
                case TipoAtualizacaoPreco.AumentarPrecoEmPercentual:
                    valorParaAtualizar = string.Format("lpi_valorvenda + (lpi_valorvenda * "+ reajustarValor.ToString(CultureInfo.InvariantCulture) + ")");
                    break;
                case TipoAtualizacaoPreco.DiminuirPrecoEmValor:
                    valorParaAtualizar = String.Format("lpi_valorvenda - "+ reajustarValor.ToString(CultureInfo.InvariantCulture));
                    break;
                case TipoAtualizacaoPreco.DiminuirPrecoEmPercentual:
                    valorParaAtualizar = String.Format("lpi_valorvenda - (lpi_valorvenda * "+ reajustarValor.ToString(CultureInfo.InvariantCulture) + ")");
                    break;
                default:
                    break;
            }

            // The implicit joins keep only items of list {1}, only when that list belongs to
            // company {0}, and attach each item's product so product columns can be filtered.
            string sql = "select lpi_id, (" + valorParaAtualizar + ") as valor from ListaPrecoItem, ListaPreco, Produto ";
                    sql += "where ListaPrecoItem.ltp_id = {1} and ListaPreco.ltp_id = ListaPrecoItem.ltp_id and ListaPreco.emp_id = {0} and Produto.pro_id = ListaPrecoItem.pro_id ";

            if (marcaId != null)
            {
                parametros.Add(marcaId.Value);
                // The placeholder is the index of the value just added. With only a brand, marcaId
                // becomes {2}; with brand and group, the group becomes {3}.
                sql += " and Produto.mar_id = {"+( parametros.Count - 1)+"} ";
            }

            if(grupoId != null)
            {
                parametros.Add(grupoId.Value);
                sql += " and Produto.gru_id = {" + (parametros.Count - 1) + "} ";
            }

            if(subGrupoId != null)
            {
                parametros.Add(subGrupoId.Value);
                sql += " and Produto.sgp_id = {" + (parametros.Count - 1) + "} ";
            }

            if(!string.IsNullOrEmpty(filtroAdicional))
            {
                string sqlCampoAdicional = string.Empty;
                // Each entry's First token is treated as the filter object, read for
                // cac_tipocampo, filtro, condicao and cac_id.
                dynamic json = JsonConvert.DeserializeObject(filtroAdicional);
                foreach (dynamic filtroCampoAdicional in json)
                {
                    dynamic filtroPrincipal = filtroCampoAdicional.First;

                    string valorFiltroAdicional = string.Empty;

                    // The field type decides the compared value. Text, date and content keep an
                    // empty filter as an empty string; number and selection turn it into null, so
                    // no parameter is added. A marker maps input to "true" when, after accent
                    // removal and RetornaLetras, it uppercases to "SIM" (for example "Sim!"), and
                    // any other non-empty input to "false".
                    switch ((TipoCampoAdicional)filtroPrincipal["cac_tipocampo"])
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.Data:
                        case TipoCampoAdicional.Conteudo:
                            valorFiltroAdicional = String.IsNullOrEmpty((string)filtroPrincipal["filtro"]) ? string.Empty : (string)filtroPrincipal["filtro"];
                            break;
                        case TipoCampoAdicional.Numero:
                        case TipoCampoAdicional.Selecionar:
                            valorFiltroAdicional = String.IsNullOrEmpty((string)filtroPrincipal["filtro"]) ? null : (string)filtroPrincipal["filtro"];
                            break;
                        case TipoCampoAdicional.Marcador:
                                if (!String.IsNullOrEmpty((string)filtroPrincipal["filtro"]))
                                {
                                    if (TextoHelper.RetornaLetras(TextoHelper.RemoverAcentos((string)filtroPrincipal["filtro"])).ToUpper() == "SIM")
                                        valorFiltroAdicional = "true";
                                    else
                                        valorFiltroAdicional = "false";
                                }
                                
                            break;
                    }

                    string condicao = string.Empty;

                    // Igual with an empty filter becomes an "is null" test with no parameter. The
                    // ilike cases (case-insensitive LIKE in PostgreSQL) strip single quotes and
                    // add % wildcards, so "abc" with IniciaCom becomes "abc%".
                    switch ((CondicaoFiltroCampoAdicional)filtroPrincipal["condicao"])
                    {
                        case CondicaoFiltroCampoAdicional.Igual:
                                if (String.IsNullOrEmpty((string)filtroPrincipal["filtro"]))
                                    condicao = "is null";
                                else
                                    condicao = " = ";
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQue:
                            condicao = " > ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQue:
                            condicao = " < ";
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                            condicao = " >= ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                            condicao = " <= ";
                            break;
                        case CondicaoFiltroCampoAdicional.DiferenteDe:
                            condicao = " <> ";
                            break;
                        case CondicaoFiltroCampoAdicional.IniciaCom:
                            condicao = " ilike ";
                            valorFiltroAdicional = valorFiltroAdicional.Replace("'", "") + "%";
                            break;
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            condicao = " ilike ";
                            valorFiltroAdicional = "%" + valorFiltroAdicional.Replace("'", "");
                            break;
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            condicao = " ilike ";
                            valorFiltroAdicional = "%" + valorFiltroAdicional.Replace("'", "") + "%";
                            break;
                        default:
                            break;
                    }

                    string parametroValor = string.Empty;

                    // A parameter is added only when there is a value to compare, taking the next
                    // free index.
                    if (condicao != "is null" && valorFiltroAdicional != null)
                    {
                        parametros.Add(valorFiltroAdicional);
                        parametroValor = "{" + (parametros.Count - 1) + "}";
                    }

                    // cac_id is written into the SQL as a long rather than passed as a parameter.
                    string filtroCampo = String.Format(" and campoadicional.cac_id = {0}  and ProdutoCampoAdicional.pca_valor {1} {2} {3} ", 
                                                                                (long)filtroPrincipal["cac_id"], 
                                                                                condicao, 
                                                                                parametroValor, 
                                                                                condicao == "is null" ? "":"");

                    // Date fields replace the generic clause, converting both sides with to_date
                    // (dd-mm-yyyy) so they compare as dates rather than text.
                    if((TipoCampoAdicional)filtroPrincipal["cac_tipocampo"] == TipoCampoAdicional.Data)
                    {
                        // An "is null" date filter has no parameter, so the right-hand to_date is
                        // left out.
                        filtroCampo = String.Format(@" and campoadicional.cac_id = {0}  and to_date(ProdutoCampoAdicional.pca_valor, 'DD-MM-YYYY') {1} {2} "
                                        , (long)filtroPrincipal["cac_id"]
                                        , condicao
                                        , string.IsNullOrEmpty(parametroValor) ? string.Empty : "to_date(" + parametroValor + ", 'DD-MM-YYYY')");
                    }

                    // Number and selection fields compare the stored text cast to float, for
                    // example a stored "10" against a parameter of 5 with " > ".
                    if((TipoCampoAdicional)filtroPrincipal["cac_tipocampo"] == TipoCampoAdicional.Numero || (TipoCampoAdicional)filtroPrincipal["cac_tipocampo"] == TipoCampoAdicional.Selecionar)
                    {
                        filtroCampo = String.Format(@" and campoadicional.cac_id = {0}  and cast(ProdutoCampoAdicional.pca_valor as float) {1} {2} "
                                        , (long)filtroPrincipal["cac_id"]
                                        , condicao
                                        , parametroValor);
                    }

                    // Each filter adds a correlated subquery that returns the product's own id
                    // only if it has a value for that field meeting the condition. With no such
                    // row the subquery yields null, pro_id = null is not true, and the product is
                    // dropped. Several filters are combined with AND.
                    sqlCampoAdicional += String.Format(@" and Produto.pro_id = (select 
                                                             (select ProdutoCampoAdicional.pro_id
                                                                from campoadicional 
                                                                left join ProdutoCampoAdicional on (ProdutoCampoAdicional.cac_id = campoadicional.cac_id)
                                                                where ProdutoCampoAdicional.pro_id = Produto.pro_id 
                                                                {0}
                                                              )
                                                            )"
                                                            , filtroCampo);
                    
                }

                sql += sqlCampoAdicional;
            }

            // The select becomes derived table x and is joined back on lpi_id, so only matched
            // items change, each to its computed valor.
            string relacoesParaAtualizar = $@"update ListaPrecoItem set lpi_valorvenda = x.valor from ("+ sql + ") x where ListaPrecoItem.lpi_id = x.lpi_id";

            // The list is passed in insertion order, which must line up with the {n} placeholders
            // built above.
            repositorioListaPrecho.ExecutarSql(relacoesParaAtualizar, parametros);
            repositorioListaPrecho.Commit();

            return true;
        }

    }
}
