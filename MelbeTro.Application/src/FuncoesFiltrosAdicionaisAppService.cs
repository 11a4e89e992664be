/*
 * Turns an encoded list of extra filters into SQL text that can be appended to an existing WHERE
 * clause. The input is Base64 text holding JSON whose "filtros" key lists the filter objects. Each
 * filter becomes one condition, prefixed with " AND ". Column names must pass a character
 * whitelist, and values have their quotes doubled before being placed in quoted literals.
 */
using Newtonsoft.Json;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MelbeTro.Application
{
    public class FuncoesFiltrosAdicionaisAppService : IFuncoesFiltrosAdicionaisAppService
    {
        /// <summary>
        /// Returns "" for an empty list. Otherwise the result always starts with " AND ", so the
        /// caller must already have a WHERE with at least one condition.
        /// </summary>
        public string MontarCondicaoFiltrosAdicionais(string filtros)
        {
            var jsonFiltros = Base64Helper.DecodeFrom64(filtros);
            var deserializedFiltros = JsonConvert.DeserializeObject<Dictionary<string, List<FiltrosAdicionais>>>(jsonFiltros);
            // Dictionary indexing throws KeyNotFoundException if the decoded JSON has no "filtros"
            // key.
            var listaFiltros = deserializedFiltros["filtros"];

            string where = "";
            // Example: two filters produce " AND a = 'x' AND b > '5'".
            foreach (var filtro in listaFiltros)
            {
                where += " AND " + MontarCondicaoFiltro(filtro);
            }
            return where;
        }

        public string MontarCondicaoFiltro(FiltrosAdicionais filtro)
        {
            string sqlfiltro = "";
            if (filtro != null)
            {
                // Validation runs before any SQL is built, so a bad column name throws
                // ArgumentException rather than returning text.
                var nomeCampo = ValidarCampo(filtro.campo);
                // For type "datetime" (any letter case) both sides are cast to date, so only the
                // day is compared, e.g. " cast(p.data as date)  =  cast('2020-01-31' as date)".
                var campo = filtro.tipo.ToLower() == "datetime" ? " cast(" + nomeCampo + " as date) " : nomeCampo;
                var valorfiltro = filtro.tipo.ToLower() == "datetime" ? " cast('" + EscaparTexto(filtro.filtro) + "' as date)" : "'" + EscaparTexto(filtro.filtro) + "'";
                switch (filtro.condicao)
                {
                    case CondicaoFiltroCampoAdicional.Igual:
                        sqlfiltro = campo + " = " + valorfiltro;
                        break;
                    case CondicaoFiltroCampoAdicional.MenorQue:
                        sqlfiltro = campo + " < " + valorfiltro;
                        break;
                    case CondicaoFiltroCampoAdicional.MaiorQue:
                        sqlfiltro = campo + " > " + valorfiltro;
                        break;
                    case CondicaoFiltroCampoAdicional.DiferenteDe:
                        sqlfiltro = campo + " <> " + valorfiltro;
                        break;
                    case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                        sqlfiltro = campo + " >= " + valorfiltro;
                        break;
                    case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                        sqlfiltro = campo + " <= " + valorfiltro;
                        break;
                    case CondicaoFiltroCampoAdicional.IniciaCom:
                        // The text operators use the raw column without the date cast and
                        // PostgreSQL's case-insensitive ilike. The value is lowercased and wrapped
                        // with %, e.g. campo "p.nome", filtro "O'Neil", IniciaCom gives "p.nome
                        // ilike 'o''neil%'".
                        sqlfiltro = nomeCampo + " ilike '" + EscaparTexto(filtro.filtro.ToLower()) + "%'";
                        break;
                    case CondicaoFiltroCampoAdicional.TerminaCom:
                        sqlfiltro = nomeCampo + " ilike '%" + EscaparTexto(filtro.filtro.ToLower()) + "'";
                        break;
                    case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                        sqlfiltro = nomeCampo.ToLower() + " ilike '%" + EscaparTexto(filtro.filtro.ToLower()) + "%'";
                        break;
                    // An unknown condition yields an empty string.
                    default:
                        break;
                }
            }
            return sqlfiltro;
        }

        /// <summary>
        /// Doubles every single quote, the SQL way of writing a quote inside a quoted literal:
        /// "D'Ávila" becomes "D''Ávila". Null stays null.
        /// </summary>
        private static string EscaparTexto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Accepts only letters, digits, underscore and dot, one or more of them. So
        /// "pessoa.pes_nome" passes, while null, "" or anything with spaces or quotes throws.
        /// </summary>
        private static string ValidarCampo(string campo)
        {
            if (campo == null || !Regex.IsMatch(campo, @"^[A-Za-z0-9_.]+$"))
                throw new ArgumentException("Campo de filtro inválido.", "filtro");
            return campo;
        }
    }
}
