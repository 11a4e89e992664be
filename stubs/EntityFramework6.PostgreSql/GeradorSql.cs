// Stand-in for an Entity Framework 6 provider for PostgreSQL (none is served): turns EF's query, insert, update
// and delete command trees into PostgreSQL text. Each relational node becomes one SELECT, merged into the SELECT
// below it while the SQL clause order allows, else wrapped as a subquery with uniquely named columns.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using Npgsql;

namespace EntityFramework6.PostgreSql
{
    internal class GeradorSql
    {
        /// <summary>Where a value of a row comes from: a column, or a record of named members.</summary>
        private abstract class Forma { }

        private sealed class Coluna : Forma
        {
            public string Alias;
            public string Nome;
        }

        private sealed class Registro : Forma
        {
            public readonly List<KeyValuePair<string, Forma>> Membros = new List<KeyValuePair<string, Forma>>();

            public Forma Membro(string nome)
            {
                foreach (var m in Membros)
                    if (m.Key == nome)
                        return m.Value;
                throw new InvalidOperationException("Membro não encontrado: " + nome);
            }
        }

        /// <summary>One SELECT being built.</summary>
        private sealed class Consulta
        {
            public string From;
            public bool Juncao;
            public Forma Linha;
            public readonly List<string> Where = new List<string>();
            public List<string> GroupBy;
            public string OrderBy, Offset, Limit;
            public bool Distinct;
            public List<KeyValuePair<string, string>> Select;
            public Forma Saida;

            public bool Simples
            {
                get { return Where.Count == 0 && GroupBy == null && OrderBy == null && Offset == null && Limit == null && !Distinct && Select == null; }
            }

            public bool Filtravel
            {
                get { return Select == null && Offset == null && Limit == null && !Distinct && GroupBy == null; }
            }
        }

        private static readonly PostgreSqlProviderManifest ManifestoPadrao = new PostgreSqlProviderManifest();

        private readonly DbProviderManifest manifesto;
        private readonly Dictionary<string, Forma> variaveis = new Dictionary<string, Forma>();
        private int aliases;
        private bool dml;

        public readonly List<NpgsqlParameter> Parametros = new List<NpgsqlParameter>();

        public GeradorSql(DbProviderManifest manifesto)
        {
            this.manifesto = manifesto;
        }

        public string Gerar(DbCommandTree arvore)
        {
            var consulta = arvore as DbQueryCommandTree;
            if (consulta != null)
            {
                var c = Relacao(consulta.Query);
                if (c.Select == null)
                    SelecionarTudo(c);
                return Texto(c);
            }
            dml = true;
            var insercao = arvore as DbInsertCommandTree;
            if (insercao != null)
            {
                var sql = new StringBuilder("INSERT INTO ").Append(Alvo(insercao.Target));
                if (insercao.SetClauses.Count == 0)
                    sql.Append(" DEFAULT VALUES");
                else
                {
                    var clausulas = insercao.SetClauses.Cast<DbSetClause>().ToList();
                    sql.Append(" (").Append(string.Join(", ", clausulas.Select(s => Nome(((DbPropertyExpression)s.Property).Property.Name))))
                       .Append(") VALUES (").Append(string.Join(", ", clausulas.Select(s => Expr(s.Value)))).Append(')');
                }
                return sql.Append(Retorno(insercao.Returning)).ToString();
            }
            var atualizacao = arvore as DbUpdateCommandTree;
            if (atualizacao != null)
            {
                var sql = new StringBuilder("UPDATE ").Append(Alvo(atualizacao.Target)).Append(" SET ");
                var clausulas = atualizacao.SetClauses.Cast<DbSetClause>().ToList();
                if (clausulas.Count == 0)
                {
                    // Nothing to write (only server values to read back): a no-op assignment still finds the row.
                    string chave = Nome(((DbScanExpression)atualizacao.Target.Expression).Target.ElementType.KeyMembers[0].Name);
                    sql.Append(chave).Append(" = ").Append(chave);
                }
                else
                    sql.Append(string.Join(", ", clausulas.Select(s => Nome(((DbPropertyExpression)s.Property).Property.Name) + " = " + Expr(s.Value))));
                sql.Append(" WHERE ").Append(Expr(atualizacao.Predicate));
                return sql.Append(Retorno(atualizacao.Returning)).ToString();
            }
            var exclusao = arvore as DbDeleteCommandTree;
            if (exclusao != null)
                return "DELETE FROM " + Alvo(exclusao.Target) + " WHERE " + Expr(exclusao.Predicate);
            throw new NotSupportedException("Comando não suportado: " + arvore.GetType().Name);
        }

