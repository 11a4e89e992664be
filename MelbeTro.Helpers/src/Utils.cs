/*
 * Small shared helpers: writing and reading whole text files, JSON deserialization with
 * Newtonsoft.Json, and finding the property that a lambda selects.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;

namespace MelbeTro.Helpers
{
    public static class Utils
    {
        /// <summary>Writes the text to the file, creating the folder when needed.</summary>
        public static void EscreverArquivo(string pasta, string nomeArquivo, string conteudo)
        {
            // Does nothing when the folder already exists, and the write then replaces any file of
            // that name.
            Directory.CreateDirectory(pasta);
            File.WriteAllText(Path.Combine(pasta, nomeArquivo), conteudo);
        }

        public static string LerArquivo(string pasta, string nomeArquivo)
        {
            // Throws when the folder or file is absent, with no fallback value.
            return File.ReadAllText(Path.Combine(pasta, nomeArquivo));
        }

        public static T JsonDeserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>The property that the expression selects (its name is used in messages).</summary>
        public static PropertyInfo ObterPropriedadeInfo<TOrigem, TPropriedade>(TOrigem origem, Expression<Func<TOrigem, TPropriedade>> seletor)
        {
            // When the property type differs from TPropriedade, e.g. x => x.Id typed as object,
            // the member access is wrapped in a Convert node, which is unwrapped here first.
            var corpo = seletor.Body is UnaryExpression conversao ? conversao.Operand : seletor.Body;
            // For x => x.A.B this returns B, the last member. A field or a method call gives null,
            // which leads to the exception below.
            var propriedade = (corpo as MemberExpression)?.Member as PropertyInfo;
            if (propriedade == null)
                throw new ArgumentException("A expressão '" + seletor + "' não indica uma propriedade.");
            return propriedade;
        }
    }
}
