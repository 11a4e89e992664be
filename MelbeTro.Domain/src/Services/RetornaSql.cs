/*
 * Turns a JSON description of custom-field filters into a SQL fragment, with one correlated
 * subquery per field, joined with "and". For each field, the element type decides how the filter
 * text becomes a literal, and the condition picks the comparison operator. Date and number types
 * then swap in their own where clause. The caller passes the value column and the entity id column
 * as "table.column" strings, and the returned text has no leading "and".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
using System;
using System.Globalization;
using System.Linq;

namespace MelbeTro.Domain.Services
{
    public static class RetornaSql
    {
        public static string RetornaSQLCampoPersonalizado(string filtroAdicional, string tabelaCampoPersonalizadoValor, string tabelaEntidadeId)
        {
            string campopersonalizado = string.Empty;

            // Expects a JSON object whose property values each describe one field with
            // cap_tipoelemento, filtro, condicao and cap_id; iterating gives the properties, and
            // First takes each property's value.
            dynamic dyncamposPersonalizados = JsonConvert.DeserializeObject(filtroAdicional);
            foreach (var campoPersonalizado in dyncamposPersonalizados)
            {
                dynamic dyncampoPersonalizado = campoPersonalizado.First;
                string filtropesquisa = string.Empty;
                switch ((string)dyncampoPersonalizado["cap_tipoelemento"])
                {
                    case "input":
                        // Single quotes are doubled, so O'Neil becomes 'O''Neil'. An empty filter
                        // gives an empty string here rather than null, but both format as nothing
                        // in the SQL.
                        filtropesquisa = string.IsNullOrEmpty((string)dyncampoPersonalizado["filtro"]) ? string.Empty : "'" + ((string)dyncampoPersonalizado["filtro"]).Replace("'", "''") + "'";
                        break;
                    case "inputNumber":
                    case "inputPreco":
                        double numero;
                        // Yields null when the text is empty, and the SQL literal null when it does
                        // not parse with a dot decimal separator, for example "12,5", so no row
                        // matches. A null filter formats as an empty string in the SQL.
                        filtropesquisa = string.IsNullOrEmpty((string)dyncampoPersonalizado["filtro"]) ? null : !double.TryParse((string)dyncampoPersonalizado["filtro"], NumberStyles.Float, CultureInfo.InvariantCulture, out numero) ? "null" : (string)dyncampoPersonalizado["filtro"];
                        break;
                    case "checkbox":
                        // The value is lowercased before quoting, so True becomes 'true'.
                        filtropesquisa = string.IsNullOrEmpty((string)dyncampoPersonalizado["filtro"]) ? null : "'" + ((string)dyncampoPersonalizado["filtro"]).ToLower().Replace("'", "''") + "'";
                        break;
                    default:
                        filtropesquisa = string.IsNullOrEmpty((string)dyncampoPersonalizado["filtro"]) ? null : "'" + ((string)dyncampoPersonalizado["filtro"]).Replace("'", "''") + "'";
                        break;
                }

                string parametroPesquisa = string.Empty;
                // A condition not listed here leaves the operator empty.
                switch ((CondicaoFiltroCampoAdicional)dyncampoPersonalizado["condicao"])
                {
                    case CondicaoFiltroCampoAdicional.Igual:
                        // Only Igual checks for an empty filter, turning it into "is null" with no
                        // right-hand side; the other operators are used whatever the filter holds.
                        if (string.IsNullOrEmpty((string)dyncampoPersonalizado["filtro"]))
                            parametroPesquisa = "is null";
                        else
                            parametroPesquisa = " = ";
                        break;
                    case CondicaoFiltroCampoAdicional.MaiorQue:
                        parametroPesquisa = " > ";
                        break;
                    case CondicaoFiltroCampoAdicional.MenorQue:
                        parametroPesquisa = " < ";
                        break;
                    case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                        parametroPesquisa = " >= ";
                        break;
                    case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                        parametroPesquisa = " <= ";
                        break;
                    case CondicaoFiltroCampoAdicional.DiferenteDe:
                        parametroPesquisa = " <> ";
                        break;
                    case CondicaoFiltroCampoAdicional.IniciaCom:
                        parametroPesquisa = " ilike ";
                        // The pattern is built from the already quoted literal with its quotes
                        // removed, so filter ab becomes 'ab%' and O'Neil becomes 'ONeil%'. ilike
                        // is PostgreSQL's case-insensitive LIKE.
                        filtropesquisa = "'" + (filtropesquisa ?? "").Replace("'", "") + "%'";
                        break;
                    case CondicaoFiltroCampoAdicional.TerminaCom:
                        parametroPesquisa = " ilike ";
                        filtropesquisa = "'%" + (filtropesquisa ?? "").Replace("'", "") + "'";
                        break;
                    case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                        parametroPesquisa = " ilike ";
                        filtropesquisa = "'%" + (filtropesquisa ?? "").Replace("'", "") + "%'";
                        break;
                }

                // The value column goes in at index 4, before the operator, giving for example
                // "and valores.valor = 'x'" for a text field.
                string whereCampoPersonalizado = string.Format(" and campospersonalizados.cap_id = {0}  and {4} {1} {2} {3} ", (long)dyncampoPersonalizado["cap_id"], parametroPesquisa,
                    filtropesquisa, parametroPesquisa == "is null" ? "" : "", tabelaCampoPersonalizadoValor);

                // Date fields replace the generic condition unless it tests for a missing value. Both sides are cast to date and
                // formatted as 'YYYY-MM-DD', so the comparison uses the date text and not the time
                // of day.
                if ((string)dyncampoPersonalizado["cap_tipoelemento"] == "dataPicker" && parametroPesquisa != "is null")
                    whereCampoPersonalizado = string.Format(" and campospersonalizados.cap_id = {0} and to_char(cast({3} as date), 'YYYY-MM-DD') {1} to_char(cast({2} as date), 'YYYY-MM-DD') ",
                    (long)dyncampoPersonalizado["cap_id"], parametroPesquisa, filtropesquisa, tabelaCampoPersonalizadoValor);

                // Numeric types cast the stored value to float, and this also runs for "is null",
                // giving for example "cast(valores.valor as float) is null".
                if ((string)dyncampoPersonalizado["cap_tipoelemento"] == "inputNumber" || (string)dyncampoPersonalizado["cap_tipoelemento"] == "inputPreco")
                    whereCampoPersonalizado = string.Format(" and campospersonalizados.cap_id = {0}  and cast({3} as float) {1} {2} ", (long)dyncampoPersonalizado["cap_id"], parametroPesquisa,
                    filtropesquisa, tabelaCampoPersonalizadoValor);

                // Each field adds a subquery that compares the entity id with the id taken from
                // the value table for that cap_id, and every field after the first is prefixed
                // with "and". Both arguments must contain a dot: the table names come from the
                // part before it, and the id column name comes from the part after the entity's
                // dot, so that column must also exist on the value table. With valores.valor and
                // cliente.cli_id, the fragment starts "cliente.cli_id = (select (select
                // valores.cli_id ...".
                campopersonalizado += string.Format(" {0} {3}.{4} = (select \r\n                                                             (select {2}.{4}\r\n                                                                from campospersonalizados \r\n                                                                left join {2} on ({2}.cap_id = campospersonalizados.cap_id)\r\n                                                                where {2}.{4}  = {3}.{4} \r\n                                                                {1}\r\n                                                              )\r\n                                                            )",
                    string.IsNullOrEmpty(campopersonalizado) ? "" : "and", whereCampoPersonalizado, tabelaCampoPersonalizadoValor.Split('.')[0], tabelaEntidadeId.Split('.')[0], tabelaEntidadeId.Split('.')[1]);
            }

            // The result is empty when the JSON object has no properties.
            return campopersonalizado;
        }
    }
}
