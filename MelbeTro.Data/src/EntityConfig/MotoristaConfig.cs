/*
 * Maps Motorista to public.motorista: mot_id comes from the database on insert, mot_ativo must be
 * set, and mot_observacao is nullable text of up to 500 characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class MotoristaConfig : EntityTypeConfiguration<Motorista>
    {
        public MotoristaConfig()
        {
            ToTable("motorista", "public");

            HasKey(m => m.mot_id);

            Property(m => m.mot_ativo)
                .IsRequired();

            Property(m => m.mot_observacao).HasMaxLength(500);

            Property(m => m.mot_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