        private string Alvo(DbExpressionBinding alvo)
        {
            var conjunto = ((DbScanExpression)alvo.Expression).Target;
            var registro = new Registro();
            foreach (var p in ((EntityType)conjunto.ElementType).Properties)
                registro.Membros.Add(new KeyValuePair<string, Forma>(p.Name, new Coluna { Nome = p.Name }));
            variaveis[alvo.VariableName] = registro;
            return Tabela(conjunto);
        }

        private string Retorno(DbExpression retorno)
        {
            if (retorno == null)
                return "";
            var novo = (DbNewInstanceExpression)retorno;
            return " RETURNING " + string.Join(", ", novo.Arguments.Select(Expr));
        }

        // ---------------------------------------------------------------- relations

        private Consulta Relacao(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    {
                        var conjunto = ((DbScanExpression)e).Target;
                        string alias = NovoAlias();
                        var registro = new Registro();
                        foreach (var p in ((EntityType)conjunto.ElementType).Properties)
                            registro.Membros.Add(new KeyValuePair<string, Forma>(p.Name, new Coluna { Alias = alias, Nome = p.Name }));
                        string fonte = !string.IsNullOrEmpty(conjunto.DefiningQuery) ? "(" + conjunto.DefiningQuery + ")" : Tabela(conjunto);
                        return new Consulta { From = fonte + " AS " + alias, Linha = registro };
                    }
                case DbExpressionKind.Filter:
                    {
                        var f = (DbFilterExpression)e;
                        var c = Ligar(f.Input, x => x.Filtravel);
                        c.Where.Add(Expr(f.Predicate));
                        return c;
                    }
                case DbExpressionKind.Project:
                    {
                        var p = (DbProjectExpression)e;
                        var c = Ligar(p.Input, x => x.Select == null && !x.Distinct && x.GroupBy == null);
                        c.Select = new List<KeyValuePair<string, string>>();
                        c.Saida = Projetar(p.Projection, "C1", c.Select, new HashSet<string>());
                        return c;
                    }
                case DbExpressionKind.Sort:
                    {
                        var s = (DbSortExpression)e;
                        var c = Ligar(s.Input, x => x.Filtravel);
                        c.OrderBy = Ordem(s.SortOrder);
                        return c;
                    }
                case DbExpressionKind.Skip:
                    {
                        var s = (DbSkipExpression)e;
                        var c = Ligar(s.Input, x => x.Filtravel);
                        c.OrderBy = Ordem(s.SortOrder);
                        c.Offset = Expr(s.Count);
                        return c;
                    }
                case DbExpressionKind.Limit:
                    {
                        var l = (DbLimitExpression)e;
                        var c = Relacao(l.Argument);
                        if (c.Limit != null)
                            c = Embrulhar(c);
                        c.Limit = Expr(l.Limit);
                        return c;
                    }
                case DbExpressionKind.Distinct:
                    {
                        var c = Relacao(((DbDistinctExpression)e).Argument);
                        if (c.Limit != null || c.Offset != null || c.Distinct)
                            c = Embrulhar(c);
                        if (c.Select == null)
                            SelecionarTudo(c);
                        c.OrderBy = null;
                        c.Distinct = true;
                        return c;
                    }
                case DbExpressionKind.GroupBy:
                    return Agrupar((DbGroupByExpression)e);
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                case DbExpressionKind.FullOuterJoin:
                    {
                        var j = (DbJoinExpression)e;
                        var esquerda = Lado(j.Left, false);
                        var direita = Lado(j.Right, true);
                        string tipo = e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN "
                            : e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " FULL OUTER JOIN ";
                        var registro = new Registro();
                        registro.Membros.Add(new KeyValuePair<string, Forma>(j.Left.VariableName, variaveis[j.Left.VariableName]));
                        registro.Membros.Add(new KeyValuePair<string, Forma>(j.Right.VariableName, variaveis[j.Right.VariableName]));
                        return new Consulta { From = esquerda + tipo + direita + " ON " + Expr(j.JoinCondition), Linha = registro, Juncao = true };
                    }
                case DbExpressionKind.CrossJoin:
                    {
                        var j = (DbCrossJoinExpression)e;
                        var registro = new Registro();
                        var partes = new List<string>();
                        foreach (var entrada in j.Inputs)
                        {
                            partes.Add(Lado(entrada, partes.Count > 0));
                            registro.Membros.Add(new KeyValuePair<string, Forma>(entrada.VariableName, variaveis[entrada.VariableName]));
                        }
                        return new Consulta { From = string.Join(" CROSS JOIN ", partes), Linha = registro, Juncao = true };
                    }
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    {
                        var a = (DbApplyExpression)e;
                        string esquerda = Lado(a.Input, false);
                        var c = Relacao(a.Apply.Expression);
                        if (c.Select == null)
                            SelecionarTudo(c);
                        string alias = NovoAlias();
                        variaveis[a.Apply.VariableName] = ComAlias(c.Saida, alias);
                        var registro = new Registro();
                        registro.Membros.Add(new KeyValuePair<string, Forma>(a.Input.VariableName, variaveis[a.Input.VariableName]));
                        registro.Membros.Add(new KeyValuePair<string, Forma>(a.Apply.VariableName, variaveis[a.Apply.VariableName]));
                        string from = e.ExpressionKind == DbExpressionKind.CrossApply
                            ? esquerda + " CROSS JOIN LATERAL (" + Texto(c) + ") AS " + alias
                            : esquerda + " LEFT JOIN LATERAL (" + Texto(c) + ") AS " + alias + " ON TRUE";
                        return new Consulta { From = from, Linha = registro, Juncao = true };
                    }
                case DbExpressionKind.UnionAll:
                case DbExpressionKind.Intersect:
                case DbExpressionKind.Except:
                    {
                        var b = (DbBinaryExpression)e;
                        var esquerda = Relacao(b.Left);
                        if (esquerda.Select == null)
                            SelecionarTudo(esquerda);
                        string textoEsquerda = Texto(esquerda);
                        var direita = Relacao(b.Right);
                        if (direita.Select == null)
                            SelecionarTudo(direita);
                        string operador = e.ExpressionKind == DbExpressionKind.UnionAll ? " UNION ALL " : e.ExpressionKind == DbExpressionKind.Intersect ? " INTERSECT " : " EXCEPT ";
                        string alias = NovoAlias();
                        return new Consulta { From = "((" + textoEsquerda + ")" + operador + "(" + Texto(direita) + ")) AS " + alias, Linha = ComAlias(esquerda.Saida, alias) };
                    }
                case DbExpressionKind.NewInstance:
                    {
                        var n = (DbNewInstanceExpression)e;
                        var partes = new List<string>();
                        Forma forma = null;
                        foreach (var argumento in n.Arguments)
                        {
                            var select = new List<KeyValuePair<string, string>>();
                            forma = Projetar(argumento, "C1", select, new HashSet<string>());
                            partes.Add("SELECT " + ListaSelect(select));
                        }
                        if (partes.Count == 0)
                        {
                            forma = new Coluna { Nome = "C1" };
                            partes.Add("SELECT NULL AS \"C1\" WHERE FALSE");
                        }
                        string alias = NovoAlias();
                        return new Consulta { From = "(" + string.Join(" UNION ALL ", partes) + ") AS " + alias, Linha = ComAlias(forma, alias) };
                    }
                default:
                    throw new NotSupportedException("Expressão não suportada como relação: " + e.ExpressionKind);
            }
        }

