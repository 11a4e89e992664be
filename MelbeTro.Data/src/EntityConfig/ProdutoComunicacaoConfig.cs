/*
 * Maps ProdutoComunicacao to produtocomunicacao as an optional one-to-one extension of Produto
 * keyed by pro_id, with cic_id required.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoComunicacaoConfig : EntityTypeConfiguration<ProdutoComunicacao>
    {
        public ProdutoComunicacaoConfig()
        {
            this.ToTable("produtocomunicacao", "public");

            this.HasKey(p => p.pro_id);

            this.Property(p => p.cic_id).IsRequired();

            // pro_id is also the foreign key, so it comes from the Produto and is not generated.
            // Without cascade, a Produto that still has a row here cannot be deleted.
            this.HasRequired(n => n.Produto).WithOptional().WillCascadeOnDelete(false);

            this.Property(n => n.pro_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
