/*
 * Turns a report's SQL template into runnable SQL by replacing each placeholder "_" plus the
 * filter name with the value chosen for that filter. Each filter type has its own replacement
 * form. Filters with no value have their template line removed. A WHERE clause built by another
 * app service for the screen's custom fields can be appended first. Two helpers double single
 * quotes and choose between a bare and a quoted literal, so every substituted value is built
 * through them.
 */
#region usings...
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Globalization;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
#endregion
namespace MelbeTro.Application
{
    public partial class RelatorioAppService : IRelatorioAppService
    {
        #region MontaFiltrosDinamico
        private string MontaFiltrosDinamico(string sql, dynamic filtros, dynamic filtrosCampoAdicional, int? codigoEnumCampoPersonalizado)
        {
            // The filters arrive as JSON array text. Wrapping the array under a "filtros" key lets
            // JavaScriptSerializer bind it to FiltrosPesquisaDataSource.
            string filtrosC = "{\"filtros\": " + filtros + "}";
            var json = new JavaScriptSerializer().Deserialize<FiltrosPesquisaDataSource>(filtrosC);

            //CampoAdicional
            string sqlCampoAdicionalWhere = string.Empty;
            string modelCampoAdicionalWhere = "";
            if (filtrosCampoAdicional != null)
            {
                //Codigo para deserializar campos Adicionais Personalizados.
                modelCampoAdicionalWhere = JsonConvert.DeserializeObject(filtrosCampoAdicional);

            }
            // The extra clause is added only when both extra-field data and a screen code are
            // present. Cliente, Fornecedor and Transportador get "\n and " prefixed here.
            // Vendedor, Funcionario and Produto use the text exactly as their service returns it.
            // Any other screen code appends an empty string.
            if (!String.IsNullOrEmpty(modelCampoAdicionalWhere) && codigoEnumCampoPersonalizado != null)
            {
                switch ((TelaCampoAdicional)codigoEnumCampoPersonalizado)
                {
                    case TelaCampoAdicional.Cliente:
                        ClienteAppService clienteAppService = new ClienteAppService();
                        sqlCampoAdicionalWhere = "\n and " + clienteAppService.retornaSQLCampoAdicionalCliente(modelCampoAdicionalWhere, false);
                        break;
                    case TelaCampoAdicional.Fornecedor:
                        FornecedorAppService fornecedorAppService = new FornecedorAppService(null);
                        sqlCampoAdicionalWhere = "\n and " + fornecedorAppService.retornaSQLCampoAdicionalFornecedor(modelCampoAdicionalWhere, false);
                        break;
                    case TelaCampoAdicional.Transportador:
                        TransportadorAppService TransportadorAppService = new TransportadorAppService(null);
                        sqlCampoAdicionalWhere = "\n and " + TransportadorAppService.retornaSQLCampoAdicionalTransportador(modelCampoAdicionalWhere, false);
                        break;
                    case TelaCampoAdicional.Vendedor:
                        VendedorAppService VendedorAppService = new VendedorAppService();
                        sqlCampoAdicionalWhere = VendedorAppService.retornaSQLCampoAdicionalVendedor(modelCampoAdicionalWhere, false);
                        break;
                    case TelaCampoAdicional.Funcionario:
                        FuncionarioAppService FuncionarioAppService = new FuncionarioAppService();
                        sqlCampoAdicionalWhere = FuncionarioAppService.retornaSQLCampoAdicionalFuncionario(modelCampoAdicionalWhere, false);
                        break;
                    case TelaCampoAdicional.Produto:
                        ProdutoAppService ProdutoAppService = new ProdutoAppService(null);
                        sqlCampoAdicionalWhere = ProdutoAppService.retornaSQLCampoAdicionalProduto(modelCampoAdicionalWhere, false);
                        break;
                }
                sql += sqlCampoAdicionalWhere;
            }

            // A placeholder can occur several times, so the loop repeats until it is gone. break
            // moves on to the next filter, and continue checks the SQL again.
            foreach (var item in json.filtros)
            {
                while (sql.Contains("_" + item.nome))
                {
                    dynamic valor = item.modelDataParametro;
                    dynamic model = item.model;
                    bool valorBool = false;
                    // For a select, the model is a set of key/value pairs. The value under the
                    // filter's own name, or else under "key", becomes the model.
                    if (item.tipo == "select")
                    {
                        //Verifico se foi preenchido o objeto
                        if (item.model != null)
                        {
                            foreach (var obj in (dynamic)item.model)
                            {
                                if (obj.Key == item.nome || obj.Key == "key")
                                {
                                    model = obj.Value;
                                    break;
                                }
                            }
                        }
                    }
                    // A bool filter whose value is false is treated as unset, so its line is
                    // dropped.
                    if (item.tipo == "bool")
                    {
                        if (model == valorBool)
                        {
                            model = null;
                        }
                    }

                    // An unset filter removes the text from the preceding newline through the end
                    // of the placeholder. If that span held "where", it becomes "\n where 1 = 1 "
                    // so later "and" lines stay valid. Example: "\n where a = _x\n and b = _y"
                    // with x unset becomes "\n where 1 = 1 \n and b = _y". The placeholder must
                    // sit after a newline, because LastIndexOf returning -1 makes Substring throw.
                    if (model == null)
                    {
                        int inicioLinha = sql.LastIndexOf("\n", sql.IndexOf("_" + item.nome));
                        string linhaFiltro = sql.Substring(inicioLinha, sql.IndexOf("_" + item.nome) - inicioLinha + (item.nome.Length + 1));
                        sql = sql.Replace(linhaFiltro, linhaFiltro.IndexOf("where") != -1 ? "\n where 1 = 1 " : "");
                        continue;
                    }

                    // Each element's "key" entry is formatted and joined with commas, and the
                    // trailing comma is cut off. Example: keys 3 and "A" give list "3,'A'," and
                    // then "in (3,'A')". Adding to a null string starts from empty. If no key is
                    // found, the list stays null and the line is removed as unset.
                    if (item.tipo == "multiSelect")
                    {
                        var stringMultiSelect = "";
                        string list = null;
                        foreach (var items in (dynamic)item.model)
                        {
                            foreach (var v in items)
                            {
                                if (v.Key == "key")
                                {
                                    list += FormataValorSql((object)v.Value) + ",";
                                }
                            }
                        }
                        if (list == null)
                        {
                            int inicioLinhaVazia = sql.LastIndexOf("\n", sql.IndexOf("_" + item.nome));
                            string linhaFiltroVazia = sql.Substring(inicioLinhaVazia, sql.IndexOf("_" + item.nome) - inicioLinhaVazia + (item.nome.Length + 1));
                            sql = sql.Replace(linhaFiltroVazia, linhaFiltroVazia.IndexOf("where") != -1 ? "\n where 1 = 1 " : "");
                            continue;
                        }
                        stringMultiSelect = stringMultiSelect + "in (" + list.Substring(0, list.Length - 1) + ")";
                        sql = sql.Replace("= _" + item.nome, stringMultiSelect);
                        break;
                    }
                    else if (item.tipo == "string")
                    {
                        // Only occurrences written as "= _name" are replaced. They become an ilike
                        // match with % on both sides: a case-insensitive search for the text
                        // anywhere in the column.
                        sql = sql.Replace("= _" + item.nome, " ilike '%" + EscapaAspas(Convert.ToString(model)) + "%'");
                        break;
                    }
                    else if (item.tipo == "codigoString")
                    {
                        // The placeholder is replaced wherever it appears, with or without "= ",
                        // by a quoted exact value.
                        sql = sql.Replace("_" + item.nome, " '" + EscapaAspas(Convert.ToString(model)) + "'");
                        continue;
                    }
                    else if (item.tipo == "date")
                    {
                        // Only the first ten characters of each date text are used, so shorter
                        // texts make Substring throw. With a second value the test becomes
                        // "between 'a' and 'b'"; otherwise a single quoted date is put in place of
                        // the placeholder.
                        if (valor != null)
                        {
                            sql = sql.Replace("= _" + item.nome, " between '" + EscapaAspas(Convert.ToString(model).Substring(0, 10)) + "' and '" + EscapaAspas(Convert.ToString(valor).Substring(0, 10)) + "'");
                            break;
                        }
                        sql = sql.Replace("_" + item.nome, " '" + EscapaAspas(Convert.ToString(model).Substring(0, 10)) + "'");
                        continue;
                    }
                    else if (item.tipo == "bool")
                    {
                        // A fixed value, when configured, wins over the user's choice. Otherwise
                        // the model's text is quoted, so true becomes 'True'.
                        if (item.valorFixo != null)
                        {
                            sql = sql.Replace("_" + item.nome, FormataValorSql(item.valorFixo));
                            continue;
                        }
                        sql = sql.Replace("_" + item.nome, "'" + EscapaAspas(Convert.ToString(model)) + "'");
                        continue;
                    }
                    else
                    {
                        // Any other type is formatted by FormataValorSql, and the loop repeats
                        // until no occurrence is left.
                        sql = sql.Replace("_" + item.nome, FormataValorSql((object)model));
                    }
                }
            }
            return sql;
        }

        /// <summary>
        /// Doubling single quotes keeps a value inside its SQL literal, for example d'agua becomes
        /// d''agua. Null passes through as null.
        /// </summary>
        private static string EscapaAspas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Null becomes an empty string, and booleans become True or False without quotes. Text
        /// that parses as a number with an optional sign and a decimal point is left bare, for
        /// example 12.5 or -3. Everything else is quoted and escaped, for example abc becomes
        /// 'abc'. The invariant culture keeps the decimal separator a dot.
        /// </summary>
        private static string FormataValorSql(object valor)
        {
            if (valor == null || valor is bool)
                return Convert.ToString(valor);
            string texto = Convert.ToString(valor, CultureInfo.InvariantCulture);
            decimal numero;
            if (decimal.TryParse(texto, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out numero))
                return texto;
            return "'" + EscapaAspas(texto) + "'";
        }
        #endregion
    }
}
