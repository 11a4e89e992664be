/*
 * Entity Framework mapping for ProdutoCampoAdicional in table produtocampoadicional of schema
 * public. Each row, keyed by database-generated pca_id, holds a required pca_valor of up to 8000
 * characters for a required cac_id and pro_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoCampoAdicionalConfig : EntityTypeConfiguration<ProdutoCampoAdicional>
    {
        public ProdutoCampoAdicionalConfig()
        {
            ToTable("produtocampoadicional", "public");

            HasKey(c => c.pca_id);

            Property(c => c.cac_id).IsRequired();
            Property(c => c.pro_id).IsRequired();
            Property(c => c.pca_valor).IsRequired().HasMaxLength(8000);
            Property(c => c.pca_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
