/*
 * Copies price-list items from one price list into another of the same company, for products the
 * destination does not yet hold, in one INSERT … SELECT statement. The statement text carries
 * numbered placeholders that index into a parameter list built alongside it: {0} company, {1}
 * origin list, {2} destination list, then one slot per optional filter in the order the filters
 * are appended. Brand, group and subgroup filters and a JSON list of additional-field filters each
 * add a condition on Produto. The finished statement is run through a repository and then
 * committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public partial class ListaPrecoAppService : EntidadeDownloadAppService, IListaPrecoAppService
    {
        /// <summary>
        /// Returns true once the statement has run and been committed. A failure in the JSON, the
        /// casts or the statement propagates as an exception, so false is never returned. Null or
        /// empty optional arguments simply add no condition.
        /// </summary>
        public bool ImportarProdutos(long codigoEmpresa, long listaPrecoOrigemId, long listaPrecoDestinoId, long? marcaId = null, long? grupoId = null, long? subGrupoId = null, string filtroAdicional = null)
        {
            // Each call builds its own context and repository, so the insert and the commit below
            // share that one context.
            RepositoryBase<MelbeTro.Domain.Entities.ListaPrecoItem> repositoryBase = new RepositoryBase<MelbeTro.Domain.Entities.ListaPrecoItem>(new MelbeTroContext());
            List<object> parameters = new List<object>();
            parameters.Add(codigoEmpresa);
            parameters.Add(listaPrecoOrigemId);
            parameters.Add(listaPrecoDestinoId);
            
            // The NOT IN subquery skips products already present in the destination list, so
            // running the import twice adds nothing new. The destination id is also selected as
            // the new rows' ltp_id. Conditions appended later land after the closing parenthesis
            // and so filter the outer Produto rows.
            string sql = @"insert into ListaPrecoItem(pro_id, lpi_valorvenda, lpi_perccomissao, ltp_id, lpi_naocalculacomissao, prg_id) 
                            select ListaPrecoItem.pro_id, ListaPrecoItem.lpi_valorvenda, ListaPrecoItem.lpi_perccomissao, ({2}) as ltp_id, 
                            ListaPrecoItem.lpi_naocalculacomissao, ListaPrecoItem.prg_id from ListaPrecoItem, ListaPreco, Produto 
                            where ListaPrecoItem.ltp_id = ListaPreco.ltp_id AND ListaPreco.emp_id = {0} and ListaPreco.ltp_id = {1} 
                            and Produto.pro_id = ListaPrecoItem.pro_id 
                            and ListaPrecoItem.pro_id NOT IN(
                            select lp.pro_id from ListaPrecoItem lp, ListaPreco l where lp.ltp_id = l.ltp_id AND l.emp_id = {0} and l.ltp_id = {2})";
            // Each placeholder takes the index of the value just added. With marcaId and grupoId
            // set, brand becomes {3} and group {4}; with only grupoId set, group becomes {3}.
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
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                string filtro = string.Empty;
                // Each entry's First token is expected to provide cac_tipocampo, filtro, condicao
                // and cac_id.
                dynamic deserializaFiiltroAdicional = JsonConvert.DeserializeObject(filtroAdicional);
                foreach (var campoAdicional in deserializaFiiltroAdicional)
                {
                    var filtrocampoAdicional = campoAdicional.First;
                    string valorcampoAdicional = string.Empty;
                    // The type decides how the stored pca_valor is compared: as a date read by
                    // to_date for DataHora, as a float for Decimais and Inteiro, and as raw text
                    // otherwise.
                    switch ((TipoCampoAdicional)filtrocampoAdicional["cac_tipocampo"])
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.Selecionar:
                        case TipoCampoAdicional.Data:
                            // Text-like values are wrapped in single quotes here; the quotes are
                            // stripped again before the value becomes a parameter.
                            valorcampoAdicional = string.IsNullOrEmpty((string)filtrocampoAdicional["filtro"]) ? string.Empty : "'" + (string)filtrocampoAdicional["filtro"] + "'";
                            break;
                        case TipoCampoAdicional.ValorMonetario:
                        case TipoCampoAdicional.Numero:
                            // Numeric values stay unquoted, and an empty filter becomes null
                            // rather than an empty string.
                            valorcampoAdicional = string.IsNullOrEmpty((string)filtrocampoAdicional["filtro"]) ? null : (string)filtrocampoAdicional["filtro"];
                            break;
                        case TipoCampoAdicional.Marcador:
                            if (!string.IsNullOrEmpty((string)filtrocampoAdicional["filtro"]))
                            {
                                // The value passes through both TextoHelper calls and is
                                // uppercased before comparison. Anything other than "SIM" gives
                                // 'false', and an empty filter leaves the value empty.
                                if (TextoHelper.RetornaLetras(TextoHelper.RemoverAcentos((string)filtrocampoAdicional["filtro"])).ToUpper() == "SIM")
                                {
                                    valorcampoAdicional = "'true'";
                                }
                                else
                                {
                                    valorcampoAdicional = "'false'";
                                }
                            }
                            break;
                    }
                    string condicao = string.Empty;
                    switch ((CondicaoFiltroCampoAdicional)filtrocampoAdicional["condicao"])
                    {
                        case CondicaoFiltroCampoAdicional.Igual:
                            // With Igual and an empty filter, the test becomes "is null" and no
                            // value follows it.
                            condicao = (string.IsNullOrEmpty((string)filtrocampoAdicional["filtro"]) ? "is null" : " = ");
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
                            // The prefix, suffix and contains cases use case-insensitive ilike.
                            // They drop every quote from the value and add the % wildcards. For
                            // example, IniciaCom on Texto "abc" turns "'abc'" into "'abc%'".
                            valorcampoAdicional = "'" + valorcampoAdicional.Replace("'", "") + "%'";
                            break;
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            condicao = " ilike ";
                            valorcampoAdicional = "'%" + valorcampoAdicional.Replace("'", "") + "'";
                            break;
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            condicao = " ilike ";
                            valorcampoAdicional = "'%" + valorcampoAdicional.Replace("'", "") + "%'";
                            break;
                    }
                    // Non-empty values except Marcador ones are moved into the parameter list with
                    // their outer quotes removed. For example, "'abc%'" becomes the parameter
                    // abc%, and the text becomes {n}. Marcador's 'true' or 'false' literal stays
                    // inline in the SQL.
                    if (!string.IsNullOrEmpty(valorcampoAdicional) && (TipoCampoAdicional)filtrocampoAdicional["cac_tipocampo"] != TipoCampoAdicional.Marcador)
                    {
                        // The length check keeps a lone quote character from being treated as a
                        // quoted value.
                        bool valorEntreAspas = valorcampoAdicional.Length > 1 && valorcampoAdicional.StartsWith("'") && valorcampoAdicional.EndsWith("'");
                        parameters.Add(valorEntreAspas ? valorcampoAdicional.Substring(1, valorcampoAdicional.Length - 2) : valorcampoAdicional);
                        valorcampoAdicional = "{" + (parameters.Count - 1) + "}";
                    }
                    // The condition holds only when the subquery finds a ProdutoCampoAdicional row
                    // for the product and field that satisfies the comparison. Dates are compared
                    // through to_date with the DD-MM-YYYY format on both sides. Monetary and
                    // numeric values are compared after casting pca_valor to float. All other
                    // types are compared as raw text.
                    filtro += string.Format(@" and Produto.pro_id = (select 
                                                             (select ProdutoCampoAdicional.pro_id
                                                                from campoadicional 
                                                                left join ProdutoCampoAdicional on (ProdutoCampoAdicional.cac_id = campoadicional.cac_id)
                                                                where ProdutoCampoAdicional.pro_id = Produto.pro_id 
                                                                {0}
                                                              )
                                                            )",
                                                                           (((TipoCampoAdicional)filtrocampoAdicional["cac_tipocampo"]) == TipoCampoAdicional.Data ? string.Format(@" and campoadicional.cac_id = {0}  and to_date(ProdutoCampoAdicional.pca_valor, 'DD-MM-YYYY') {1} {2} ", (long)filtrocampoAdicional["cac_id"], condicao, string.IsNullOrEmpty(valorcampoAdicional) ? string.Empty : "to_date(" + valorcampoAdicional + ", 'DD-MM-YYYY')") : (((TipoCampoAdicional)filtrocampoAdicional["cac_tipocampo"]) == TipoCampoAdicional.ValorMonetario || ((TipoCampoAdicional)filtrocampoAdicional["cac_tipocampo"]) == TipoCampoAdicional.Numero) ? string.Format(@" and campoadicional.cac_id = {0}  and cast(ProdutoCampoAdicional.pca_valor as float) {1} {2} ", (long)filtrocampoAdicional["cac_id"], condicao, valorcampoAdicional) :
                                                                           string.Format(@" and campoadicional.cac_id = {0}  and ProdutoCampoAdicional.pca_valor {1} {2} {3} ",
                                                                                                                (long)filtrocampoAdicional["cac_id"],
                                                                                                                condicao,
                                                                                                                valorcampoAdicional,
                                                                                                                condicao == "is null" ? string.Empty : string.Empty))
                    );
                }
                // The additional-field conditions are gathered in filtro and appended only after
                // every entry has been processed.
                sql += filtro;
            }

            // The parameter list must stay in step with the placeholder indices written into sql,
            // since each {n} refers to the entry at position n.
            repositoryBase.ExecutarSql(sql, parameters);

            // The commit follows the single statement, so nothing is committed unless ExecutarSql
            // returns normally.
            repositoryBase.Commit();
            return true;
        }
    }
}
