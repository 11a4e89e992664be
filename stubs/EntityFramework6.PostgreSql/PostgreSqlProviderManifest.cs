// Stand-in for an Entity Framework 6 provider for PostgreSQL (none is served): the provider manifest, which maps
// the model's EDM types to PostgreSQL store types and back.
using System;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Xml;

namespace EntityFramework6.PostgreSql
{
    public class PostgreSqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public PostgreSqlProviderManifest()
            : base(LerManifesto())
        {
        }

        private static XmlReader LerManifesto()
        {
            var stream = typeof(PostgreSqlProviderManifest).Assembly.GetManifestResourceStream("EntityFramework6.PostgreSql.PostgreSqlProviderManifest.xml");
            return XmlReader.Create(stream);
        }

        /// <summary>
        /// Gives null for every information type, so this stub offers no store schema definition or
        /// mapping; in EF6, GetInformation calls this for those, and a complete provider answers
        /// each with an XML reader.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            return null;
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '\\';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
        }

        public override bool SupportsInExpression()
        {
            return true;
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            string nome = storeType.EdmType.Name.ToLowerInvariant();
            var tipo = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            switch (tipo.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    {
                        bool fixo = nome == "bpchar";
                        int? tamanho = Faceta(storeType, "MaxLength");
                        return tamanho.HasValue && nome != "text"
                            ? TypeUsage.CreateStringTypeUsage(tipo, true, fixo, tamanho.Value)
                            : TypeUsage.CreateStringTypeUsage(tipo, true, fixo);
                    }
                case PrimitiveTypeKind.Binary:
                    {
                        int? tamanho = Faceta(storeType, "MaxLength");
                        return tamanho.HasValue
                            ? TypeUsage.CreateBinaryTypeUsage(tipo, false, tamanho.Value)
                            : TypeUsage.CreateBinaryTypeUsage(tipo, false);
                    }
                case PrimitiveTypeKind.Decimal:
                    {
                        int? precisao = Faceta(storeType, "Precision"), escala = Faceta(storeType, "Scale");
                        return precisao.HasValue && escala.HasValue
                            ? TypeUsage.CreateDecimalTypeUsage(tipo, (byte)precisao.Value, (byte)escala.Value)
                            : TypeUsage.CreateDecimalTypeUsage(tipo);
                    }
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(tipo, (byte?)Faceta(storeType, "Precision"));
                case PrimitiveTypeKind.DateTimeOffset:
                    return TypeUsage.CreateDateTimeOffsetTypeUsage(tipo, (byte?)Faceta(storeType, "Precision"));
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(tipo, (byte?)Faceta(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(tipo);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var tipo = edmType.EdmType as PrimitiveType;
            if (tipo == null)
                throw new ArgumentException("Tipo não suportado: " + edmType);
            var tipos = StoreTypeNameToStorePrimitiveType;
            switch (tipo.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(tipos["bool"]);
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return TypeUsage.CreateDefaultTypeUsage(tipos["int2"]);
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(tipos["int4"]);
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(tipos["int8"]);
                case PrimitiveTypeKind.Single: return TypeUsage.CreateDefaultTypeUsage(tipos["float4"]);
                case PrimitiveTypeKind.Double: return TypeUsage.CreateDefaultTypeUsage(tipos["float8"]);
                case PrimitiveTypeKind.Guid: return TypeUsage.CreateDefaultTypeUsage(tipos["uuid"]);
                case PrimitiveTypeKind.Decimal:
                    {
                        int? precisao = Faceta(edmType, "Precision"), escala = Faceta(edmType, "Scale");
                        return TypeUsage.CreateDecimalTypeUsage(tipos["numeric"], (byte)(precisao ?? 18), (byte)(escala ?? 2));
                    }
                case PrimitiveTypeKind.String:
                    {
                        bool fixo = Faceta(edmType, "FixedLength") == 1;
                        int? tamanho = Faceta(edmType, "MaxLength");
                        if (fixo)
                            return TypeUsage.CreateStringTypeUsage(tipos["bpchar"], true, true, tamanho ?? 1);
                        return tamanho.HasValue
                            ? TypeUsage.CreateStringTypeUsage(tipos["varchar"], true, false, tamanho.Value)
                            : TypeUsage.CreateStringTypeUsage(tipos["text"], true, false);
                    }
                case PrimitiveTypeKind.Binary: return TypeUsage.CreateBinaryTypeUsage(tipos["bytea"], false);
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDateTimeTypeUsage(tipos["timestamp"], (byte?)Faceta(edmType, "Precision"));
                case PrimitiveTypeKind.DateTimeOffset: return TypeUsage.CreateDateTimeOffsetTypeUsage(tipos["timestamptz"], (byte?)Faceta(edmType, "Precision"));
                case PrimitiveTypeKind.Time: return TypeUsage.CreateTimeTypeUsage(tipos["time"], (byte?)Faceta(edmType, "Precision"));
                default: throw new NotSupportedException("Tipo não suportado: " + tipo.PrimitiveTypeKind);
            }
        }

        /// <summary>An integer facet (MaxLength, Precision, Scale, FixedLength as 0/1), or null when unset or unbounded.</summary>
        internal static int? Faceta(TypeUsage tipo, string nome)
        {
            Facet faceta;
            if (!tipo.Facets.TryGetValue(nome, false, out faceta) || faceta.Value == null || faceta.IsUnbounded)
                return null;
            if (faceta.Value is bool)
                return (bool)faceta.Value ? 1 : 0;
            try { return Convert.ToInt32(faceta.Value); }
            catch (Exception) { return null; }
        }
    }
}
