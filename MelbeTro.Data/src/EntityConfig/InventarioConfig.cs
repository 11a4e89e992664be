/*
 * Maps Inventario onto public.inventario with a generated inv_id key; inv_numero and
 * inv_datainclusao are required, while inv_descricao (up to 100 characters), inv_conclusao and
 * inv_observacoes (up to 2000 characters) may be null.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class InventarioConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Inventario>
    {

        public InventarioConfig()
        {
            this.ToTable("inventario", "public");

            this.HasKey(i => i.inv_id);

            this.Property(i => i.inv_descricao)
                .HasMaxLength(100)
                .IsOptional();

            this.Property(i => i.inv_numero)
                .IsRequired();

            this.Property(i => i.inv_datainclusao)
                .IsRequired();

            this.Property(i => i.inv_conclusao)
                .IsOptional();

            this.Property(i => i.inv_observacoes)
                .HasMaxLength(2000)
                .IsOptional();

            this.Property(i => i.inv_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }

    }
}
