/*
 * Turns a JSON list of extra-field filters into SQL text that is appended to a product query, or
 * hands the whole filter to RetornaSql.RetornaSQLCampoPersonalizado when gestorWeb is set. For
 * each entry the value is first formatted by field type, then an operator is chosen by condition,
 * and both go into a clause that a subquery ties to produto.pro_id. Clauses are chained with and,
 * so a product must match every filter. Each clause begins with " and", so the caller must place
 * the result after an existing condition.
 */
using MelbeTro.Agents;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using MelbeTro.Domain.Services;
using MelbeTro.Helpers;
using System;
using System.Data;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
    {
        public String retornaSQLCampoAdicionalProduto(String filtroAdicional, Boolean gestorWeb = false)
        {
            if (!gestorWeb)
            {
                var SQL = string.Empty;
                // The field data of each entry is read from its first child token. An empty list
                // returns an empty string.
                dynamic listaFiltroCampoAdicional = Newtonsoft.Json.JsonConvert.DeserializeObject(filtroAdicional);
                foreach (var campoAdicionalObjeto in listaFiltroCampoAdicional)
                {

                    var campoAdicional = campoAdicionalObjeto.First;
                    string filtroCampo = string.Empty;
                    switch ((TipoCampoAdicional)campoAdicional["cac_tipocampo"])
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.Data:
                        case TipoCampoAdicional.TABELAESTOQUE:
                            {
                                if (String.IsNullOrEmpty((string)campoAdicional["filtro"]))
                                {
                                    filtroCampo = string.Empty;
                                }
                                else
                                {
                                  
                                    // Single quotes in the text are doubled and the value is
                                    // wrapped in quotes, e.g. O'Neil becomes 'O''Neil'.
                                    filtroCampo = "'" + ((string)campoAdicional["filtro"]).Replace("'", "''") +"'";
                                }
                                break;
                            }
                        case TipoCampoAdicional.Numero:
                        case TipoCampoAdicional.ValorMonetario:
                            {
                                if (String.IsNullOrEmpty((string)campoAdicional["filtro"]))
                                {
                                    // Numeric fields use null here, not an empty string;
                                    // string.Format renders null as nothing.
                                    filtroCampo = null;
                                }
                                else
                                {
                                    filtroCampo = ((string)campoAdicional["filtro"]).Replace(",", string.Empty);
                                    // Commas are treated as thousands separators and every other
                                    // non-numeric character is dropped, e.g. "R$ 1,234.50" becomes
                                    // 1234.50.
                                    filtroCampo = new string(filtroCampo.Where(c => char.IsDigit(c) || c == '-' || c == '.').ToArray());
                                }
                                break;
                            }
                        case TipoCampoAdicional.Marcador:
                            {
                                if (!String.IsNullOrEmpty((string)campoAdicional["filtro"]))
                                {
                                    // Accents are removed and only letters kept before comparing,
                                    // so "Sim" or "SÍM" give 'true' and any other non-empty text
                                    // gives 'false'. An empty filter leaves filtroCampo empty.
                                    if (TextoHelper.RetornaLetras(TextoHelper.RemoverAcentos((string)campoAdicional["filtro"])).ToUpper() == "SIM")
                                    {
                                        filtroCampo = "'true'";
                                    }
                                    else
                                    {
                                        filtroCampo = "'false'";
                                    }
                                }
                                break;
                            }
                    }
                    string operadorLogico = string.Empty;
                    switch ((CondicaoFiltroCampoAdicional)campoAdicional["condicao"])
                    {
                        case CondicaoFiltroCampoAdicional.Igual:
                            {
                                // With Igual and no value the clause tests for null, and
                                // filtroCampo is empty, so the clause ends after "is null".
                                if (String.IsNullOrEmpty((string)campoAdicional["filtro"]))
                                {
                                    operadorLogico = "is null";
                                }
                                else
                                {
                                    operadorLogico = " = ";
                                }
                                break;
                            }
                        case CondicaoFiltroCampoAdicional.MaiorQue:
                            {
                                operadorLogico = " > ";
                                break;
                            }
                        case CondicaoFiltroCampoAdicional.MenorQue:
                            {
                                operadorLogico = " < ";
                                break;
                            }
                        case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                            {
                                operadorLogico = " >= ";
                                break;
                            }
                        case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                            {
                                operadorLogico = " <= ";
                                break;
                            }
                        case CondicaoFiltroCampoAdicional.DiferenteDe:
                            {
                                operadorLogico = " <> ";
                                break;
                            }
                        case CondicaoFiltroCampoAdicional.IniciaCom:
                            {
                                operadorLogico = " ilike ";
                                // The quotes added for text fields are stripped and put back
                                // around the pattern, so a text filter ab becomes 'ab%'. Quotes
                                // inside the user text are dropped as well.
                                filtroCampo = "'" + filtroCampo.Replace("'", "") + "%'";
                                break;
                            }
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            {
                                operadorLogico = " ilike ";
                                filtroCampo = "'%" + filtroCampo.Replace("'", "") + "'";
                                break;
                            }
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            {
                                operadorLogico = " ilike ";
                                filtroCampo = "'%" + filtroCampo.Replace("'", "") + "%'";
                                break;
                            }
                        // An unknown condition leaves the operator empty.
                        default:
                            {
                                break;
                            }
                    }
                    string sqlCampoAdicional= " and campoadicional.cac_id = {0}  and produtocampoadicional.pca_valor {1} {2} {3} ";
                    // This default clause compares the stored text value directly. The fourth slot
                    // always receives an empty string.
                    sqlCampoAdicional = string.Format(sqlCampoAdicional, (long)campoAdicional["cac_id"], operadorLogico, filtroCampo,  operadorLogico == "is null" ? "" : "");
                    if ((TipoCampoAdicional)campoAdicional["cac_tipocampo"] == TipoCampoAdicional.Data)
                    {

                        // Date fields replace the default clause: both sides are cast to date and
                        // formatted as YYYY-MM-DD, so the text comparison follows date order.
                        sqlCampoAdicional = " and campoadicional.cac_id = {0} and to_char(cast(produtocampoadicional.pca_valor as date), 'YYYY-MM-DD') {1} to_char(cast({2} as date), 'YYYY-MM-DD') ";
                        sqlCampoAdicional = String.Format(sqlCampoAdicional, (long)campoAdicional["cac_id"], operadorLogico, filtroCampo);
                    }
                    if ((TipoCampoAdicional)campoAdicional["cac_tipocampo"] == TipoCampoAdicional.Numero || (TipoCampoAdicional)campoAdicional["cac_tipocampo"] == TipoCampoAdicional.ValorMonetario)
                    {
                        // Number and money fields replace the default clause, comparing the stored
                        // value cast to float with the unquoted number.
                        sqlCampoAdicional = " and campoadicional.cac_id = {0}  and cast(produtocampoadicional.pca_valor as float) {1} {2} ";
                        sqlCampoAdicional = String.Format(sqlCampoAdicional, (long)campoAdicional["cac_id"], operadorLogico, filtroCampo);
                    }
                    // The subquery yields the product's own pro_id only when its extra-field row
                    // matches, and null otherwise, so the equality drops products with no match.
                    var condicaoProduto = string.Format(" and produto.pro_id = (select \r\n                                                             (select produtocampoadicional.pro_id\r\n                                                                from campoadicional \r\n                                                                left join produtocampoadicional on (produtocampoadicional.cac_id = campoadicional.cac_id)\r\n                                                                where produtocampoadicional.pro_id = produto.pro_id\r\n                                                                {0}\r\n                                                              )\r\n                                                            )", sqlCampoAdicional);
                    SQL += condicaoProduto;
                }
                return SQL;
            }
            else
            {
               // With gestorWeb the raw filter string is passed on together with the value column
               // and the product id column to compare against.
               return RetornaSql.RetornaSQLCampoPersonalizado(filtroAdicional,
                   "produtocampopersonalizado.pcp_valor", "produto.pro_id");
            }
    
        }
    }
}
