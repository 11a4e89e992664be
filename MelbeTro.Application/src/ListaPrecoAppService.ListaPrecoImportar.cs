/*
 * Returns the items of a company's source price list whose products are absent from a destination
 * list of the same company, so they can be offered for import. The company and list ids fill
 * placeholders {0} to {2}. Brand, group and subgroup filters are optional; each one adds a
 * parameter and a placeholder numbered by its position in the parameter list. An optional JSON
 * filter on additional fields is turned into per-field subqueries, with values written straight
 * into the SQL text, and the rows come back mapped to ListaPrecoItemDTO.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class ListaPrecoAppService : EntidadeDownloadAppService, IListaPrecoAppService
    {
        /// <summary>
        /// filtroAdicional is JSON whose elements each expose, through their first child token, the
        /// fields cac_id, cac_tipocampo, condicao and filtro.
        /// </summary>
        public List<ListaPrecoItemDTO> RetornaListaPrecoImportar(long codigoEmpresa, long listaPrecoOrigemId, long listaPrecoDestinoId, long? marcaId = null, long? grupoId = null, long? subGrupoId = null, string filtroAdicional = null)
        {

            // Each call creates its own context, and the repository maps the selected columns onto
            // ListaPrecoItemDTO.
            var repository = new RepositoryBase<ListaPrecoItemDTO>(new Data.Context.MelbeTroContext());

            // The order fixes the indexes: {0} is the company, {1} the source list and {2} the
            // destination list, and the optional filters below take the next free indexes.
            var parametros = new List<object>
            {
                codigoEmpresa,
                listaPrecoOrigemId,
                listaPrecoDestinoId
            };
            // descricaograde joins the modality descriptions of the item's grade with ", ", or
            // gives '' when there are none. NOT IN compares pro_id only, so a product found in the
            // destination list under any grade drops all of its grades from the result.
            var comandoSql = @"   select Produto.pro_id, Produto.pro_codigo, Produto.pro_descricao, Produto.pro_ean, 
                            ListaPrecoItem.lpi_valorvenda, ListaPrecoItem.lpi_perccomissao,
                            ListaPrecoItem.lpi_naocalculacomissao, ListaPrecoItem.prg_id,
                            coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ') from ModalidadeGrade
                            left join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)
                            where ProdutoGrade.pro_id = Produto.pro_id and  produto_modalidadegrade.prg_id = ProdutoGrade.prg_id
                            and ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id
                             ),'') as descricaograde , produtograde.prg_id, produtograde.prg_ean
                              from ListaPrecoItem
                              inner join listapreco on (ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                              inner join Produto on (Produto.pro_id = ListaPrecoItem.pro_id)
                              left join produtograde on(produtograde.prg_id = ListaPrecoItem.prg_id)
                            where ListaPrecoItem.ltp_id = ListaPreco.ltp_id AND ListaPreco.emp_id = {0} and ListaPreco.ltp_id = {1}                    
                            and ListaPrecoItem.pro_id NOT IN(select lp.pro_id from ListaPrecoItem lp, ListaPreco l where lp.ltp_id = l.ltp_id AND l.emp_id = {0} and l.ltp_id = {2})";

            if (marcaId != null)
            {
                parametros.Add(marcaId.Value);
                // Triple braces give a literal placeholder: with only marcaId set there are 4
                // parameters, so the text appended is " and Produto.mar_id = {3}".
                comandoSql += $" and Produto.mar_id = {{{parametros.Count() - 1}}}";
            }

            if (grupoId != null)
            {
                parametros.Add(grupoId.Value);
                // With marcaId also set, grupoId becomes {4}; without it, grupoId becomes {3}.
                comandoSql += $" and Produto.gru_id = {{{parametros.Count() - 1}}}";
            }

            if (subGrupoId != null)
            {
                parametros.Add(subGrupoId.Value);
                comandoSql += $" and Produto.sgp_id = {{{parametros.Count() - 1}}}";
            }

            if (string.IsNullOrEmpty(filtroAdicional) == false)
            {
                var comandoWhereAdicionalFinal = string.Empty;
                // Each filter element adds one "and Produto.pro_id = (subquery)" clause, so a
                // product must satisfy every filter.
                dynamic filtroAdicionalList = Newtonsoft.Json.JsonConvert.DeserializeObject(filtroAdicional);

                foreach (var item in filtroAdicionalList)
                {

                    //TipoCampoAdicional
                    string valorFiltro = string.Empty;
                    // Text, date and CNPJCPF values are quoted with inner quotes doubled, so
                    // O'Neil becomes 'O''Neil'. An empty filter leaves valorFiltro empty.
                    switch ((TipoCampoAdicional)item.First["cac_tipocampo"])
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.Data:
                        case TipoCampoAdicional.CNPJCPF:
                            valorFiltro = string.IsNullOrEmpty((string)item.First["filtro"]) ? string.Empty : $"'{((string)item.First["filtro"]).Replace("'", "''")}'";
                            break;

                        case TipoCampoAdicional.ValorMonetario:
                        case TipoCampoAdicional.Numero:
                            double valorNumerico;
                            // The value stays unquoted only if it parses in invariant culture;
                            // "1.5" is kept, while "1,5" or an empty filter gives null.
                            valorFiltro = string.IsNullOrEmpty((string)item.First["filtro"]) || double.TryParse((string)item.First["filtro"], NumberStyles.Float, CultureInfo.InvariantCulture, out valorNumerico) == false ? null : (string)item.First["filtro"];
                            break;

                        case TipoCampoAdicional.Marcador:

                            if (string.IsNullOrEmpty((string)item.First["filtro"]) == false)
                            {
                                // Accents and non-letters are removed and the result is
                                // uppercased, so "Sim" and "sim!" give 'true'. Any other non-empty
                                // text gives 'false', and an empty filter leaves string.Empty.
                                if (((string)item.First["filtro"]).RemoverAcentos().RetornaLetras().ToUpper() == "SIM")
                                {
                                    valorFiltro = "'true'";
                                }
                                else
                                {
                                    valorFiltro = "'false'";
                                }
                            }                            

                            break;


                    }

                    //Clausula Where
                    var CondicaoDoCampoAdicional = string.Empty;
                    // A condition not listed here leaves the operator empty.
                    switch ((CondicaoFiltroCampoAdicional)item.First["condicao"])
                    {
                        case CondicaoFiltroCampoAdicional.NaoPossuiValor:
                            // An empty filter gives "is null", which the clause builder below
                            // widens to also accept an empty string.
                            CondicaoDoCampoAdicional = string.IsNullOrEmpty((string)item.First["filtro"]) == false ? " = "
                                    : "is null";
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQue:
                            CondicaoDoCampoAdicional = " > ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQue:
                            CondicaoDoCampoAdicional = " < ";
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                            CondicaoDoCampoAdicional = " >= ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                            CondicaoDoCampoAdicional = " <= ";
                            break;
                        case CondicaoFiltroCampoAdicional.DiferenteDe:
                            CondicaoDoCampoAdicional = " <> ";
                            break;
                        case CondicaoFiltroCampoAdicional.IniciaCom:
                            CondicaoDoCampoAdicional = " ilike ";
                            // The ilike cases strip every quote from the already-quoted value and
                            // wrap it again with %, so 'abc' becomes 'abc%'.
                            valorFiltro = $"'{valorFiltro.Replace("'", "")}" + "%'";
                            break;
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            CondicaoDoCampoAdicional = " ilike ";
                            valorFiltro = $"'%{valorFiltro.Replace("'", "")}" + "'";
                            break;
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            CondicaoDoCampoAdicional = " ilike ";                            
                            valorFiltro = $"'%{valorFiltro.Replace("'", "")}" + "%'";
                            break;
                    }
                    
                    // Default clause, which compares the stored text directly. Under "is null",
                    // the extra "or pca_valor = ''" makes blank values count as having no value.
                    var comandoWhere = $" and campoadicional.cac_id = {((long)item.First["cac_id"])}" +
                        $"  and (ProdutoCampoAdicional.pca_valor {CondicaoDoCampoAdicional} {valorFiltro} " +
                        $"{(CondicaoDoCampoAdicional == "is null" ? "or ProdutoCampoAdicional.pca_valor = '' " : "")})";

                    //Se for campo tipo data tem que converter, caso contrario não funciona
                    if ((TipoCampoAdicional)item.First["cac_tipocampo"] == TipoCampoAdicional.Data)
                    {
                        // to_date reads dates as dd-mm-yyyy on both sides, so the dates compare
                        // as dates and not as text.
                        comandoWhere = $" and campoadicional.cac_id = {((long)item.First["cac_id"])}" +
                        $"  and to_date(ProdutoCampoAdicional.pca_valor, 'DD-MM-YYYY') {CondicaoDoCampoAdicional} {(CondicaoDoCampoAdicional == "is null" ? "" : $"to_date({valorFiltro}, 'DD-MM-YYYY')")} ";
                    }

                    //Se for campo tipo intiero ou decimal tem que converter, caso contrario não funciona
                    if ((TipoCampoAdicional)item.First["cac_tipocampo"] == TipoCampoAdicional.Numero || (TipoCampoAdicional)item.First["cac_tipocampo"] == TipoCampoAdicional.ValorMonetario)
                    {
                        // The text is cast to float so comparisons are numeric. A null value
                        // compares against a null literal, which matches no row. Under "is null"
                        // nothing follows the operator. Unlike the default clause, neither this
                        // one nor the date clause adds the blank-string check.
                        comandoWhere = $" and campoadicional.cac_id = {((long)item.First["cac_id"])}" +
                        $"  and cast(ProdutoCampoAdicional.pca_valor as float) {CondicaoDoCampoAdicional} {valorFiltro ?? (CondicaoDoCampoAdicional == "is null" ? "" : "null")} ";
                    }

                    // The inner select yields the product's id only when its ProdutoCampoAdicional
                    // row for this field meets the condition. Otherwise the comparison is against
                    // null and the product is dropped.
                    comandoWhereAdicionalFinal += $" and Produto.pro_id = (select " +
                                                                "(select ProdutoCampoAdicional.pro_id" +
                                                                " from campoadicional " +
                                                                " left join ProdutoCampoAdicional on (ProdutoCampoAdicional.cac_id = campoadicional.cac_id)" +
                                                                " where ProdutoCampoAdicional.pro_id = Produto.pro_id " +
                                                                $"{comandoWhere}" +
                                                             " )" +                                                            
                                                            ")";
                }

                // These clauses come after the brand, group and subgroup conditions, and all of
                // them are joined with and.
                comandoSql += comandoWhereAdicionalFinal;

            }
           
            // The SQL text and the parameter list go to ComandoSql together, and the rows are read
            // into a list before returning.
            return repository.ComandoSql(comandoSql, parametros).ToList();
        }

    }
}
