/*
 * Maps ProdutoSerialMovimento to produtoserialmovimento with a database-generated psm_id, required
 * prs_id and loc_id, and an optional note capped at 150 characters. Unlike the lot movement, it
 * has no quantity column.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoSerialMovimentoConfig : EntityTypeConfiguration<ProdutoSerialMovimento>
    {
        public ProdutoSerialMovimentoConfig()
        {
            this.ToTable("produtoserialmovimento", "public");

            this.HasKey(p => p.psm_id);

            this.Property(p => p.prs_id).IsRequired();
            this.Property(p => p.loc_id).IsRequired();

            this.Property(p => p.psm_observacao).HasMaxLength(150);

            this.Property(b => b.psm_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
