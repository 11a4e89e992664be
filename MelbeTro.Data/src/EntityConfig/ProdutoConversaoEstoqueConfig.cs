/*
 * Maps ProdutoConversaoEstoque to produtoconversaoestoque. Each row links a product (pro_id) to a
 * base product (pro_idbase) through two required foreign keys to Produto and carries a conversion
 * factor.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoConversaoEstoqueConfig : EntityTypeConfiguration<ProdutoConversaoEstoque>
    {
        public ProdutoConversaoEstoqueConfig()
        {
            this.ToTable("produtoconversaoestoque", "public");

            this.HasKey(p => p.pce_id);

            this.Property(p => p.pro_id).IsRequired();
            this.Property(p => p.pro_idbase).IsRequired();
            // Precision 16,6 keeps ten integer and six decimal digits, for example 0.083333.
            this.Property(p => p.pce_fatorconversao).HasPrecision(16, 6);

            this.HasRequired(p => p.Produto)
                .WithMany(p => p.ProdutoConversaoEstoque)
                .HasForeignKey(p => p.pro_id)
                .WillCascadeOnDelete(false);

            // Neither relationship cascades, so a Produto referenced from either side cannot be
            // deleted while such rows exist.
            this.HasRequired(p => p.ProdutoBase)
                .WithMany(p => p.ProdutoConversaoEstoqueBase)
                .HasForeignKey(p => p.pro_idbase)
                .WillCascadeOnDelete(false);

            // The unique index allows at most one conversion row per product, even though Produto
            // exposes the relationship as a collection.
            this.HasIndex(pa => pa.pro_id).IsUnique();

            this.Property(p => p.pce_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
