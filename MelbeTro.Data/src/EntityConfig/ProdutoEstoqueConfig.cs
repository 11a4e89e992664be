/*
 * Entity Framework mapping for ProdutoEstoque in table produtoestoque of schema public, keyed by
 * database-generated pre_id. Each row belongs to exactly one Produto through pro_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoEstoqueConfig : EntityTypeConfiguration<ProdutoEstoque>
    {
        public ProdutoEstoqueConfig()
        {
            ToTable("produtoestoque", "public");            

            HasKey(p => p.pre_id);
            Property(p => p.pre_tiporegistro).IsRequired();            
            // pre_qtde keeps three decimal places, with values up to 9,999,999,999,999.999. The
            // cost columns below keep six.
            Property(p => p.pre_qtde).HasPrecision(16,3).IsRequired();
            Property(p => p.pre_valorcustomedio).HasPrecision(16, 6);
            Property(p => p.pre_custoultimacompra).HasPrecision(16, 6);
            Property(p => p.pre_custocomicms).HasPrecision(16, 6);
            Property(p => p.pre_custosemicms).HasPrecision(16, 6);
            Property(p => p.pre_justificativa).HasMaxLength(500);
            Property(p => p.pre_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);            
            
            // Deleting a Produto cascades to its ProdutoEstoque rows, and Produto.ProdutosEstoques
            // is the inverse collection.
            HasRequired(r => r.Produto)
                .WithMany(s => s.ProdutosEstoques)
                .HasForeignKey(f => f.pro_id)
                .WillCascadeOnDelete();
        }
    }
}
