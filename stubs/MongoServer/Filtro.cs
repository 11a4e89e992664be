// Stand-in for a MongoDB server (none can be had here): evaluates the query filters the driver sends
// (field equality, comparison, $in/$nin, $exists, $regex, $and/$or/$nor/$not) against the kept documents.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using MongoDB.Bson;

namespace MongoServer
{
    internal static class Filtro
    {
        public static bool Atende(BsonDocument documento, BsonDocument filtro)
        {
            foreach (var elemento in filtro)
            {
                switch (elemento.Name)
                {
                    case "$and":
                        if (!elemento.Value.AsBsonArray.All(f => Atende(documento, f.AsBsonDocument))) return false;
                        break;
                    case "$or":
                        if (!elemento.Value.AsBsonArray.Any(f => Atende(documento, f.AsBsonDocument))) return false;
                        break;
                    case "$nor":
                        if (elemento.Value.AsBsonArray.Any(f => Atende(documento, f.AsBsonDocument))) return false;
                        break;
                    default:
                        if (!Condicao(Valor(documento, elemento.Name), elemento.Value)) return false;
                        break;
                }
            }
            return true;
        }

        /// <summary>The value at a dotted path, or null when a part is missing.</summary>
        public static BsonValue Valor(BsonDocument documento, string caminho)
        {
            BsonValue atual = documento;
            // A path part that meets an array is read only as a numeric index. The MongoDB server
            // also looks inside each array item, so {a:[{b:1}]} matches "a.b": 1 there but not
            // here.
            foreach (var parte in caminho.Split('.'))
            {
                if (atual is BsonDocument && ((BsonDocument)atual).Contains(parte))
                    atual = ((BsonDocument)atual)[parte];
                else if (atual is BsonArray && int.TryParse(parte, out int i) && i < ((BsonArray)atual).Count)
                    atual = ((BsonArray)atual)[i];
                else
                    return null;
            }
            return atual;
        }

        private static bool Condicao(BsonValue valor, BsonValue condicao)
        {
            var operadores = condicao as BsonDocument;
            if (operadores == null || operadores.ElementCount == 0 || !operadores.GetElement(0).Name.StartsWith("$"))
                return condicao is BsonRegularExpression ? Casa(valor, (BsonRegularExpression)condicao) : Igual(valor, condicao);
            foreach (var op in operadores)
            {
                bool ok;
                switch (op.Name)
                {
                    case "$eq": ok = Igual(valor, op.Value); break;
                    case "$ne": ok = !Igual(valor, op.Value); break;
                    case "$gt": ok = valor != null && Comparar(valor, op.Value) > 0; break;
                    case "$gte": ok = valor != null && Comparar(valor, op.Value) >= 0; break;
                    case "$lt": ok = valor != null && Comparar(valor, op.Value) < 0; break;
                    case "$lte": ok = valor != null && Comparar(valor, op.Value) <= 0; break;
                    case "$in": ok = op.Value.AsBsonArray.Any(v => v is BsonRegularExpression ? Casa(valor, (BsonRegularExpression)v) : Igual(valor, v)); break;
                    case "$nin": ok = !op.Value.AsBsonArray.Any(v => Igual(valor, v)); break;
                    case "$exists": ok = (valor != null) == op.Value.ToBoolean(); break;
                    case "$not": ok = !Condicao(valor, op.Value); break;
                    case "$regex":
                        ok = Casa(valor, op.Value is BsonRegularExpression ? (BsonRegularExpression)op.Value
                            : new BsonRegularExpression(op.Value.AsString, operadores.GetValue("$options", "").AsString));
                        break;
                    case "$options": ok = true; break;
                    default: throw new NotSupportedException("Operador de consulta não suportado: " + op.Name);
                }
                if (!ok)
                    return false;
            }
            return true;
        }

        /// <summary>Equality as the server sees it: null matches a missing field, and an array matches any of its items.</summary>
        private static bool Igual(BsonValue valor, BsonValue esperado)
        {
            if (esperado.IsBsonNull)
                return valor == null || valor.IsBsonNull;
            if (valor == null)
                return false;
            if (valor.IsBsonArray && !esperado.IsBsonArray)
                return valor.AsBsonArray.Any(v => Igual(v, esperado));
            if (valor.IsNumeric && esperado.IsNumeric)
                return valor.ToDecimal() == esperado.ToDecimal();
            return valor.Equals(esperado);
        }

        /// <summary>
        /// Arrays are compared as a whole here. The server compares a range operator with each
        /// array item, so {a:[1,5]} matches $gt 3 there.
        /// </summary>
        private static int Comparar(BsonValue a, BsonValue b)
        {
            if (a.IsNumeric && b.IsNumeric)
                return a.ToDecimal().CompareTo(b.ToDecimal());
            return a.CompareTo(b);
        }

        private static bool Casa(BsonValue valor, BsonRegularExpression expressao)
        {
            // Patterns run on the .NET regex engine rather than the server's PCRE, and an array of
            // strings never matches here.
            if (valor == null || !valor.IsString)
                return false;
            var opcoes = RegexOptions.None;
            if (expressao.Options.Contains("i")) opcoes |= RegexOptions.IgnoreCase;
            if (expressao.Options.Contains("m")) opcoes |= RegexOptions.Multiline;
            if (expressao.Options.Contains("s")) opcoes |= RegexOptions.Singleline;
            if (expressao.Options.Contains("x")) opcoes |= RegexOptions.IgnorePatternWhitespace;
            return Regex.IsMatch(valor.AsString, expressao.Pattern, opcoes);
        }
    }
}
