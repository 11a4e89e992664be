/*
 * Maps InventarioItemContagem onto public.inventarioitemcontagem with a generated iic_id key; each
 * row requires ivi_id, usu_id, a quantity and a timestamp.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class InventarioItemContagemConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<InventarioItemContagem>
    {

        public InventarioItemContagemConfig()
        {
            this.ToTable("inventarioitemcontagem", "public");

            this.HasKey(i => i.iic_id);

            this.Property(i => i.ivi_id)
                .IsRequired();

            this.Property(i => i.usu_id)
                .IsRequired();

            // Precision 16, scale 3 allows thirteen integer digits and three decimals, so a
            // quantity like 2.125 fits but a fourth decimal place does not.
            this.Property(i => i.iic_quantidade)
                .HasPrecision(16, 3)
                .IsRequired();

            this.Property(i => i.iic_datahora)
                .IsRequired();

            this.Property(i => i.iic_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }

    }
}
