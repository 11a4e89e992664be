/*
 * Maps InventarioItem onto public.inventarioitem with a generated ivi_id key, linking each row
 * through required inv_id and pro_id and an optional prg_id. The previous and current stock
 * columns are required, while the difference and every cost column may be null.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class InventarioItemConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<InventarioItem>
    {

        public InventarioItemConfig()
        {
            this.ToTable("inventarioitem", "public");

            this.HasKey(i => i.ivi_id);

            this.Property(i => i.inv_id)
                .IsRequired();

            this.Property(i => i.pro_id)
                .IsRequired();

            this.Property(i => i.prg_id)
                .IsOptional();

            this.Property(i => i.ivi_estoqueanterior)
                .IsRequired();

            this.Property(i => i.ivi_estoqueatual)
                .IsRequired();

            // The difference is mapped as its own optional column, so nothing in this mapping
            // keeps it equal to current minus previous stock.
            this.Property(i => i.ivi_diferencaestoque)
                .IsOptional();

            this.Property(i => i.ivi_customedio)
                .IsOptional();

            this.Property(i => i.ivi_custoultimacompra)
                .IsOptional();

            this.Property(i => i.ivi_custocomicms)
                .IsOptional();

            this.Property(i => i.ivi_custosemicms)
                .IsOptional();

            this.Property(i => i.ivi_valorcustoinformado)
                .IsOptional();

            this.Property(i => i.ivi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }

    }
}
