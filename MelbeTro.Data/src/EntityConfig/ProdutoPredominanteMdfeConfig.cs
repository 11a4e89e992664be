/*
 * Maps ProdutoPredominanteMdfe to table produtopredominantemdfe in schema public, keyed by a
 * database-generated pme_id.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoPredominanteMdfeConfig : EntityTypeConfiguration<ProdutoPredominanteMdfe>
    {
        public ProdutoPredominanteMdfeConfig()
        {
            //**********************************
            //Configurações para a entidade ProdutoPredominanteMdfe
            //**********************************
            this.ToTable("produtopredominantemdfe", "public");
            this.HasKey(e => e.pme_id);

            this.Property(e => e.mdf_id)
                .IsRequired();

            // Both mdf_id and pme_tipocarga are required. Every other property of the entity is
            // left to Entity Framework conventions.
            this.Property(e => e.pme_tipocarga)
                .IsRequired();

            this.Property(e => e.pme_id)
                .HasDatabaseGeneratedOption(
                    DatabaseGeneratedOption.Identity);

        }
    }
}
