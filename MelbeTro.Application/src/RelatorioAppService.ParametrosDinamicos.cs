/*
 * Builds a dynamic filter clause appended to a report's SQL from the parameters of all its data
 * sources. Each data source's Parametros text is wrapped in a JSON object and deserialized into
 * ParametrosDataSource. Each visible parameter then adds one "and" condition, using a fixed value,
 * the company or local code, or an underscore-prefixed placeholder.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;

namespace MelbeTro.Application
{
    public partial class RelatorioAppService : IRelatorioAppService
    {
        private String MontaParametrosDinamico(Relatorio relatorio, String sql, int? codigoEmpresa, long? codigoLocal)
        {
            // "1=1" lets every later condition start with "and" no matter how many are added; with
            // none, the clause matches all rows.
            sql += "\n where 1=1 ";

            foreach (DataSourceRelatorios dataSourceRelatorio in relatorio.DataSources)
            {
                // Parametros holds the array text; wrapping it as {"parametros": ...} matches the
                // collection name expected on ParametrosDataSource.
                var dataSourceJson = "{\"parametros\": " + dataSourceRelatorio.Parametros + "}";

                var parametros = (new System.Web.Script.Serialization.JavaScriptSerializer()).Deserialize<ParametrosDataSource>(dataSourceJson);

                foreach (var parametro in parametros.parametros)
                {
                    if (!parametro.ocultarNaSQL)
                    {
                        if (parametro.interno)
                        {
                            if (parametro.valorFixo != null)
                            {
                                if (parametro.tipo == "string")
                                {
                                    // No operator is inserted for string and date, so valorFixo
                                    // must carry its own operator and value; for valorGenerico it
                                    // is the whole condition.
                                    sql += "\n and " + parametro.entidadeParametro + "." + parametro.nome + " " + parametro.valorFixo;
                                }
                                else if (parametro.tipo == "date")
                                {
                                    sql += "\n and cast(" + parametro.entidadeParametro + "." + parametro.nome + " as date) " + parametro.valorFixo;
                                }
                                else if (parametro.tipo == "valorGenerico")
                                {
                                    sql += "\n and " + parametro.valorFixo;
                                }
                                else
                                {
                                    sql += "\n and " + parametro.entidadeParametro + "." + parametro.nome + " = " + parametro.valorFixo;
                                }
                            }
                            else
                            {
                                if (parametro.tipo == "valorOuNulo")
                                {
                                    // Accepts rows whose column equals codigoLocal or is null.
                                    sql += "\n and (" + parametro.entidadeParametro + "." + parametro.nome + " = " + codigoLocal + " or " + parametro.entidadeParametro + "." + parametro.nome + " is null)";
                                }
                                else if (parametro.tipo != "date")
                                {
                                    // Only a parameter named emp_id takes codigoEmpresa; every
                                    // other name takes codigoLocal. Internal date parameters
                                    // without a fixed value add nothing.
                                    sql += "\n and " + parametro.entidadeParametro + "." + parametro.nome + " = " + (parametro.nome == "emp_id" ? codigoEmpresa : codigoLocal);
                                }

                            }
                        }

                        // A parameter that is both internal and marked utilizar adds no second
                        // condition here.
                        if (parametro.utilizar && !parametro.interno)
                        {
                            if (parametro.tipo == "date")
                            {
                                // For example, nome "dt_ini" yields "cast(x.dt_ini as date) =
                                // _dt_ini", leaving the placeholder in the returned text.
                                sql += "\n and cast(" + parametro.entidadeParametro + "." + parametro.nome + " as date) = _" + parametro.nome + "";
                            }
                            else
                            {
                                sql += "\n and " + parametro.entidadeParametro + "." + parametro.nome + " = _" + parametro.nome + "";
                            }
                        }
                    }
                }
            }

            return sql;
        }
    }
}
