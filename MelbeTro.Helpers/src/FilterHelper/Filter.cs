/*
 * Builds a LINQ predicate from (property path, operation, value, connector) statements that
 * chained By calls collect. BuildExpression folds the statements left to right into one lambda.
 * For each statement, MontarCondicao resolves the member and builds a comparison or string call,
 * using ConverterValor to coerce the value to the member's type so both operands match. By only
 * records statements, so a bad property name or an unconvertible value throws later, inside
 * BuildExpression.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MelbeTro.Helpers.FilterHelper.Enums;

namespace MelbeTro.Helpers.FilterHelper
{
    /// <summary>
    /// A filter built statement by statement (property name, operation, value) and turned into an
    /// expression for a repository's Consultar. Statements are joined left to right, each to the
    /// next by the connector given with it (And unless said otherwise).
    /// </summary>
    public class Filter<T> where T : class
    {
        /// <summary>
        /// Item1 is the property path, Item2 the operation, Item3 the value, and Item4 the
        /// connector joining this statement to the one after it. The last statement's connector is
        /// never used.
        /// </summary>
        private readonly List<Tuple<string, Operation, object, FilterStatementConnector>> _declaracoes =
            new List<Tuple<string, Operation, object, FilterStatementConnector>>();

        /// <summary>
        /// Returns the same instance so calls chain, e.g. By("Nome", Operation.Contains,
        /// "ana").By("Ativo", Operation.NotEqual, false).
        /// </summary>
        public Filter<T> By(string propriedade, Operation operacao, object valor, FilterStatementConnector conector = FilterStatementConnector.And)
        {
            _declaracoes.Add(Tuple.Create(propriedade, operacao, valor, conector));
            return this;
        }

        public Expression<Func<T, bool>> BuildExpression()
        {
            var parametro = Expression.Parameter(typeof(T), "x");
            Expression corpo = null;
            // Holds the previous statement's connector, because a statement's own connector
            // decides how the next statement is joined.
            var conectorAnterior = FilterStatementConnector.And;

            foreach (var declaracao in _declaracoes)
            {
                var condicao = MontarCondicao(parametro, declaracao.Item1, declaracao.Item2, declaracao.Item3);
                // No grouping is applied: A joined by Or, then B joined by And, then C yields (A
                // || B) && C, built strictly left to right.
                if (corpo == null)
                    corpo = condicao;
                else if (conectorAnterior == FilterStatementConnector.Or)
                    corpo = Expression.OrElse(corpo, condicao);
                else
                    corpo = Expression.AndAlso(corpo, condicao);

                conectorAnterior = declaracao.Item4;
            }

            // An empty filter yields x => true, which matches every row.
            return Expression.Lambda<Func<T, bool>>(corpo ?? Expression.Constant(true), parametro);
        }

        private static Expression MontarCondicao(ParameterExpression parametro, string propriedade, Operation operacao, object valor)
        {
            Expression membro = parametro;
            // A dotted path such as "Cliente.Nome" walks nested members one step at a time, and
            // each name may be a property or a field.
            foreach (var nome in propriedade.Split('.'))
                membro = Expression.PropertyOrField(membro, nome);

            // The constant takes the member's type so Equal and the relational operators see
            // identical operand types, e.g. a value 5 against a long? member becomes a long?
            // constant. A null value needs a member type that accepts null.
            var constante = Expression.Constant(ConverterValor(valor, membro.Type), membro.Type);

            switch (operacao)
            {
                // These three cases look up methods declared on string, so they apply only when
                // the member is a string.
                case Operation.Contains:
                    return Expression.Call(membro, typeof(string).GetMethod("Contains", new[] { typeof(string) }), constante);
                case Operation.StartsWith:
                    return Expression.Call(membro, typeof(string).GetMethod("StartsWith", new[] { typeof(string) }), constante);
                case Operation.EndsWith:
                    return Expression.Call(membro, typeof(string).GetMethod("EndsWith", new[] { typeof(string) }), constante);
                case Operation.NotEqual:
                    return Expression.NotEqual(membro, constante);
                case Operation.GreaterThan:
                    return Expression.GreaterThan(membro, constante);
                case Operation.GreaterThanOrEqual:
                    return Expression.GreaterThanOrEqual(membro, constante);
                case Operation.LessThan:
                    return Expression.LessThan(membro, constante);
                case Operation.LessThanOrEqual:
                    return Expression.LessThanOrEqual(membro, constante);
                // Any operation not listed above, including plain equality, becomes Equal.
                default:
                    return Expression.Equal(membro, constante);
            }
        }

        private static object ConverterValor(object valor, Type tipo)
        {
            if (valor == null)
                return null;

            // Uses the underlying type of a nullable member, so 5 is converted to int for an int?
            // property. The typed constant above then restores the nullable wrapper.
            var tipoBase = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (tipoBase.IsInstanceOfType(valor))
                return valor;
            // Enum.ToObject takes integral values, so 2 becomes the enum value whose number is 2.
            if (tipoBase.IsEnum)
                return Enum.ToObject(tipoBase, valor);

            // Invariant culture keeps conversion independent of the machine locale, so "1.5"
            // always reads as one and a half.
            return Convert.ChangeType(valor, tipoBase, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