        /// <summary>The relation under a binding, extended in place when <paramref name="podeEstender"/> allows, else wrapped.</summary>
        private Consulta Ligar(DbExpressionBinding ligacao, Func<Consulta, bool> podeEstender)
        {
            var c = Relacao(ligacao.Expression);
            if (!podeEstender(c))
                c = Embrulhar(c);
            variaveis[ligacao.VariableName] = c.Linha;
            return c;
        }

        /// <summary>One side of a join as a FROM item; binds its variable.</summary>
        private string Lado(DbExpressionBinding ligacao, bool direita)
        {
            var c = Relacao(ligacao.Expression);
            if (!c.Simples)
                c = Embrulhar(c);
            variaveis[ligacao.VariableName] = c.Linha;
            return c.Juncao && direita ? "(" + c.From + ")" : c.From;
        }

        private Consulta Agrupar(DbGroupByExpression g)
        {
            var c = Relacao(g.Input.Expression);
            if (!c.Filtravel)
                c = Embrulhar(c);
            variaveis[g.Input.VariableName] = c.Linha;
            variaveis[g.Input.GroupVariableName] = c.Linha;
            c.OrderBy = null;
            var linha = (RowType)((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType;
            c.Select = new List<KeyValuePair<string, string>>();
            c.GroupBy = new List<string>();
            var nomes = new HashSet<string>();
            var registro = new Registro();
            int i = 0;
            foreach (var chave in g.Keys)
            {
                string sql = Expr(chave);
                c.GroupBy.Add(sql);
                AdicionarColuna(registro, linha.Properties[i++].Name, sql, c.Select, nomes);
            }
            foreach (var agregado in g.Aggregates)
                AdicionarColuna(registro, linha.Properties[i++].Name, Agregado(agregado), c.Select, nomes);
            c.Saida = registro;
            return c;
        }

        private void AdicionarColuna(Registro registro, string membro, string sql, List<KeyValuePair<string, string>> select, HashSet<string> nomes)
        {
            string nome = Unico(membro, nomes);
            select.Add(new KeyValuePair<string, string>(sql, nome));
            registro.Membros.Add(new KeyValuePair<string, Forma>(membro, new Coluna { Nome = nome }));
        }

        private string Agregado(DbAggregate agregado)
        {
            var funcao = agregado as DbFunctionAggregate;
            if (funcao == null)
                throw new NotSupportedException("Agregado não suportado: " + agregado.GetType().Name);
            string argumento = (funcao.Distinct ? "DISTINCT " : "") + Expr(funcao.Arguments[0]);
            switch (funcao.Function.Name)
            {
                case "Count": return "CAST(count(" + argumento + ") AS int4)";
                case "BigCount": return "count(" + argumento + ")";
                case "Sum": return "CAST(sum(" + argumento + ") AS " + NomeTipo(agregado.ResultType, false) + ")";
                case "Avg": return "CAST(avg(" + argumento + ") AS " + NomeTipo(agregado.ResultType, false) + ")";
                case "Max": return "max(" + argumento + ")";
                case "Min": return "min(" + argumento + ")";
                case "StDev": return "stddev_samp(" + argumento + ")";
                case "StDevP": return "stddev_pop(" + argumento + ")";
                case "Var": return "var_samp(" + argumento + ")";
                case "VarP": return "var_pop(" + argumento + ")";
                default: throw new NotSupportedException("Agregado não suportado: " + funcao.Function.Name);
            }
        }

        /// <summary>Adds the select columns for a projected value and returns where each member ends up.</summary>
        private Forma Projetar(DbExpression e, string nome, List<KeyValuePair<string, string>> select, HashSet<string> nomes)
        {
            var novo = e as DbNewInstanceExpression;
            if (novo != null && novo.ResultType.EdmType is RowType)
            {
                var linha = (RowType)novo.ResultType.EdmType;
                var registro = new Registro();
                for (int i = 0; i < novo.Arguments.Count; i++)
                    registro.Membros.Add(new KeyValuePair<string, Forma>(linha.Properties[i].Name, Projetar(novo.Arguments[i], linha.Properties[i].Name, select, nomes)));
                return registro;
            }
            var forma = FormaDe(e);
            if (forma is Registro)
                return Achatar(forma, select, nomes);
            string sql = Expr(e);
            string coluna = Unico(nome, nomes);
            select.Add(new KeyValuePair<string, string>(sql, coluna));
            return new Coluna { Nome = coluna };
        }

        private void SelecionarTudo(Consulta c)
        {
            c.Select = new List<KeyValuePair<string, string>>();
            c.Saida = Achatar(c.Linha, c.Select, new HashSet<string>());
        }

        private Forma Achatar(Forma forma, List<KeyValuePair<string, string>> select, HashSet<string> nomes)
        {
            var coluna = forma as Coluna;
            if (coluna != null)
            {
                string nome = Unico(coluna.Nome, nomes);
                select.Add(new KeyValuePair<string, string>(Col(coluna), nome));
                return new Coluna { Nome = nome };
            }
            var registro = new Registro();
            foreach (var m in ((Registro)forma).Membros)
                registro.Membros.Add(new KeyValuePair<string, Forma>(m.Key, Achatar(m.Value, select, nomes)));
            return registro;
        }

        private Consulta Embrulhar(Consulta c)
        {
            if (c.Select == null)
                SelecionarTudo(c);
            string alias = NovoAlias();
            return new Consulta { From = "(" + Texto(c) + ") AS " + alias, Linha = ComAlias(c.Saida, alias) };
        }

        private static Forma ComAlias(Forma forma, string alias)
        {
            var coluna = forma as Coluna;
            if (coluna != null)
                return new Coluna { Alias = alias, Nome = coluna.Nome };
            var registro = new Registro();
            foreach (var m in ((Registro)forma).Membros)
                registro.Membros.Add(new KeyValuePair<string, Forma>(m.Key, ComAlias(m.Value, alias)));
            return registro;
        }

        private static string Texto(Consulta c)
        {
            var sql = new StringBuilder("SELECT ");
            if (c.Distinct)
                sql.Append("DISTINCT ");
            sql.Append(ListaSelect(c.Select));
            if (c.From != null)
                sql.Append(" FROM ").Append(c.From);
            if (c.Where.Count > 0)
                sql.Append(" WHERE ").Append(string.Join(" AND ", c.Where));
            if (c.GroupBy != null && c.GroupBy.Count > 0)
                sql.Append(" GROUP BY ").Append(string.Join(", ", c.GroupBy));
            if (c.OrderBy != null)
                sql.Append(" ORDER BY ").Append(c.OrderBy);
            if (c.Limit != null)
                sql.Append(" LIMIT ").Append(c.Limit);
            if (c.Offset != null)
                sql.Append(" OFFSET ").Append(c.Offset);
            return sql.ToString();
        }

        private static string ListaSelect(List<KeyValuePair<string, string>> select)
        {
            return select.Count == 0 ? "1 AS \"C1\"" : string.Join(", ", select.Select(s => s.Key + " AS " + Nome(s.Value)));
        }

        private string Ordem(IList<DbSortClause> chaves)
        {
            // NULLs sort first ascending and last descending, as in .NET.
            return string.Join(", ", chaves.Select(k => Expr(k.Expression) + (k.Ascending ? " ASC NULLS FIRST" : " DESC NULLS LAST")));
        }

        private string NovoAlias()
        {
            return "t" + (aliases++);
        }

        private static string Unico(string nome, HashSet<string> nomes)
        {
            if (nome.Length > 55)
                nome = nome.Substring(0, 55);
            string candidato = nome;
            for (int i = 1; !nomes.Add(candidato); i++)
                candidato = nome + "_" + i;
            return candidato;
        }

        // ---------------------------------------------------------------- scalar expressions

        private Forma FormaDe(DbExpression e)
        {
            var variavel = e as DbVariableReferenceExpression;
            if (variavel != null)
            {
                Forma forma;
                if (!variaveis.TryGetValue(variavel.VariableName, out forma))
                    throw new InvalidOperationException("Variável desconhecida: " + variavel.VariableName);
                return forma;
            }
            var propriedade = e as DbPropertyExpression;
            if (propriedade != null && propriedade.Instance != null)
            {
                var registro = FormaDe(propriedade.Instance) as Registro;
                return registro == null ? null : registro.Membro(propriedade.Property.Name);
            }
            return null;
        }

        private static string Col(Coluna c)
        {
            return c.Alias == null ? Nome(c.Nome) : c.Alias + "." + Nome(c.Nome);
        }

        private string Expr(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return Constante(((DbConstantExpression)e).Value, e.ResultType);
                case DbExpressionKind.Null:
                    return "CAST(NULL AS " + NomeTipo(e.ResultType, false) + ")";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.VariableReference:
                case DbExpressionKind.Property:
                    {
                        var forma = FormaDe(e);
                        var coluna = forma as Coluna;
                        if (coluna != null)
                            return Col(coluna);
                        var propriedade = e as DbPropertyExpression;
                        var novo = propriedade != null ? propriedade.Instance as DbNewInstanceExpression : null;
                        if (novo != null)
                        {
                            var membros = ((RowType)novo.ResultType.EdmType).Properties;
                            for (int i = 0; i < membros.Count; i++)
                                if (membros[i].Name == propriedade.Property.Name)
                                    return Expr(novo.Arguments[i]);
                        }
                        throw new NotSupportedException("Referência não suportada como valor: " + e);
                    }
                case DbExpressionKind.Equals: return Binario(e, " = ");
                case DbExpressionKind.NotEquals: return Binario(e, " <> ");
                case DbExpressionKind.LessThan: return Binario(e, " < ");
                case DbExpressionKind.LessThanOrEquals: return Binario(e, " <= ");
                case DbExpressionKind.GreaterThan: return Binario(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binario(e, " >= ");
                case DbExpressionKind.And: return Binario(e, " AND ");
                case DbExpressionKind.Or: return Binario(e, " OR ");
                case DbExpressionKind.Plus: return Aritmetico(e, " + ");
                case DbExpressionKind.Minus: return Aritmetico(e, " - ");
                case DbExpressionKind.Multiply: return Aritmetico(e, " * ");
                case DbExpressionKind.Divide: return Aritmetico(e, " / ");
                case DbExpressionKind.Modulo: return Aritmetico(e, " % ");
                case DbExpressionKind.UnaryMinus: return "(-" + Expr(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.Not: return "(NOT " + Expr(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    {
                        var argumento = ((DbIsNullExpression)e).Argument;
                        var registro = FormaDe(argumento) as Registro;
                        if (registro != null)
                        {
                            var colunas = new List<KeyValuePair<string, string>>();
                            Achatar(registro, colunas, new HashSet<string>());
                            return "(" + string.Join(" AND ", colunas.Select(c => c.Key + " IS NULL")) + ")";
                        }
                        return "(" + Expr(argumento) + " IS NULL)";
                    }
                case DbExpressionKind.Like:
                    {
                        var like = (DbLikeExpression)e;
                        string escape = like.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + Expr(like.Escape);
                        return "(" + Expr(like.Argument) + " LIKE " + Expr(like.Pattern) + escape + ")";
                    }
                case DbExpressionKind.Case:
                    {
                        var caso = (DbCaseExpression)e;
                        var sql = new StringBuilder("CASE");
                        for (int i = 0; i < caso.When.Count; i++)
                            sql.Append(" WHEN ").Append(Expr(caso.When[i])).Append(" THEN ").Append(Expr(caso.Then[i]));
                        sql.Append(" ELSE ").Append(Expr(caso.Else)).Append(" END");
                        return sql.ToString();
                    }
                case DbExpressionKind.Cast:
                    return "CAST(" + Expr(((DbCastExpression)e).Argument) + " AS " + NomeTipo(e.ResultType, false) + ")";
                case DbExpressionKind.Function:
                    return Funcao((DbFunctionExpression)e);
                case DbExpressionKind.IsEmpty:
                    return "NOT EXISTS (" + Subconsulta(((DbIsEmptyExpression)e).Argument, true) + ")";
                case DbExpressionKind.Element:
                    return "(" + Subconsulta(((DbElementExpression)e).Argument, false) + ")";
                case DbExpressionKind.In:
                    {
                        var em = (DbInExpression)e;
                        if (em.List.Count == 0)
                            return "FALSE";
                        return "(" + Expr(em.Item) + " IN (" + string.Join(", ", em.List.Select(Expr)) + "))";
                    }
                case DbExpressionKind.Any:
                case DbExpressionKind.All:
                    {
                        var q = (DbQuantifierExpression)e;
                        var c = Ligar(q.Input, x => x.Filtravel);
                        string predicado = Expr(q.Predicate);
                        c.Where.Add(e.ExpressionKind == DbExpressionKind.Any ? predicado : "NOT (" + predicado + ")");
                        c.Select = new List<KeyValuePair<string, string>>();
                        string sql = "EXISTS (" + Texto(c) + ")";
                        return e.ExpressionKind == DbExpressionKind.Any ? sql : "(NOT " + sql + ")";
                    }
                default:
                    throw new NotSupportedException("Expressão não suportada: " + e.ExpressionKind);
            }
        }

        private string Subconsulta(DbExpression e, bool semColunas)
        {
            var c = Relacao(e);
            if (c.Select == null)
            {
                if (semColunas)
                    c.Select = new List<KeyValuePair<string, string>>();
                else
                    SelecionarTudo(c);
            }
            return Texto(c);
        }

        private string Binario(DbExpression e, string operador)
        {
            var b = (DbBinaryExpression)e;
            return "(" + Expr(b.Left) + operador + Expr(b.Right) + ")";
        }

        private string Aritmetico(DbExpression e, string operador)
        {
            var a = (DbArithmeticExpression)e;
            return "(" + Expr(a.Arguments[0]) + operador + Expr(a.Arguments[1]) + ")";
        }

        private string Constante(object valor, TypeUsage tipo)
        {
            if (dml)
            {
                string nome = "gp" + Parametros.Count;
                Parametros.Add(PostgreSqlProviderServices.CriarParametro(nome, tipo, valor is byte ? (object)(short)(byte)valor : valor));
                return "@" + nome;
            }
            var cultura = CultureInfo.InvariantCulture;
            if (valor is bool) return (bool)valor ? "TRUE" : "FALSE";
            if (valor is string) return "'" + ((string)valor).Replace("'", "''") + "'";
            if (valor is int || valor is long || valor is short || valor is byte || valor is sbyte)
                return "CAST(" + Convert.ToString(valor, cultura) + " AS " + NomeTipo(tipo, false) + ")";
            if (valor is decimal) return "CAST(" + ((decimal)valor).ToString(cultura) + " AS numeric)";
            if (valor is double) return "CAST(" + ((double)valor).ToString("R", cultura) + " AS float8)";
            if (valor is float) return "CAST(" + ((float)valor).ToString("R", cultura) + " AS float4)";
            if (valor is DateTime) return "TIMESTAMP '" + ((DateTime)valor).ToString("yyyy-MM-dd HH:mm:ss.ffffff", cultura) + "'";
            if (valor is DateTimeOffset) return "TIMESTAMPTZ '" + ((DateTimeOffset)valor).ToString("yyyy-MM-dd HH:mm:ss.ffffffzzz", cultura) + "'";
            if (valor is TimeSpan) return "TIME '" + ((TimeSpan)valor).ToString("c", cultura) + "'";
            if (valor is Guid) return "CAST('" + valor + "' AS uuid)";
            if (valor is byte[]) return "decode('" + BitConverter.ToString((byte[])valor).Replace("-", "") + "', 'hex')";
            throw new NotSupportedException("Constante não suportada: " + valor.GetType().Name);
        }

        private string Funcao(DbFunctionExpression f)
        {
            var a = f.Arguments.Select(x => x.ResultType.EdmType is CollectionType ? null : Expr(x)).ToList();
            if (f.Function.NamespaceName != "Edm")
            {
                string nome = f.Function.StoreFunctionNameAttribute ?? f.Function.Name;
                return f.Function.NiladicFunctionAttribute ? nome : nome + "(" + string.Join(", ", a) + ")";
            }
            string tipo = NomeTipo(f.ResultType, false);
            switch (f.Function.Name)
            {
                case "Count":
                case "BigCount":
                case "Sum":
                case "Max":
                case "Min":
                case "Avg":
                    {
                        // An aggregate over a collection: computed by a subquery over it.
                        var c = Relacao(f.Arguments[0]);
                        if (c.Select == null)
                            SelecionarTudo(c);
                        string alias = NovoAlias();
                        string coluna = alias + "." + Nome(c.Select[0].Value);
                        string agregado = f.Function.Name == "BigCount" ? "count(" + coluna + ")" : f.Function.Name.ToLowerInvariant() + "(" + coluna + ")";
                        return "(SELECT CAST(" + agregado + " AS " + tipo + ") FROM (" + Texto(c) + ") AS " + alias + ")";
                    }
                case "ToLower": return "lower(" + a[0] + ")";
                case "ToUpper": return "upper(" + a[0] + ")";
                case "Trim": return "btrim(" + a[0] + ")";
                case "LTrim": return "ltrim(" + a[0] + ")";
                case "RTrim": return "rtrim(" + a[0] + ")";
                case "Length": return "CAST(char_length(" + a[0] + ") AS int4)";
                case "Substring": return "substr(" + a[0] + ", " + a[1] + ", " + a[2] + ")";
                case "Left": return "left(" + a[0] + ", " + a[1] + ")";
                case "Right": return "right(" + a[0] + ", " + a[1] + ")";
                case "Reverse": return "reverse(" + a[0] + ")";
                case "Concat": return "(" + a[0] + " || " + a[1] + ")";
                case "Replace": return "replace(" + a[0] + ", " + a[1] + ", " + a[2] + ")";
                case "IndexOf": return "CAST(strpos(" + a[1] + ", " + a[0] + ") AS int4)";
                case "Contains": return "(strpos(" + a[0] + ", " + a[1] + ") > 0)";
                case "StartsWith": return "(left(" + a[0] + ", char_length(" + a[1] + ")) = " + a[1] + ")";
                case "EndsWith": return "(right(" + a[0] + ", char_length(" + a[1] + ")) = " + a[1] + ")";
                case "Year": return Parte("year", a[0]);
                case "Month": return Parte("month", a[0]);
                case "Day": return Parte("day", a[0]);
                case "Hour": return Parte("hour", a[0]);
                case "Minute": return Parte("minute", a[0]);
                case "Second": return "CAST(floor(date_part('second', " + a[0] + ")) AS int4)";
                case "Millisecond": return "(CAST(floor(date_part('milliseconds', " + a[0] + ")) AS int4) % 1000)";
                case "DayOfYear": return Parte("doy", a[0]);
                case "CurrentDateTime": return "LOCALTIMESTAMP";
                case "CurrentUtcDateTime": return "(now() AT TIME ZONE 'UTC')";
                case "CurrentDateTimeOffset": return "now()";
                case "TruncateTime": return "date_trunc('day', " + a[0] + ")";
                case "CreateDateTime": return "make_timestamp(" + string.Join(", ", a) + ")";
                case "AddYears": return Somar(a, "1 year");
                case "AddMonths": return Somar(a, "1 month");
                case "AddDays": return Somar(a, "1 day");
                case "AddHours": return Somar(a, "1 hour");
                case "AddMinutes": return Somar(a, "1 minute");
                case "AddSeconds": return Somar(a, "1 second");
                case "AddMilliseconds": return Somar(a, "1 millisecond");
                case "AddMicroseconds": return Somar(a, "1 microsecond");
                case "DiffDays": return "(CAST(" + a[1] + " AS date) - CAST(" + a[0] + " AS date))";
                case "DiffYears": return "CAST(date_part('year', " + a[1] + ") - date_part('year', " + a[0] + ") AS int4)";
                case "DiffMonths": return "CAST((date_part('year', " + a[1] + ") - date_part('year', " + a[0] + ")) * 12 + date_part('month', " + a[1] + ") - date_part('month', " + a[0] + ") AS int4)";
                case "DiffHours": return Diferenca(a, "hour", 3600);
                case "DiffMinutes": return Diferenca(a, "minute", 60);
                case "DiffSeconds": return Diferenca(a, "second", 1);
                case "Abs": return "abs(" + a[0] + ")";
                case "Ceiling": return "ceiling(" + a[0] + ")";
                case "Floor": return "floor(" + a[0] + ")";
                case "Power": return "power(" + a[0] + ", " + a[1] + ")";
                case "Round":
                case "Truncate":
                    {
                        string nome = f.Function.Name == "Round" ? "round" : "trunc";
                        return a.Count == 1 ? nome + "(" + a[0] + ")" : "CAST(" + nome + "(CAST(" + a[0] + " AS numeric), " + a[1] + ") AS " + tipo + ")";
                    }
                case "NewGuid": return "gen_random_uuid()";
                case "BitwiseAnd": return "(" + a[0] + " & " + a[1] + ")";
                case "BitwiseOr": return "(" + a[0] + " | " + a[1] + ")";
                case "BitwiseXor": return "(" + a[0] + " # " + a[1] + ")";
                case "BitwiseNot": return "(~" + a[0] + ")";
                default: throw new NotSupportedException("Função não suportada: " + f.Function.Name);
            }
        }

        private static string Parte(string parte, string valor)
        {
            return "CAST(date_part('" + parte + "', " + valor + ") AS int4)";
        }

        private static string Somar(List<string> a, string unidade)
        {
            return "(" + a[0] + " + " + a[1] + " * INTERVAL '" + unidade + "')";
        }

        private static string Diferenca(List<string> a, string unidade, int segundos)
        {
            return "CAST(date_part('epoch', date_trunc('" + unidade + "', " + a[1] + ") - date_trunc('" + unidade + "', " + a[0] + ")) / " + segundos + " AS int4)";
        }

        // ---------------------------------------------------------------- names and types

        public static string Nome(string nome)
        {
            return "\"" + nome.Replace("\"", "\"\"") + "\"";
        }

        public static string Esquema(EntitySetBase conjunto)
        {
            return string.IsNullOrEmpty(conjunto.Schema) ? "public" : conjunto.Schema;
        }

        public static string Tabela(EntitySetBase conjunto)
        {
            return Nome(Esquema(conjunto)) + "." + Nome(string.IsNullOrEmpty(conjunto.Table) ? conjunto.Name : conjunto.Table);
        }

        public static string Propriedade(EntitySetBase conjunto, string nome)
        {
            MetadataProperty propriedade;
            if (conjunto.MetadataProperties.TryGetValue(nome, false, out propriedade))
                return propriedade.Value as string;
            return null;
        }

        /// <summary>The PostgreSQL type name of a model or store type, with length and precision when asked.</summary>
        public static string NomeTipo(TypeUsage tipo, bool comFacetas)
        {
            var primitivo = tipo.EdmType as PrimitiveType;
            if (primitivo == null)
                throw new NotSupportedException("Tipo não suportado: " + tipo);
            var tipoBanco = primitivo.NamespaceName == "Edm" ? ManifestoPadrao.GetStoreType(tipo) : tipo;
            string nome = tipoBanco.EdmType.Name;
            if (!comFacetas)
                return nome;
            if (nome == "varchar" || nome == "bpchar")
            {
                int? tamanho = PostgreSqlProviderManifest.Faceta(tipoBanco, "MaxLength");
                return tamanho.HasValue && tamanho.Value < 10485760 ? nome + "(" + tamanho.Value + ")" : nome;
            }
            if (nome == "numeric")
            {
                int? precisao = PostgreSqlProviderManifest.Faceta(tipoBanco, "Precision"), escala = PostgreSqlProviderManifest.Faceta(tipoBanco, "Scale");
                return precisao.HasValue ? nome + "(" + precisao.Value + "," + (escala ?? 0) + ")" : nome;
            }
            return nome;
        }
    }
}
