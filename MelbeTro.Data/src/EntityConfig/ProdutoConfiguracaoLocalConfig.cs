/*
 * Maps ProdutoConfiguracaoLocal to table produtoconfiguracaolocal in schema public, keyed by a
 * database-generated pcl_id. It requires pro_id and loc_id, caps pcl_localizacao at 100 characters
 * and fixes decimal precision for stock limits.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoConfiguracaoLocalConfig : EntityTypeConfiguration<ProdutoConfiguracaoLocal>
    {
        public ProdutoConfiguracaoLocalConfig()
        {
            //**********************************
            //Configurações para a entidade ProdutoConfiguracaoLocal
            //**********************************
            this.ToTable("produtoconfiguracaolocal", "public");
            this.HasKey(p => p.pcl_id);

            this.Property(p => p.pro_id)
                .IsRequired();

            this.Property(p => p.loc_id)
                .IsRequired();

            this.Property(p => p.pcl_localizacao)
                .HasMaxLength(100);

            // Precision 16 with scale 3 leaves 13 digits before the decimal point, so the largest
            // storable magnitude is 9999999999999.999. pcl_estoquemaximo below uses the same
            // limits.
            this.Property(p => p.pcl_estoqueminimo)
                .HasPrecision(16, 3);

            this.Property(p => p.pcl_estoquemaximo)
                .HasPrecision(16, 3);

            this.Property(p => p.pcl_id)
              .HasDatabaseGeneratedOption(
                  DatabaseGeneratedOption.Identity);
        }
    }
}
