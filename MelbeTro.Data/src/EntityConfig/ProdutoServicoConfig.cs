/*
 * Maps ProdutoServico to produtoservico with a generated psr_id, required pro_id and loc_id, two
 * short optional codes and an ISSQN percentage.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoServicoConfig : EntityTypeConfiguration<ProdutoServico>
    {
        public ProdutoServicoConfig()
        {
            this.ToTable("produtoservico", "public");

            this.HasKey(p => p.psr_id);

            this.Property(s => s.pro_id).IsRequired();
            this.Property(s => s.loc_id).IsRequired();
            this.Property(s => s.psr_ctribmun).HasMaxLength(3);
            this.Property(s => s.psr_cintcontrib).HasMaxLength(20);

            // Precision 5,2 limits psr_percentualissqn to 999.99 with two decimals, for example
            // 5.00.
            this.Property(s => s.psr_percentualissqn).HasPrecision(5, 2);

            this.Property(p => p.psr_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
