using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MelbeTro.Helpers
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Orders by the columns named in the text, comma separated: "+col" (or "col") ascending,
        /// "-col" descending; "a.b" follows a navigation. With no text the rows are ordered by the
        /// entity's id column (the first "..._id" property it declares), so that paging stays stable.
        /// </summary>
        public static IQueryable<T> OrdenarPor<T>(this IQueryable<T> consulta, string ordem)
        {
            if (string.IsNullOrWhiteSpace(ordem))
            {
                var id = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Concat(typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    .FirstOrDefault(p => p.Name.EndsWith("_id", StringComparison.OrdinalIgnoreCase) || p.Name == "Id");
                if (id == null)
                    return consulta;
                ordem = id.Name;
            }

            var primeiro = true;
            foreach (var item in ordem.Split(','))
            {
                var coluna = item.Trim();
                if (coluna.Length == 0)
                    continue;

                var descendente = coluna.StartsWith("-");
                coluna = coluna.TrimStart('+', '-').Trim();

                var parametro = Expression.Parameter(typeof(T), "x");
                Expression corpo = parametro;
                foreach (var nome in coluna.Split('.'))
                    corpo = Expression.PropertyOrField(corpo, nome);
                var seletor = Expression.Lambda(corpo, parametro);

                string metodo;
                if (primeiro)
                    metodo = descendente ? "OrderByDescending" : "OrderBy";
                else
                    metodo = descendente ? "ThenByDescending" : "ThenBy";

                consulta = (IQueryable<T>)consulta.Provider.CreateQuery(Expression.Call(typeof(Queryable), metodo,
                    new[] { typeof(T), corpo.Type }, consulta.Expression, Expression.Quote(seletor)));
                primeiro = false;
            }
            return consulta;
        }

        /// <summary>Ascending order by the named column (the string form of Queryable.OrderBy), the same rules as OrdenarPor.</summary>
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> consulta, string propriedade)
        {
            return OrdenarPor(consulta, propriedade);
        }
    }
}
