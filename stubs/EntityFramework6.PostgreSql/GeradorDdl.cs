// Stand-in for an Entity Framework 6 provider for PostgreSQL (none is served): the schema script, made from the
// store model (tables with their keys, then the foreign keys).
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.Annotations;
using System.Linq;
using System.Text;

namespace EntityFramework6.PostgreSql
{
    internal static class GeradorDdl
    {
        public static string Script(StoreItemCollection itens)
        {
            var sql = new StringBuilder();
            var chaves = new StringBuilder();
            var esquemas = new HashSet<string>();
            var indices = new HashSet<string>();
            foreach (var container in itens.GetItems<EntityContainer>())
            {
                foreach (var conjunto in container.BaseEntitySets.OfType<EntitySet>())
                {
                    if (GeradorSql.Propriedade(conjunto, "DefiningQuery") != null)
                        continue;
                    string esquema = GeradorSql.Esquema(conjunto);
                    if (esquemas.Add(esquema) && esquema != "public")
                        sql.Append("CREATE SCHEMA IF NOT EXISTS ").Append(GeradorSql.Nome(esquema)).Append(";\n");
                    sql.Append("CREATE TABLE ").Append(GeradorSql.Tabela(conjunto)).Append(" (\n");
                    var tipo = conjunto.ElementType;
                    foreach (var coluna in tipo.Properties)
                        sql.Append("  ").Append(GeradorSql.Nome(coluna.Name)).Append(' ').Append(TipoColuna(coluna)).Append(",\n");
                    sql.Append("  CONSTRAINT ").Append(GeradorSql.Nome("PK_" + conjunto.Name)).Append(" PRIMARY KEY (")
                       .Append(string.Join(", ", tipo.KeyMembers.Select(k => GeradorSql.Nome(k.Name)))).Append(")\n);\n");
                    Indices(conjunto, chaves, indices);
                }
                int n = 0;
                foreach (var associacao in container.BaseEntitySets.OfType<AssociationSet>())
                {
                    var restricao = associacao.ElementType.ReferentialConstraints.FirstOrDefault();
                    if (restricao == null)
                        continue;
                    var principal = associacao.AssociationSetEnds[restricao.FromRole.Name].EntitySet;
                    var dependente = associacao.AssociationSetEnds[restricao.ToRole.Name].EntitySet;
                    chaves.Append("ALTER TABLE ").Append(GeradorSql.Tabela(dependente)).Append(" ADD CONSTRAINT ")
                          .Append(GeradorSql.Nome("FK_" + (++n) + "_" + dependente.Name)).Append(" FOREIGN KEY (")
                          .Append(string.Join(", ", restricao.ToProperties.Select(p => GeradorSql.Nome(p.Name)))).Append(") REFERENCES ")
                          .Append(GeradorSql.Tabela(principal)).Append(" (")
                          .Append(string.Join(", ", restricao.FromProperties.Select(p => GeradorSql.Nome(p.Name)))).Append(')');
                    if (restricao.FromRole.DeleteBehavior == OperationAction.Cascade)
                        chaves.Append(" ON DELETE CASCADE");
                    chaves.Append(";\n");
                }
            }
            return sql.Append(chaves).ToString();
        }

        /// <summary>The indexes the model's Index annotations ask for; index names are unique per schema, so a repeated name takes the table's.</summary>
        private static void Indices(EntitySet conjunto, StringBuilder sql, HashSet<string> usados)
        {
            var colunas = new Dictionary<string, List<KeyValuePair<int, string>>>();
            var unicos = new HashSet<string>();
            foreach (var coluna in conjunto.ElementType.Properties)
                foreach (var anotacao in coluna.MetadataProperties.Where(m => m.Name.EndsWith(":Index")).Select(m => m.Value).OfType<IndexAnnotation>())
                    foreach (var indice in anotacao.Indexes)
                    {
                        string nome = indice.Name ?? "IX_" + coluna.Name;
                        if (!colunas.ContainsKey(nome))
                            colunas[nome] = new List<KeyValuePair<int, string>>();
                        colunas[nome].Add(new KeyValuePair<int, string>(indice.Order, coluna.Name));
                        if (indice.IsUniqueConfigured && indice.IsUnique)
                            unicos.Add(nome);
                    }
            foreach (var indice in colunas)
            {
                string nome = usados.Add(indice.Key) ? indice.Key : indice.Key + "_" + conjunto.Name;
                usados.Add(nome);
                sql.Append(unicos.Contains(indice.Key) ? "CREATE UNIQUE INDEX " : "CREATE INDEX ").Append(GeradorSql.Nome(nome))
                   .Append(" ON ").Append(GeradorSql.Tabela(conjunto)).Append(" (")
                   .Append(string.Join(", ", indice.Value.OrderBy(c => c.Key).Select(c => GeradorSql.Nome(c.Value)))).Append(");\n");
            }
        }

        private static string TipoColuna(EdmProperty coluna)
        {
            string tipo = GeradorSql.NomeTipo(coluna.TypeUsage, true);
            bool identidade = coluna.StoreGeneratedPattern == StoreGeneratedPattern.Identity;
            if (identidade && (tipo == "int4" || tipo == "int8" || tipo == "int2"))
                tipo += " GENERATED BY DEFAULT AS IDENTITY";
            else if (identidade && tipo == "uuid")
                tipo += " DEFAULT gen_random_uuid()";
            else if (identidade && (tipo == "timestamp" || tipo.StartsWith("timestamp(")))
                tipo += " DEFAULT LOCALTIMESTAMP";
            return tipo + (coluna.Nullable ? " NULL" : " NOT NULL");
        }
    }
}
