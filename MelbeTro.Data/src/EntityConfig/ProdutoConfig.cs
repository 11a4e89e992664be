/*
 * Entity Framework mapping for Produto in table produto of schema public, keyed by
 * database-generated pro_id. It sets which columns may be null, the maximum lengths of the text
 * columns, the precision of pro_descontomaximo and a text type for pro_descricaodetalhada.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoConfig : EntityTypeConfiguration<Produto>
    {
        public ProdutoConfig()
        {
            ToTable("produto", "public");
            HasKey(p => p.pro_id);
            // HasMaxLength only compiles on string or binary properties, so orm_id, tpi_id, ump_id
            // and cei_id are such keys, limited to 5, 5, 10 and 3 characters.
            Property(p => p.orm_id).HasMaxLength(5).IsRequired();
            Property(p => p.tpi_id).HasMaxLength(5).IsOptional();
            Property(p => p.ump_id).HasMaxLength(10).IsRequired();
            // pro_codigo is registered without settings, so conventions decide its nullability and
            // column type.
            Property(p => p.pro_codigo);
            Property(p => p.pro_ean).IsOptional().HasMaxLength(20);
            Property(p => p.pro_codigoetiqueta).IsOptional().HasMaxLength(20);
            Property(p => p.cei_id).IsOptional().HasMaxLength(3);
            Property(p => p.pro_descricao).IsRequired().HasMaxLength(120);
            Property(p => p.pro_referencia).IsOptional().HasMaxLength(50);
            Property(p => p.pro_modelo).IsOptional().HasMaxLength(50);
            Property(p => p.pro_produto).IsRequired();
            Property(p => p.pro_servico).IsRequired();
            Property(p => p.pro_materiaprima).IsRequired();
            Property(p => p.pro_ativo).IsRequired();
            Property(p => p.pro_observacao).IsOptional().HasMaxLength(500);
            Property(p => p.pro_fci).IsOptional().HasMaxLength(36);
            Property(p => p.pro_kitcomposicao).IsOptional();
            Property(p => p.pro_fabricacaopropria).IsRequired();
            Property(p => p.codigo_integracao).HasMaxLength(100);
            // Precision 5 with scale 2 allows values up to 999.99.
            Property(p => p.pro_descontomaximo).HasPrecision(5, 2);
            Property(e => e.pro_descricaodetalhada).HasColumnType("text");
            Property(p => p.pro_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
