/*
 * Counts the items of one company's source price list whose products pass optional brand, group,
 * subgroup and extra-field filters, optionally leaving out products already in a destination price
 * list. One SQL text is built step by step while a list of values grows beside it. Each {n} in the
 * SQL names the value at index n in that list, so every clause takes its number from the list's
 * count right after adding its value. The finished text and list go to the repository together,
 * and the single count row it returns is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO;
using Newtonsoft.Json;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Application
{
    public partial class ListaPrecoAppService : EntidadeDownloadAppService, IListaPrecoAppService
    {
        /// <summary>
        /// Null optional ids leave their clause out. An empty or null filtroAdicional adds no
        /// extra-field conditions. The return value is 0 when the query gives no row.
        /// </summary>
        public int QuantidadeProdutosImportar(long codigoEmpresa, long listaPrecoOrigemId, long? listaPrecoDestinoId = null, long? marcaId = null, long? grupoId = null, long? subGrupoId = null, string filtroAdicional = null)
        {
            // The column alias TotalRegistros in the SQL must match the DTO property that is read
            // at the end.
            var repository = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            // Indexes 0 and 1 are fixed to company and source list. Later values take the next
            // free index in the order their clauses are added.
            var parameters = new List<object> { codigoEmpresa, listaPrecoOrigemId };
            var sql = @"select count(ListaPrecoItem.lpi_id) as TotalRegistros
                          from ListaPrecoItem, ListaPreco, Produto 
                            where ListaPrecoItem.ltp_id = ListaPreco.ltp_id
                              AND ListaPreco.emp_id = {0}
                              and ListaPreco.ltp_id = {1}
                              and Produto.pro_id = ListaPrecoItem.pro_id";
            if (listaPrecoDestinoId.HasValue)
            {
                parameters.Add(listaPrecoDestinoId.Value);
                // With a destination id the list has three items, so the destination is {2}. The
                // subquery reuses {0}, so only the same company's destination list is checked. A
                // marca added next would become {3}.
                sql += @" and ListaPrecoItem.pro_id NOT IN(select lp.pro_id from ListaPrecoItem lp, ListaPreco l where lp.ltp_id = l.ltp_id AND l.emp_id = {0} and l.ltp_id = {" + (parameters.Count - 1) + "})";
            }
            if (marcaId.HasValue)
            {
                parameters.Add(marcaId.Value);
                sql += " and Produto.mar_id = {" + (parameters.Count - 1) + "}";
            }
            if (grupoId.HasValue)
            {
                parameters.Add(grupoId.Value);
                sql += " and Produto.gru_id = {" + (parameters.Count - 1) + "}";
            }
            if (subGrupoId.HasValue)
            {
                parameters.Add(subGrupoId.Value);
                sql += " and Produto.sgp_id = {" + (parameters.Count - 1) + "}";
            }

            IQueryable<NroRegistrosDTO> consulta;
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                string filtro = string.Empty;
                // Each extra-field filter adds its own copy of this clause, so a product must meet
                // all of them. The inner query returns the product's own id only when some extra
                // value of the product matches.
                var sqlFiltro = @" and Produto.pro_id = (select 
                                                             (select ProdutoCampoAdicional.pro_id
                                                                from campoadicional 
                                                                left join ProdutoCampoAdicional on (ProdutoCampoAdicional.cac_id = campoadicional.cac_id)
                                                                where ProdutoCampoAdicional.pro_id = Produto.pro_id 
                                                                {0}
                                                              )
                                                            )";
                // For a JSON object, each f is a property and First is its value. That value must
                // carry cac_tipocampo, filtro, condicao and cac_id.
                dynamic filtros = JsonConvert.DeserializeObject(filtroAdicional);
                foreach (var f in filtros)
                {
                    var itemFiltro = f.First;
                    string filtroValor = string.Empty;

                    switch ((TipoCampoAdicional)itemFiltro["cac_tipocampo"])
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.Data:
                        case TipoCampoAdicional.Selecionar:
                            // Text, date and select values are quoted here. The quotes are
                            // stripped again before the value is stored as a parameter.
                            filtroValor = string.IsNullOrEmpty((string)itemFiltro["filtro"]) ? "" : "'" + (string)itemFiltro["filtro"] + "'";
                            break;
                        case TipoCampoAdicional.Numero:
                        case TipoCampoAdicional.ValorMonetario:
                            // For numbers an empty filter yields an empty value, which later leaves the
                            // value position blank.
                            filtroValor = string.IsNullOrEmpty((string)itemFiltro["filtro"]) ? "" : (string)itemFiltro["filtro"];
                            break;
                        case TipoCampoAdicional.Marcador:
                            if (!string.IsNullOrEmpty((string)itemFiltro["filtro"]))
                            {
                                // Accents and non-letters are removed and the case is raised, so
                                // "Sim" or "sim!" match "SIM" and become 'true'. Any other
                                // non-empty text becomes 'false'. An empty marker leaves the value
                                // empty.
                                if (TextoHelper.RetornaLetras(TextoHelper.RemoverAcentos((string)itemFiltro["filtro"])).ToUpper() == "SIM")
                                    filtroValor = "'true'";
                                else
                                    filtroValor = "'false'";
                            }
                            break;
                        default:
                            break;
                    }

                    var condicao = string.Empty;
                    switch((CondicaoFiltroCampoAdicional)itemFiltro["condicao"])
                    {
                        case CondicaoFiltroCampoAdicional.Igual:
                            // Equality with an empty filter turns into "is null". Because the
                            // value is also empty, no placeholder is added and the clause ends
                            // after "is null".
                            if(string.IsNullOrEmpty((string)itemFiltro["filtro"]))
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
                            // Text "abc" arrives as 'abc'. Its quotes are removed and the pattern
                            // becomes 'abc%', which is stored as abc%. An empty value still yields
                            // '%', which matches any non-null value.
                            filtroValor = "'" + filtroValor.Replace("'","") + "%'";
                            break;
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            condicao = " ilike ";
                            filtroValor = "'%" + filtroValor.Replace("'", "") + "'";
                            break;
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            condicao = " ilike ";
                            filtroValor = "'%" + filtroValor.Replace("'", "") + "%'";
                            break;
                    }

                    // A non-empty value is moved into the parameter list, and the SQL keeps only
                    // its {n} marker.
                    if (!string.IsNullOrEmpty(filtroValor))
                    {
                        // Only one pair of outer quotes is stripped. '2024' becomes 2024, while an
                        // unquoted number such as 10 is kept as is.
                        parameters.Add(filtroValor.Length > 1 && filtroValor.StartsWith("'") && filtroValor.EndsWith("'")
                                           ? filtroValor.Substring(1, filtroValor.Length - 2)
                                           : filtroValor);
                        filtroValor = "{" + (parameters.Count - 1) + "}";
                    }

                    var sqlFiltroRetorno = @" and campoadicional.cac_id = {0} 
                              and ProdutoCampoAdicional.pca_valor {1} {2} {3} ";

                    // The fourth slot always gets an empty string, whatever the condition.
                    sqlFiltroRetorno = string.Format(sqlFiltroRetorno, (long)itemFiltro["cac_id"],
                                                     condicao, filtroValor,
                                                     condicao == "is null" ? "" : "");

                    // Date values are compared after converting both sides with to_date, so
                    // stored values must be in dd-mm-yyyy form.
                    if ((TipoCampoAdicional)itemFiltro["cac_tipocampo"] == TipoCampoAdicional.Data && !string.IsNullOrEmpty(filtroValor))
                    {
                        // By now filtroValor is the {n} marker, so the parameter itself is passed
                        // through to_date.
                        var filtroValorData = @" and campoadicional.cac_id = {0} 
                              and to_date(ProdutoCampoAdicional.pca_valor, 'DD-MM-YYYY') {1} to_date({2}, 'DD-MM-YYYY') ";
                        filtroValorData = string.Format(filtroValorData, (long)itemFiltro["cac_id"],
                                                     condicao, filtroValor);
                        sqlFiltroRetorno = filtroValorData;
                    }

                    // Every type other than number and money is appended here. The loop then moves
                    // to the next filter without reaching the numeric form below.
                    if ((TipoCampoAdicional)itemFiltro["cac_tipocampo"] != TipoCampoAdicional.Numero
                        && (TipoCampoAdicional)itemFiltro["cac_tipocampo"] != TipoCampoAdicional.ValorMonetario)
                    {
                        filtro += string.Format(sqlFiltro, sqlFiltroRetorno);
                        continue;
                    }

                    // For number and money fields, the stored text is cast to float, so the
                    // comparison is by numeric value and not by text.
                    var sqlFiltroRetornoNumerico = @" and campoadicional.cac_id = {0} 
                              and cast(ProdutoCampoAdicional.pca_valor as float) {1} {2} ";

                    sqlFiltroRetornoNumerico = string.Format(sqlFiltroRetornoNumerico, (long)itemFiltro["cac_id"],
                                                     condicao, filtroValor);

                    sqlFiltroRetorno = sqlFiltroRetornoNumerico;

                    filtro += string.Format(sqlFiltro, sqlFiltroRetorno);
                }
                sql += filtro;

            }

            // consulta is queried twice, by Count and then by First.
            consulta = repository.ComandoSql(sql, parameters);

            // A missing row is treated as zero matches.
            if (consulta.Count() <= 0)
                return 0;

            return consulta.First().TotalRegistros;
        }
    }
}
